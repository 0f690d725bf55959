/*
 * Planar coordinate frame described by an origin, a rotation in radians, and separate X and Y
 * scaling factors held in Scaling.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcCoordinateSystem2D　平面座標系データ
    //---------------------------------------------------
    [Serializable]
    public struct dcCoordinateSystem2D
    {
        public double Angle;        //回転角度（単位 = ラジアン）
        public dcVector2 Origin;    //原点
        public dcVector2 Scaling;   //スケーリング係数
    }
}
