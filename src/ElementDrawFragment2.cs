using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Graphics.Direct2D1;

/// <summary>
/// Draws element blocks of a Direct2D render target into a surface of its own: the elements that a
/// drawer visits hand their fragments to <see cref="AddFragment"/>, and the queued fragments are then
/// drawn through the view's viewport onto <see cref="RenderContext"/>, which the control render target
/// lays onto its shared surface.
/// </summary>
internal abstract class ElementDrawFragment2 : RenderTargetContextBase
{
	private readonly SmoothDrag smoothDrag;
	private readonly DrawFragmentQueue fragments = new DrawFragmentQueue();
	private ControlElementDrawFragmentContextDirect2D1 context;
	private DeviceRenderTargetContext targetContext;
	private CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder surface;
	private Rect2D? clipRect;

	/// <summary>
	/// Initializes a new fragment of the render target.
	/// </summary>
	/// <param name="renderTarget"> The render target whose view is drawn. </param>
	/// <param name="smoothDrag"> How smoothly the fragment is drawn while it is dragged. </param>
	protected ElementDrawFragment2(RenderTargetDirect2D1 renderTarget, SmoothDrag smoothDrag)
		: base(renderTarget)
	{
		this.smoothDrag = smoothDrag;
	}

	/// <summary>
	/// Gets the fragment's own surface, the size of the view's device; null until the first draw.
	/// </summary>
	public new CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder RenderContext
	{
		get { return this.surface; }
	}

	/// <summary>
	/// Queues a fragment that an element hands to its draw context; one whose resources can't be kept
	/// is dropped.
	/// </summary>
	public void AddFragment(ElementDrawFragmentDirect2D1 fragment)
	{
		this.fragments.Enqueue(fragment);
	}

	/// <summary>
	/// Restricts the next drawing to a rectangle (section coordinates), as the drawer's clip gives it.
	/// </summary>
	public void SetTransform(Rect2D drawingRect)
	{
		this.clipRect = drawingRect;
	}

	/// <summary>
	/// Draws the elements that the set-up drawer visits into the surface, within the shape.
	/// </summary>
	/// <param name="position"> A shift (section coordinates) of the drawn elements while they are dragged; null for none. </param>
	/// <param name="setUp"> Gives the drawer its blocks and contexts. </param>
	/// <param name="shape"> The device rectangles to draw in. </param>
	/// <param name="drawsDumbly"> Whether the fragments are drawn in the dumb mode (unclipped, as they are). </param>
	/// <param name="clears"> Whether the surface is cleared to transparent first. </param>
	protected void Draw(Vector2? position, Action<ElementsDrawer> setUp, CompositeShape shape, bool drawsDumbly, bool clears)
	{
		View2D view = this.View;
		if (view == null || shape == null)
			return;

		int width = (int)System.Math.Ceiling(view.DeviceSize.X);
		int height = (int)System.Math.Ceiling(view.DeviceSize.Y);
		if (width < 1 || height < 1)
			return;

		Rect2D deviceBounds = shape.GetBounds(0d);
		var drawer = new ElementsDrawer(view);
		setUp(drawer);
		this.clipRect = null;
		drawer.ClipRect = deviceBounds.GetTransformedRoughBounds(view.DeviceToSectionMatrix);
		while (drawer.Draw() != ElementsDrawerResult.Completed)
		{
		}

		ElementDrawFragmentDirect2D1[] drawn = this.fragments.TakeFragments();
		this.EnsureSurface(width, height);
		if (this.context == null)
			this.context = new ControlElementDrawFragmentContextDirect2D1(this.RenderTarget.Quality);

		// A poorly smoothed drag draws aliased edges while the elements move.
		bool antialias = this.RenderTarget.Quality.AntiAliasMode == AntiAliasMode.PerPrimitive && !(position.HasValue && this.smoothDrag == SmoothDrag.Poor);
		this.context.BeginDraw(view, this.surface, antialias);
		this.context.PushDrawsDumbly(drawsDumbly);
		Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget d2dRenderTarget = this.surface.D2dRenderTarget;
		Matrix3x2F sectionToDevice = d2dRenderTarget.Transform;
		try
		{
			d2dRenderTarget.Transform = Matrix3x2F.Identity;
			d2dRenderTarget.PushAxisAlignedClip(GeometryConverter.ToDirect2D(deviceBounds), AntiAliasMode.Aliased);
			if (clears)
				d2dRenderTarget.Clear();

			d2dRenderTarget.Transform = sectionToDevice;
			if (this.clipRect.HasValue)
				d2dRenderTarget.PushAxisAlignedClip(GeometryConverter.ToDirect2D(this.clipRect.Value), AntiAliasMode.Aliased);

			if (position.HasValue)
				this.context.PushTransform(position.Value);

			foreach (ElementDrawFragmentDirect2D1 fragment in drawn)
			{
				fragment.DrawSafely(this.context);
				fragment.UnkeepResources();
			}

			if (position.HasValue)
				this.context.PopTransform();

			if (this.clipRect.HasValue)
				d2dRenderTarget.PopAxisAlignedClip();

			d2dRenderTarget.PopAxisAlignedClip();
		}
		finally
		{
			this.context.PopDrawsDumbly();
			this.context.EndDraw();
		}
	}

	private void EnsureSurface(int width, int height)
	{
		if (this.surface != null && this.surface.PixelWidth == width && this.surface.PixelHeight == height)
			return;

		this.ReleaseSurface();
		this.targetContext = new DeviceRenderTargetContext(base.RenderContext, width, height, 1d);
		this.surface = new CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder(this.targetContext, width, height);
		this.surface.Initialize();
	}

	private void ReleaseSurface()
	{
		if (this.surface != null)
		{
			this.surface.Dispose();
			this.surface = null;
		}

		if (this.targetContext != null)
		{
			this.targetContext.Dispose();
			this.targetContext = null;
		}
	}

	/// <summary>
	/// Releases the surface, the draw context and the fragments still queued.
	/// </summary>
	public void Release()
	{
		foreach (ElementDrawFragmentDirect2D1 fragment in this.fragments.TakeFragments())
			fragment.UnkeepResources();

		this.ReleaseSurface();
		if (this.context != null)
		{
			this.context.Dispose();
			this.context = null;
		}
	}
}
