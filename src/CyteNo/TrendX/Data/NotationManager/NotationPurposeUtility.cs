namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// <see cref="NotationPurpose"/> に関する機能を提供します。
    /// </summary>
    public static class NotationPurposeUtility
    {
        /// <summary>
        /// 目的の値が表す物理量の種類を取得します。名前から物理量が分からない目的は <see cref="MeasureType.None"/> です。
        /// </summary>
        public static MeasureType GetMeasureType(NotationPurpose purpose)
        {
            switch (purpose)
            {
                case NotationPurpose.Length:
                case NotationPurpose.LengthX:
                case NotationPurpose.X:
                case NotationPurpose.Coordinate:
                case NotationPurpose.Position:
                case NotationPurpose.Location:
                case NotationPurpose.Distance:
                case NotationPurpose.Radius:
                case NotationPurpose.Size:
                case NotationPurpose.Normal:
                case NotationPurpose.WidthNormal:
                    return MeasureType.Length;
                case NotationPurpose.Area:
                    return MeasureType.Area;
                case NotationPurpose.Angle:
                case NotationPurpose.Angle2:
                case NotationPurpose.AngleSize:
                case NotationPurpose.AngleText:
                case NotationPurpose.SignedAngle:
                case NotationPurpose.Direction:
                    return MeasureType.Angle;
                case NotationPurpose.Ratio:
                case NotationPurpose.Scale:
                case NotationPurpose.RelativeSize:
                    return MeasureType.Ratio;
                default:
                    return MeasureType.None;
            }
        }
    }
}
