/*
 * Builds a Direct2D bitmap brush that repeats an image resource across an area. The public
 * CreateBrush checks the spacing and fetches the device bitmap, then hands a lambda to
 * ElementBrushDirect2D1 that calls the private overload later with the captured context, bitmap
 * and offsets. The private overload maps the tile type to per-axis extend modes, clips to the
 * source rectangle for tile 0, and builds a transform that centers, scales, rotates and places the
 * image. KeepResources and UnkeepResources pass straight through to the image resource.
 */
using System;
using System.Threading;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

sealed class TiledBitmapBrushFragment : ElementBrushFragmentDirect2D1
{
    readonly DeviceImageResource<DeviceImageDirect2D1> resource;
    readonly Vector2 sourceSize;
    readonly double opacity;
    readonly TextureTileType tile;
    readonly Vector2 staticOffset;
    readonly Vector2 spacing;
    readonly double angle;
    /// <summary>
    /// Shared table indexed by the numeric TextureTileType value, created on the first
    /// GetExtendModePair call.
    /// </summary>
    static ExtendModePair[] extendModePairs;


    internal TiledBitmapBrushFragment(uint drawKey, DeviceImageResource<DeviceImageDirect2D1> resource, Vector2 sourceSize, double opacity, TextureTileType tile, Vector2 staticOffset, Vector2 spacing, double angle)
        : base(drawKey)
    {
        this.resource = resource;
        this.sourceSize = sourceSize;
        this.opacity = opacity;
        this.tile = tile;
        this.staticOffset = staticOffset;
        this.spacing = spacing;
        this.angle = angle;
    }


    internal static ExtendModePair GetExtendModePair(TextureTileType tile)
    {
        var extendModes = LazyInitializer.EnsureInitialized(ref extendModePairs, GetExtendModes);
        var index = (int)tile;
        // Out-of-range tile values fall back to entry 1, Wrap on both axes; with five entries,
        // index 7 or -1 gives Wrap/Wrap.
        return !(index < 0 || index >= extendModes.Length) ? extendModes[index] : extendModes[1];
    }

    static ExtendModePair[] GetExtendModes()
    {
        return new[]
        {
            new ExtendModePair(ExtendMode.Clamp, ExtendMode.Clamp),
            new ExtendModePair(ExtendMode.Wrap, ExtendMode.Wrap),
            new ExtendModePair(ExtendMode.Mirror, ExtendMode.Wrap),
            new ExtendModePair(ExtendMode.Wrap, ExtendMode.Mirror),
            new ExtendModePair(ExtendMode.Mirror, ExtendMode.Mirror),
        };
    }

    Direct2DBrush CreateBrush(ElementDrawFragmentContextDirect2D1 context, D2DBitmap bitmap, Vector2 offset, Vector2? offsetDif)
    {
        var opacity = (float)this.opacity;
        var extendModes = GetExtendModePair(tile);
        RectF? rect = null;
        // Tile 0 pairs with Clamp/Clamp, and the rectangle limits drawing to one copy of the
        // source.
        if (tile == 0)
        {
            rect = new RectF(0f, 0f, (float)sourceSize.X, (float)sourceSize.Y);
        }
        var position = this.staticOffset;
        var angle = AngleType.Regulate(this.angle);
        if (offsetDif != null)
        {
            position += offsetDif.Value;
        }
        if (tile != 0)
        {
            var origin = offset;
            var target = position;
            if (offsetDif != null)
            {
                origin += offsetDif.Value;
            }
            // offsetDif was added to both sides, so this is staticOffset minus offset.
            var difference = target - origin;
            // 差が大きい場合は間隔の剰余で位置を求める
            if (Math.Abs(difference.X) >= 10000 || Math.Abs(difference.Y) >= 10000)
            {
                // 回転する場合
                if (angle != 0)
                {
                    // 回転を戻した位置を求める
                    var trans = Matrix2D.Rotation(-angle);
                    origin.TransformPoint(trans);
                    difference.TransformVector(trans);
                }
                // Tiles repeat every spacing, so keeping only the remainder gives the same pattern
                // with a small translation; e.g. difference.X 25000 and spacing.X 300 give
                // origin.X + 100, and C# % keeps the dividend's sign.
                position.X = origin.X + difference.X % spacing.X;
                position.Y = origin.Y + difference.Y % spacing.Y;
                // 角度を戻す
                if (angle != 0)
                {
                    var trans = Matrix2D.Rotation(angle);
                    position.TransformPoint(trans);
                }
            }
        }
        // 伸縮倍率
        var transform2D = Matrix2D.Translation(-sourceSize / 2) * Matrix2D.Scaling(spacing.X / sourceSize.X, -spacing.Y / sourceSize.Y);
        // The transform centers the image, scales one source size to one spacing with Y negated,
        // rotates, then moves to position; source 100x50 with spacing 200x100 scales by 2 and -2.
        if (!AngleType.IsTinyDirection(angle))
        {
            transform2D *= Matrix2D.Rotation(angle);
        }
        transform2D *= Matrix2D.Translation(position);
        var transform3x2 = GeometryConverter.ToDirect2D(transform2D);
        var renderTarget = context.D2dRenderTarget;
        var quality = context.Quality;
        // Opacity and the computed transform are passed as brush properties.
        var bitmapBrush = renderTarget.CreateBitmapBrush(bitmap, new BrushProperties(opacity, transform3x2));
        bitmapBrush.ExtendModeX = extendModes.ExtendModeX;
        bitmapBrush.ExtendModeY = extendModes.ExtendModeY;
        bitmapBrush.InterpolationMode = quality.BitmapInterpolationMode;
        // rect stays null for repeating tile types, so drawing is not clipped to one copy.
        var result = new Direct2DBrush(bitmapBrush, rect);
        return result;
    }

    /// <summary>
    /// Reports whether the image resource could be kept.
    /// </summary>
    public override bool KeepResources()
    {
        if (resource.Keep())
        {
            return true;
        }
        return false;
    }

    public override void UnkeepResources()
    {
        resource.Unkeep();
    }

    public override ElementBrushDirect2D1 CreateBrush(ElementDrawFragmentContextDirect2D1 context, Vector2 offset, Vector2? offsetDif)
    {
        // Near-zero spacing would blow up the scale and the remainder step, so no brush is made.
        if (RealType.IsTiny(spacing.X) || RealType.IsTiny(spacing.Y))
        {
            return null;
        }
        var renderTarget = context.D2dRenderTarget;
        var factory = context.ImagingFactory;
        var bitmap = resource.Image.GetBitmap(renderTarget, factory);
        // With no device bitmap there is nothing to tile, so the caller gets null.
        if (bitmap == null)
        {
            return null;
        }
        // Only the lambda creates the Direct2D brush, using the bitmap fetched here.
        return new ElementBrushDirect2D1(this, () => CreateBrush(context, bitmap, offset, offsetDif));
    }

    /// <summary>
    /// Holds the extend mode for the X axis and the Y axis of the brush.
    /// </summary>
    internal struct ExtendModePair
    {
        public readonly ExtendMode ExtendModeX;
        public readonly ExtendMode ExtendModeY;

        public ExtendModePair(ExtendMode extendModeX, ExtendMode extendModeY)
        {
            ExtendModeX = extendModeX;
            ExtendModeY = extendModeY;
        }
    }
}
