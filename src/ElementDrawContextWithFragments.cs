/*
 * Shared base for draw contexts that feed fragments to a GdiBlockRenderer. It keeps the renderer
 * given at construction and always passes false for dumb drawing.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

internal abstract class ElementDrawContextWithFragments : ElementDrawContextGdi2D
{
	private readonly GdiBlockRenderer m_Context;
	public ElementDrawContextWithFragments(RenderTarget2D renderTarget, ElementDrawMethod method, GdiBlockRenderer context)
		: base(renderTarget, method, false)
	{
		this.m_Context = context;
	}

	protected GdiBlockRenderer Context
	{
		get
		{
			return m_Context;
		}
	}
}
