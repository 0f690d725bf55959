using System;
using System.Globalization;

namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 度分秒で表す角度の単位です。個別表記の値は度単位の十進数です。
    /// </summary>
    internal sealed class DegreeMinuteSecondMeasure : SexagesimalMeasure
    {
        internal DegreeMinuteSecondMeasure(string name)
            : base(MeasureType.Angle, name)
        {
        }

        protected override object ToIndividualCore(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture) * 180d / System.Math.PI;
        }

        protected override object ToUniversalCore(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture) * System.Math.PI / 180d;
        }
    }
}
