/*
 * Full circle given only by its center point and radius, with no angle trimming.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcCircle2D　円データ
    //---------------------------------------------------
    [Serializable]
    public struct dcCircle2D
    {
        public dcVector2 Center;    //軸座標
        public double Radius;       //半径
    }
}
