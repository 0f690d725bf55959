using System.Linq;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記に使われる単位を提供します。
    /// </summary>
    public static class Measures
    {
        public static readonly DecimalMeasure Millimeter = Decimal(MeasureType.Length, "Millimeter", 1d, "{0}mm");
        public static readonly DecimalMeasure Centimeter = Decimal(MeasureType.Length, "Centimeter", 10d, "{0}cm");
        public static readonly DecimalMeasure Meter = Decimal(MeasureType.Length, "Meter", 1000d, "{0}m");
        public static readonly DecimalMeasure SquareMillimeter = Decimal(MeasureType.Area, "SquareMillimeter", 1d, "{0}mm²");
        public static readonly DecimalMeasure SquareCentimeter = Decimal(MeasureType.Area, "SquareCentimeter", 1e2, "{0}cm²");
        public static readonly DecimalMeasure SquareMeter = Decimal(MeasureType.Area, "SquareMeter", 1e6, "{0}m²");
        public static readonly DecimalMeasure CubicMillimeter = Decimal(MeasureType.Volume, "CubicMillimeter", 1d, "{0}mm³");
        public static readonly DecimalMeasure CubicCentimeter = Decimal(MeasureType.Volume, "CubicCentimeter", 1e3, "{0}cm³");
        public static readonly DecimalMeasure CubicMeter = Decimal(MeasureType.Volume, "CubicMeter", 1e9, "{0}m³");
        public static readonly DecimalMeasure Degree = Decimal(MeasureType.Angle, "Degree", System.Math.PI / 180d, "{0}°");
        public static readonly SexagesimalMeasure DegreeMinuteSecond = new DegreeMinuteSecondMeasure("DegreeMinuteSecond");
        public static readonly DecimalMeasure Per1 = Decimal(MeasureType.Ratio, "Per1", 1d, "{0}");
        public static readonly DecimalMeasure Per10 = Decimal(MeasureType.Ratio, "Per10", 0.1, "{0}/10");
        public static readonly DecimalMeasure Per100 = Decimal(MeasureType.Ratio, "Per100", 0.01, "{0}/100");
        public static readonly DecimalMeasure Colon1 = Decimal(MeasureType.Ratio, "Colon1", 1d, "{0}:1");
        public static readonly DecimalMeasure Colon10 = Decimal(MeasureType.Ratio, "Colon10", 0.1, "{0}:10");
        public static readonly DecimalMeasure Colon100 = Decimal(MeasureType.Ratio, "Colon100", 0.01, "{0}:100");
        public static readonly DecimalMeasure Percent = Decimal(MeasureType.Ratio, "Percent", 0.01, "{0}%");
        public static readonly DecimalMeasure Reciprocal = new DecimalMeasure(MeasureType.Ratio, "Reciprocal", 1d, true, "1/{0}");
        public static readonly DecimalMeasure ReciprocalColon = new DecimalMeasure(MeasureType.Ratio, "ReciprocalColon", 1d, true, "1:{0}");
        public static readonly DecimalMeasure Kilogram = Decimal(MeasureType.Weight, "Kilogram", 1d, "{0}kg");
        public static readonly DecimalMeasure Ton = Decimal(MeasureType.Weight, "Ton", 1000d, "{0}t");

        private static readonly Measure[] all =
        {
            Millimeter, Centimeter, Meter, SquareMillimeter, SquareCentimeter, SquareMeter,
            CubicMillimeter, CubicCentimeter, CubicMeter, Degree, DegreeMinuteSecond,
            Per1, Per10, Per100, Colon1, Colon10, Colon100, Percent, Reciprocal, ReciprocalColon,
            Kilogram, Ton,
        };

        private static DecimalMeasure Decimal(MeasureType measureType, string name, double scale, string format)
        {
            return new DecimalMeasure(measureType, name, scale, false, format);
        }

        /// <summary>
        /// 単位を保存するためのラベルを取得します。単位がなければ <c>null</c> です。
        /// </summary>
        public static string GetLabel(Measure measure)
        {
            return measure == null ? null : measure.Name;
        }

        /// <summary>
        /// ラベルが示す単位を取得します。見つからなければ <c>null</c> です。
        /// </summary>
        public static Measure GetInstance(string label)
        {
            return all.FirstOrDefault(measure => measure.Name == label);
        }
    }
}
