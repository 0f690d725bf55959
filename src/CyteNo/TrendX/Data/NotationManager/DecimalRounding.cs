namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 小数を丸める方法を表します。
    /// </summary>
    public enum DecimalRounding
    {
        /// <summary>四捨五入</summary>
        Round,
    }
}
