/*
 * Pairs a WPF 2D control render target with an optional element block and keeps one draw surface,
 * which callers either assign through State or get built from the render target on the first
 * LazyState read.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

internal sealed class ControlRenderBinding
{
	private readonly ControlRenderTargetWpf2D renderTarget;

	private readonly ElementBlock block;

	private ElementDrawSurfaceWpf2D state;

	public ControlRenderBinding(ControlRenderTargetWpf2D renderTarget, ElementBlock block)
	{
		this.renderTarget = renderTarget;
		this.block = block;
	}

	/// <summary>
	/// Leaves Block null.
	/// </summary>
	public ControlRenderBinding(ControlRenderTargetWpf2D renderTarget)
		: this(renderTarget, null)
	{
	}

	public ControlRenderTargetWpf2D RenderTarget => renderTarget;

	public ElementBlock Block => block;

	public ElementDrawSurfaceWpf2D State
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
		}
	}

	public ElementDrawSurfaceWpf2D LazyState
	{
		get
		{
			// State and LazyState share this field, so an assigned surface is reused, and setting
			// State to null makes the next read build a new one.
			if (state == null)
			{
				state = new ElementDrawSurfaceWpf2D(RenderTarget);
			}
			return state;
		}
	}
}
