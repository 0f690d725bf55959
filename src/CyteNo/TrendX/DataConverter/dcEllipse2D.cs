/*
 * Ellipse given by its center, the two axis radii held in Radius, and the main axis direction in
 * Angle.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcEllipse2D	軸と半径を指定した楕円（極座標）
    //---------------------------------------------------
    [Serializable]
    public struct dcEllipse2D
    {
        public double Angle;    //主軸方向
        public dcVector2 Center;//軸座標
        public dcVector2 Radius;//主軸半径
    }
}
