/*
 * Line segment stored as a start point plus a direction vector, so its end is Origin plus Vector.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcLine2D 線
    //---------------------------------------------------
    [Serializable]
    public struct dcLine2D
    {
        public dcVector2 Origin;    //源
        public dcVector2 Vector;    //ベクトル
    }
}
