using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 2次元基本要素：クロソイド
    /// </summary>
    [Serializable]
    public class dcClothoid2DElement : dcElement
    {
        /// <summary>
        /// 描画に用いるペンの太さ[px]
        /// </summary>
        public uint PenThickness;

        /// <summary>
        /// 描画に用いるペンの点線種別
        /// </summary>
        public uint PenDashStyle;

        /// <summary>
        /// 描画に用いるペンの色
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 2次元クロソイド曲線
        /// </summary>
        public dcClothoid2D Clothoid;
    }
}
