using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// 変形ユーティリティーを表します。
    /// </summary>
    public static class TransformUtility
    {
        /// <summary>
        /// デフォルトの調整レンジ情報を取得します。
        /// </summary>
        public static readonly AngleRange DefaultDirectionAdjustRange =
            new AngleRange(AngleType.Pi / 2 + AngleType.TinyValue, AngleType.Pi);
    }
}
