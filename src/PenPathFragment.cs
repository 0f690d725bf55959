/*
 * Draws a set of lines with a pen and a set of tracker points with an image. Each set is split by
 * whether the context supplies a translation for the item's position. Items without one are drawn
 * together in one call, while each item with one is drawn alone inside a pushed transform. Draw
 * creates and disposes the pen around the line drawing and then draws the trackers, skipping
 * either set when its array is null.
 */
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Standard;

/// <summary>
/// ペンで描く線とトラッカーの図形フラグメント（Direct3D11.1/Direct2D1.1）
/// </summary>
internal sealed class PenPathFragment : ElementDrawFragmentDirect3D112D
{
    /// <summary>
    /// トラッカーの画像リソース
    /// </summary>
    private readonly TrackerImageResource2D trackerImage;

    /// <summary>
    /// ペンの設定
    /// </summary>
    private readonly ElementPenFragmentDirect3D112D penFragment;

    /// <summary>
    /// The size arrives in the constructor as a double and is narrowed to float here, because both
    /// renderer calls take a float.
    /// </summary>
    private readonly float pointSize;

    /// <summary>
    /// トラッカー群
    /// </summary>
    private readonly DrawEntries.TrackerEntry[] trackers;

    /// <summary>
    /// 線群
    /// </summary>
    private readonly DrawEntries.LineEntry[] lines;


    /// <summary>
    /// PenPathFragmentクラスのコンストラクタ
    /// </summary>
    /// <param name="image">トラッカーの画像リソース</param>
    /// <param name="pen">ペンの設定</param>
    /// <param name="size">点の描画に渡す値</param>
    /// <param name="trackerEntries">トラッカー群</param>
    /// <param name="lineEntries">線群</param>
    public PenPathFragment(TrackerImageResource2D image, ElementPenFragmentDirect3D112D pen, double size, DrawEntries.TrackerEntry[] trackerEntries, DrawEntries.LineEntry[] lineEntries)
    {
        trackerImage = image;
        penFragment = pen;
        pointSize = (float)size;
        trackers = trackerEntries;
        lines = lineEntries;
    }


    /// <summary>
    /// トラッカー群を描く
    /// </summary>
    /// <param name="context">フラグメントコンテキスト</param>
    private void DrawTrackers(ElementDrawFragmentContextDirect3D112D context)
    {
        var renderer = context.GetElementTypeResource<PenRendererResource>();                          // 点の描画リソース
        // Each tracker is paired with the translation the context suggests for its position, and a
        // null translation marks it as fixed. Building the array once means the two filters below
        // reuse these lookups instead of calling GetSuitableTranslation again for each query.
        var entries = trackers
            .Select(n => new LookupKey<DrawEntries.TrackerEntry, Vector2?>(n, context.GetSuitableTranslation(n.Position2D)))
            .ToArray();                                                                                 // トラッカー群と変換
        var fixedEntries = entries
            .Where(n => !n.Second.HasValue)
            .Select(n => n.First)
            .ToArray();                                                                                 // 変換の無いトラッカー群
        var movedEntries = entries
            .Where(n => n.Second.HasValue);                                                             // 変換の有るトラッカー群

        // 変換の無いトラッカーを持つとき
        if (fixedEntries.Length != 0)
        {
            // An empty batch is never passed to DrawPoints, so when every tracker has a
            // translation only the loop below draws anything.
            renderer.DrawPoints(trackerImage, pointSize, fixedEntries);
        }

        foreach (var entry in movedEntries)
        {
            var tracker = entry.First;
            var translation = entry.Second.Value;                                                       // トラッカーの変換値
            // The pushed transform is the negation of the offset that the next line adds to the
            // position, so the two are applied as a pair. For example, with a translation of (100,
            // 0), a tracker at (5, 5) is drawn with position (105, 5) under a transform built from
            // (-100, 0).
            context.PushTransform(-translation);
            tracker.Position2D += translation;
            try
            {
                renderer.DrawPoint(trackerImage, pointSize, tracker);
            }
            finally
            {
                // Popping in finally keeps pushes and pops balanced even if drawing throws, so
                // later items are not drawn under a leftover transform.
                context.PopTransform();
            }
        }
    }
    /// <summary>
    /// 線群を描く
    /// </summary>
    /// <param name="context">フラグメントコンテキスト</param>
    /// <param name="pen">線を描くペン</param>
    private void DrawLines(ElementDrawFragmentContextDirect3D112D context, ElementPenDirect3D112D pen)
    {
        // Lines are looked up by their center, so one translation is chosen per line and later
        // added to its origin.
        var entries = lines
            .Select(n => new ValuePair<Line2D, Vector2?>(n.Line, context.GetSuitableTranslation(n.Line.Center)))
            .ToArray();                                                                                 // 線群と変換
        var fixedLines = entries
            .Where(n => !n.Second.HasValue)
            .Select(n => n.First)
            .ToArray();                                                                                 // 変換の無い線群
        var movedLines = entries
            .Where(n => n.Second.HasValue);                                                             // 変換の有る線群

        // 変換の無い線を持つとき
        if (fixedLines.Length != 0)
        {
            context.DrawLines(pen, fixedLines);
        }

        foreach (var entry in movedLines)
        {
            var line = entry.First;
            var translation = entry.Second.Value;                                                       // 線の変換値
            context.PushTransform(-translation);
            line.Origin = line.Origin + translation;
            try
            {
                context.DrawLine(pen, line);
            }
            finally
            {
                context.PopTransform();
            }
        }
    }
    /// <summary>
    /// フラグメントを描く
    /// </summary>
    /// <param name="context">フラグメントコンテキスト</param>
    public override void Draw(ElementDrawFragmentContextDirect3D112D context)
    {
        // 線群があるとき
        if (lines != null)
        {
            // If the context returns no pen, the lines are skipped without error. A created pen is
            // disposed as soon as DrawLines returns or throws.
            var pen = context.CreatePen(penFragment);
            // ペンが作成できたとき
            if (pen != null)
            {
                using (pen)
                {
                    DrawLines(context, pen);
                }
            }
        }
        // トラッカー群があるとき
        if (trackers != null)
        {
            // Trackers are drawn after the lines in every call.
            DrawTrackers(context);
        }
    }
}
