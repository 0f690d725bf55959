using CyteNo.TrendX.Math.Geometry2D;

internal sealed partial class Rect2DCollection
{
    /// <summary>
    /// Fasst zwei Rechteckmengen zu höchstens <see cref="MaxRects"/> Rechtecken zusammen, wie
    /// <see cref="RectSet"/> des Direct2D-Geräts es tut; beide haben dieselbe Grenze.
    /// </summary>
    private static Rect2D[] Merge(Rect2D[] rects1, Rect2D[] rects2)
    {
        return RectSet.Merge(rects1, rects2);
    }
}
