using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Draws a <see cref="TrackersElement"/>'s trackers on Direct3D 11: the tracker images of the
	/// model's <see cref="TrackerImageResourceDirect3D11"/> at each entry's position, through the
	/// context's tracker renderer.
	/// </summary>
	internal sealed class TrackerDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
	{
		private readonly TrackerImageResourceDirect3D11 images;
		private readonly DrawEntries.TrackerEntry[] entries;

		/// <summary>Initializes the fragment with the shared images and the trackers to draw.</summary>
		public TrackerDrawFragmentDirect3D11(TrackerImageResourceDirect3D11 images, DrawEntries.TrackerEntry[] entries)
		{
			this.images = images;
			this.entries = entries;
		}

		/// <summary>Draws the trackers.</summary>
		public override void Draw(ElementDrawFragmentContextDirect3D11 context)
		{
			context.GetElementTypeResource<TrackerDrawResource>().Draw(this.images, this.entries);
		}
	}
}
