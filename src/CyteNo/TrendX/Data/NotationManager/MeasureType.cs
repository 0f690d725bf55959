namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 物理量の種類を表します。
    /// </summary>
    public enum MeasureType
    {
        /// <summary>物理量を持たない値</summary>
        None,
        Length,
        Area,
        Volume,
        Angle,
        Ratio,
        Weight,
    }
}
