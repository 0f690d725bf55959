/*
 * Type code for a polycurve segment: the low three bits hold the geometry as a number from 1 to 7,
 * and bit 0x10 adds a modifier. Read the geometry with value & GeometryMask; for example,
 * VerticalPositiveEllipticalArc is 0x15, which masks to 5, PositiveEllipticalArc.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcPolyCurvePointType2D　折れ曲線を構成する線の種別
    //---------------------------------------------------
    [Flags]
    public enum dcPolyCurvePointType2D : byte
    {
        None = 0x00,                                                            //無効

        Line = 0x01,                                                            //線
        NegativeArc,                                                            //端点が指定した半径で角度を減算する方向の円弧
        PositiveArc,                                                            //端点が指定した半径で角度を加算する方向の円弧
        NegativeEllipticalArc,                                                  //端点が指定した半径で角度を減算する方向の楕円弧
        PositiveEllipticalArc,                                                  //端点が指定した半径で角度を加算する方向の楕円弧
        Bezier,                                                                 //ベジエ

        /// <summary>
        /// ArcThrough shares the value 7 with GeometryMask, so a masked result of 7 means an arc
        /// that passes through the endpoints.
        /// </summary>
        ArcThrough = 0x07,                                                      //端点を通る円弧

        GeometryMask = 0x07,                                                    //線の形状を取得するためのマスク

        /// <summary>
        /// IsGrafted and IsVertical are the same bit: on Line it means flat, giving GraftedLine
        /// 0x11, and on elliptical arcs it means vertical.
        /// </summary>
        IsGrafted = 0x10,                                                       //平坦な形状を取得するためのフラグ
        IsVertical = 0x10,                                                      //縦向きの形状を取得するためのフラグ

        GraftedLine = Line | IsGrafted,                                         //平坦な線
        HorizontalNegativeEllipticalArc = NegativeEllipticalArc,                //端点が指定した半径で減算する方向の横長楕円弧
        VerticalNegativeEllipticalArc = NegativeEllipticalArc | IsVertical,     //端点が指定した半径で減算する方向の縦長楕円弧
        HorizontalPositiveEllipticalArc = PositiveEllipticalArc,                //端点が指定した半径で加算する方向の横長楕円弧
        VerticalPositiveEllipticalArc = PositiveEllipticalArc | IsVertical,     //端点が指定した半径で加算する方向の縦長楕円弧
    };
}
