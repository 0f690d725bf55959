/*
 * Axis-aligned rectangle given by its lower-left corner, with width and height held in Size.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcRect2D	矩形
    //---------------------------------------------------
    [Serializable]
    public struct dcRect2D
    {
        public dcVector2 Origin;    //左下座標
        public dcVector2 Size;      //大きさ
    }
}
