namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 標準の状況を提供します。
    /// </summary>
    public static class NotationSituations
    {
        /// <summary>モデルの値の表記</summary>
        public static readonly NotationSituation Normal = new NotationSituation("Normal");

        /// <summary>用紙の上の値の表記</summary>
        public static readonly NotationSituation Sheet = new NotationSituation("Sheet");

        /// <summary>寸法の値の表記</summary>
        public static readonly NotationSituation Dimension = new NotationSituation("Dimension");
    }
}
