using System.Collections.Generic;
using System.Linq;
using Geo2D = CyteNo.TrendX.Math.Geometry2D;

  sealed partial class RectSet {
  // **************************************************
  /// <summary>Joins two arrays of Bounds2D objects into at most <see cref="DefaultLimit"/> rectangles.</summary>
  /// <remarks>
  /// <para>
  /// Empty rectangles and rectangles that lie inside another one are dropped. While more than
  /// the limit remain, the two rectangles whose united bounds add the least area are replaced by
  /// their union, so the result still covers every input rectangle.
  /// </para>
  /// </remarks>
  // --------------------------------------------------
    internal static Geo2D.Rect2D[] Merge(Geo2D.Rect2D[] first, Geo2D.Rect2D[] second) {
      var all = (second == null ? first : first.Concat(second)).Where(rect => !rect.IsEmpty).ToList();
      var kept = new List<Geo2D.Rect2D>();
      for (int n = 0; n < all.Count; n++) {
        var rect = all[n];
        // Of two equal rectangles only the first is kept.
        var covered = all.Where((other, m) => m != n && other.Contains(rect) && (!rect.Contains(other) || m < n)).Any();
        if (!covered)
          kept.Add(rect);
      }
      while (kept.Count > DefaultLimit) {
        int bestFirst = 0, bestSecond = 1;
        double bestGrowth = double.MaxValue;
        for (int i = 0; i < kept.Count; i++)
          for (int j = i + 1; j < kept.Count; j++) {
            var growth = Area(Geo2D.Rect2D.Unite(kept[i], kept[j])) - Area(kept[i]) - Area(kept[j]);
            if (growth < bestGrowth) {
              bestGrowth = growth;
              bestFirst = i;
              bestSecond = j;
            }
          }
        var united = Geo2D.Rect2D.Unite(kept[bestFirst], kept[bestSecond]);
        kept.RemoveAt(bestSecond);
        kept[bestFirst] = united;
      }
      return kept.ToArray();
    }
  // **************************************************
  /// <summary>Returns the area of the specified Bounds2D.</summary>
  // --------------------------------------------------
    static double Area(Geo2D.Rect2D rect) {
      return rect.Size.X * rect.Size.Y;
    }
  }
