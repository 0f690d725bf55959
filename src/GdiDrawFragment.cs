using System.Drawing;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

/// <summary>
///   Graphics2D render context for Element rendering fragment context.
/// </summary>
internal sealed class GdiDrawFragment : ElementDrawFragmentContextGdi2D
{
    /// <summary>
    ///   Graphics to draw with.
    /// </summary>
    private readonly Graphics m_graphics;

    /// <summary>
    ///   Offset of draw area.
    /// </summary>
    private readonly Vector2 m_offset;

    /// <summary>
    ///   Initializes a new instance of the GdiDrawFragment class.
    /// </summary>
    /// <param name="quality">
    ///   Rendering quality.
    /// </param>
    /// <param name="graphics">
    ///   Graphics to draw with.
    /// </param>
    /// <param name="view">
    ///   View to render.
    /// </param>
    /// <param name="offset">
    ///   Offset of draw area.
    /// </param>
    public GdiDrawFragment
        (RenderQualityGdi2D quality, Graphics graphics, View2D view, Vector2 offset)
        : base(false, true, quality)
    {
        this.m_graphics = graphics;
        this.m_offset = offset;

        // The graphics and offset fields are assigned before the view state is applied, so they
        // hold their values by then.
        this.ApplyViewState(view);
    }

    /// <summary>
    ///   Prepares graphics object for draw.
    /// </summary>
    /// <returns>
    ///   True if no errors occurred.
    /// </returns>
    internal override bool GetGraphics()
    {
        this.Graphics = this.m_graphics;
        // The pixel unit is set on every call, so the offset in GetDeviceTransform is measured in
        // pixels whatever unit the surface had before.
        this.Graphics.PageUnit = GraphicsUnit.Pixel;
        // Quality is applied after the page unit is set, and it is applied to the caller's
        // surface, which keeps the changes after release.
        this.Quality.ApplyTo(this.Graphics);

        // Drawing on a supplied surface has no acquisition step that can fail here, so the result
        // is always true.
        return true;
    }

    /// <summary>
    ///   Releases prepared graphics object.
    /// </summary>
    internal override void ReleaseGraphics()
    {
        // Only the reference is cleared; the surface belongs to the caller and is not disposed
        // here.
        this.Graphics = null;
    }

    /// <summary>
    ///   Retrieves device to position space matrix.
    /// </summary>
    /// <returns>
    ///   Device to position space matrix.
    /// </returns>
    internal override Matrix2D GetDeviceTransform()
    {
        // The transform is a pure translation, so a fragment at offset (100, 50) maps device point
        // (0, 0) to position (100, 50).
        return Matrix2D.Translation(this.m_offset);
    }
}
