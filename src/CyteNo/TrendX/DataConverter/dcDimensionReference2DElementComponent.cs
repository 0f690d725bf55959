/*
 * One extension line of a dimension: pen settings for drawing it, plus geometry given either as a
 * start point or as a line.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //補助線情報
    //---------------------------------------------------
    [Serializable]
    public struct dcDimensionReference2DElementComponent
    {
        //--- 表示情報 ---
        public uint PenThickness;       //線の太さ
        public uint PenDashStyle;       //線の模様となる破線の分割数
        //--- ---

        //--- 図形情報 ---
        public dcVector2 Point;         //補助線が始点の場合の座標
        /// <summary>
        /// Line is used when the extension line touches the dimension line, and Point is used when
        /// it starts there.
        /// </summary>
        public dcLine2D Line;           //補助線が寸法線に接する場合の線情報
        //--- ---
    }
}
