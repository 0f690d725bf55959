/*
 * Rectangle given by its lower-left corner and size, rotated by Angle radians; with no rotation it
 * matches dcRect2D.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcRotatedRect2D 回転する矩形
    //---------------------------------------------------
    [Serializable]
    public struct dcRotatedRect2D
    {
        public double Angle;        //回転角度（単位 = ラジアン）
        public dcVector2 Origin;    //左下座標
        public dcVector2 Size;      //大きさ
    }
}
