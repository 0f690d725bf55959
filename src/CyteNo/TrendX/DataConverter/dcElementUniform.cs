/*
 * Bit flags that name which parameters are the same across a group of elements, so one value can
 * stand for all of them; for example, Layer | PenColor is 0x09.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcElementUniform	エレメント群に対する一つのパラメータ
    //---------------------------------------------------
    [Flags]
    public enum dcElementUniform : int
    {
        None = 0x00,            //一つのエレメントに統一できるパラメータはない

        Layer = 0x01,           //レイヤー番号
        UserLayer0 = 0x02,      //ユーザレイヤー 0
        UserLayer1 = 0x04,      //ユーザレイヤー 1
        PenColor = 0x08,        //線の色
        PenDashStyle = 0x10,    //線の点線種別
        PenThickness = 0x20,    //線の太さ
    }
}
