/*
 * Circular arc: a circle given by its center and radius, trimmed to the angle range in Trim.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcArc2D　円弧データ
    //---------------------------------------------------
    [Serializable]
    public struct dcArc2D
    {
        public dcVector2 Center;    //軸座標
        public double Radius;       //半径
        public dcAngleRange Trim;   //角度範囲
    }
}
