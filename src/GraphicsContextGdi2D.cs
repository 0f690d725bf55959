/*
 * Runs fragment drawing on a GDI+ Graphics taken from the device target of the attached
 * GdiBlockRenderer. Attach applies the view state and stores the target, and it must come before
 * GetGraphics or ReleaseGraphics. GetGraphics reuses the cached Graphics unless the target
 * recreates graphics, in which case it releases render resources and fetches a new one. Each new
 * Graphics gets pixel units and the quality settings.
 */
using System.Drawing;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

/// <summary>
/// <para>
/// GDI+ 2D に依存する <see cref="CyteNo.TrendX.VisualModel.ElementDrawFragment"/> 
/// に対し、描画処理そのものを実行します。
/// </para>
/// </summary>
internal sealed class GraphicsContextGdi2D : ElementDrawFragmentContextGdi2D
{
	private DeviceRenderTargetContext m_DeviceRenderTarget;

	public GraphicsContextGdi2D(RenderQualityGdi2D quality)
		: base(false, false, quality)
	{
	}

	internal void Attach(RenderTargetHolder holder)
	{
		base.ApplyViewState(holder.View);
		GdiBlockRenderer renderer = (GdiBlockRenderer)holder;
		m_DeviceRenderTarget = renderer.Model;
	}

	internal override bool GetGraphics()
	{
		if (m_DeviceRenderTarget == null)
		{
			return false;
		}

		if (m_DeviceRenderTarget.RecreatesGraphics)
		{
			ReleaseRenderResources();
		}
		else if (Graphics != null)
		{
			return true;
		}

		Graphics = m_DeviceRenderTarget.GetGraphics();
		if (Graphics == null)
		{
			return false;
		}

		Graphics.PageUnit = GraphicsUnit.Pixel;
		Quality.ApplyTo(Graphics);
		return true;
	}

	internal override void ReleaseGraphics()
	{
		if (m_DeviceRenderTarget.RecreatesGraphics)
		{
			ReleaseRenderResources();
			m_DeviceRenderTarget.ReleaseGraphics();
		}
	}

	/// <summary>上下が反転した表示のためのデバイス座標系変換を返します。</summary>
	internal override Matrix2D GetDeviceTransform()
	{
		int viewportHeight = m_DeviceRenderTarget.DeviceTransformHeight;
		// Mirrors y about half the height, so y' = height − y: with height 600, y=0 maps to 600.
		// Integer division makes an odd height 601 use centre 300.
		return Matrix2D.ScalingAt(1, -1, new Vector2(0, viewportHeight / 2));
	}
}
