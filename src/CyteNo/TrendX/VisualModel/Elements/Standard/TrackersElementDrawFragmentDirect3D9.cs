using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Draws a <see cref="TrackersElement"/>'s trackers on Direct3D 9 through the model's
	/// <see cref="TrackersElementTypeResourceDirect3D9"/>.
	/// </summary>
	public sealed class TrackersElementDrawFragmentDirect3D9 : ElementDrawFragmentDirect3D9
	{
		private readonly TrackersElementTypeResourceDirect3D9 typeResource;
		private readonly TrackersElementResourceDirect3D9 resource;

		/// <summary>Initializes the fragment with the shared type resource and the element's buffer.</summary>
		public TrackersElementDrawFragmentDirect3D9(TrackersElementTypeResourceDirect3D9 typeResource, TrackersElementResourceDirect3D9 resource)
		{
			this.typeResource = typeResource;
			this.resource = resource;
		}

		/// <summary>Keeps the element's buffer while the fragment waits to be drawn.</summary>
		public override bool KeepResources()
		{
			return this.resource.Keep();
		}

		/// <summary>Lets the element's buffer go.</summary>
		public override void UnkeepResources()
		{
			this.resource.Unkeep();
		}

		/// <summary>Draws the trackers.</summary>
		public override void Draw(ElementDrawFragmentContextDirect3D9 context)
		{
			this.typeResource.Setup(context);
			this.typeResource.Draw(this.Condition, this.resource);
		}
	}
}
