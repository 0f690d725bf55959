using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// シートのシリアライズ可能なクラス
    /// </summary>
    [SerializableAttribute]
    public class dcSheet
    {
        /// <summary>
        /// 左マージン
        /// </summary>
        public double LeftMargin;
        /// <summary>
        /// 下マージン
        /// </summary>
        public double BottomMargin;
        /// <summary>
        /// 右マージン
        /// </summary>
        public double RightMargin;
        /// <summary>
        /// 上マージン
        /// </summary>
        public double TopMargin;
        /// <summary>
        /// シートサイズ
        /// </summary>
        public dcVector2 SheetSize;
        /// <summary>
        /// シート矩形
        /// </summary>
        public dcRect2D SheetRect;
        /// <summary>
        /// コンテンツ原点
        /// </summary>
        public dcVector2 ContentOrigin;
        /// <summary>
        /// フリーサイズ
        /// </summary>
        public dcVector2 FreeSize;
        /// <summary>
        /// 描画方向
        /// </summary>
        public dcSheetOrientation Orientation;
        /// <summary>
        /// 標準シートサイズ
        /// </summary>
        public dcStandardSheetSize StandardSheetSize;
        /// <summary>
        /// 文書名
        /// </summary>
        public string SectionName = "";
        /// <summary>
        /// コンテンツの表示倍率
        /// </summary>
        public double ContentScale = 1.0;
        /// <summary>
        /// 表示・非表示の指定
        /// </summary>
        public bool IsVisible = true;
        public dcSheet()
        {
            SheetSize.X = SheetSize.Y = 0;
            SheetRect.Origin.X = SheetRect.Origin.Y = SheetRect.Size.X = SheetRect.Size.Y = 0;
            ContentOrigin.X = ContentOrigin.Y = 0;
            FreeSize.X = FreeSize.Y = 0;
            Orientation = dcSheetOrientation.Landscape;
            StandardSheetSize = dcStandardSheetSize.A0;
        }
    }
}
