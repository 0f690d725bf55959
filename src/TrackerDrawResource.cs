using CyteNo.TrendX.VisualModel.Elements.Standard;

/// <summary>
/// Holds the Direct3D 11 tracker renderer of one draw-fragment context, chosen by the device's
/// feature level when trackers are first drawn, as <see cref="BoxOutlineDrawResource"/> holds the
/// box drawer.
/// </summary>
sealed class TrackerDrawResource : CyteNo.TrendX.VisualModel.Devices.Direct3D11.ElementDrawFragmentTypeResourceDirect3D11
{
	ElementRendererBase renderer;

	ElementRendererBase Renderer { get { return this.renderer ?? (this.renderer = ElementRendererBase.Create(this.Context)); } }

	internal void Draw(TrackerImageResourceDirect3D11 images, DrawEntries.TrackerEntry[] entries)
	{
		this.Renderer.Draw(images, entries);
	}

	protected override void DestroyResource()
	{
		if (this.renderer != null)
		{
			this.renderer.ReleaseResources();
			this.renderer = null;
		}
	}
}
