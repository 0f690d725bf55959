/*
 * Elliptical arc: an ellipse given by its center, axis radii and main axis direction, trimmed to
 * the angle range in Trim.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcEllipticalArc2D	楕円弧データ
    //---------------------------------------------------
    [Serializable]
    public struct dcEllipticalArc2D
    {
        public double Angle;        //主軸方向
        public dcVector2 Center;    //軸座標
        public dcVector2 Radius;    //主径
        public dcAngleRange Trim;   //角度範囲
    }
}
