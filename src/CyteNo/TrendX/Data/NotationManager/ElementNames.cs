namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記を保存する XML の要素名と属性名です。
    /// </summary>
    internal static class ElementNames
    {
        public const string Situation = "Situation";
        public const string DefaultMeasure = "DefaultMeasure";
        public const string DecimalPlaces = "DecimalPlaces";
        public const string Measure = "Measure";
        public const string Kind = "Kind";
        public const string RegulatesAngle = "RegulatesAngle";
        public const string AddsMeasure = "AddsMeasure";
        public const string NotationSet = "NotationSet";
        public const string Notation = "Notation";
    }
}
