/*
 * Frame drawn around the value text of a dimension: pen thickness and dash style, plus the ellipse
 * whose bounding rectangle gives the frame.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //寸法値の文字列を囲む図形情報
    //---------------------------------------------------
    [Serializable]
    public struct dcDimensionTextFrame2DElementComponent
    {
        //--- 表示情報 ---
        public uint PenThickness;       //線の太さ
        public uint PenDashStyle;       //線の模様となる破線の分割数
        //--- ---

        //--- 図形情報 ---
        public dcEllipse2D Ellipse;     //軸と半径を指定した楕円を包む矩形
        //--- ---
    }
}
