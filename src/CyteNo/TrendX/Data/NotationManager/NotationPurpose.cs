namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記を使用する目的を表します。目的ごとに表記集合から表記が選ばれます。
    /// </summary>
    public enum NotationPurpose
    {
        None,
        Length,
        LengthX,
        X,
        M,
        Coordinate,
        XYCoordinateSystem,
        Position,
        Location,
        Figure,
        Distance,
        Radius,
        Size,
        RelativeSize,
        Normal,
        Number,
        WidthNormal,
        WidthLogical,
        Area,
        Angle,
        Angle2,
        AngleSize,
        AngleText,
        SignedAngle,
        Direction,
        Ratio,
        Scale,
        Standard,
        General,
        Elements,
        Information,
        OutputUserInformation,
        ObjectProperties,
        Label,
        Category,
        Numerical,
        RepetitiveCount,
        ValueText,
        ToleranceText,
    }
}
