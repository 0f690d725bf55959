using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// The model-held Direct3D 9 resource that draws <see cref="TrackersElementResourceDirect3D9"/>:
	/// the effect and one texture with every tracker image stacked from the top, image i in rows
	/// i * <see cref="TrackerImages.ImageSize"/> and on.
	/// </summary>
	public sealed class TrackersElementTypeResourceDirect3D9 : ElementTypeResourceDirect3D9
	{
		private Texture texture;
		private Effect effect;
		private EffectParameter textureEffectParam;
		private EffectParameter imageCountEffectParam;
		private EffectParameter trackerSizeEffectParam;
		private EffectParameter renderMatrixEffectParam;
		private EffectTechnique normalEffectTechnique;

		/// <summary>Creates the texture and the effect on the current device.</summary>
		protected override void CreateResource()
		{
			var device = this.Device;
			var size = TrackerImages.ImageSize;
			var stride = size * 4;
			var pixels = new byte[stride * size * TrackerImages.ItemCount];
			for (int i = 0; i < TrackerImages.ItemCount; i++)
				TrackerImages.GetImage((TrackerType)i).CopyPixels(pixels, stride, stride * size * i);
			var stacked = BitmapSource.Create(size, size * TrackerImages.ItemCount, 96, 96, PixelFormats.Bgra32, null, pixels, stride);
			this.texture = TextureUtility.CreateTexture(device, stacked, 1, Usage.None, Pool.Managed);

			this.effect = EffectUtility.CreateEffect(device, this.GetType(), "FragmentsDirect3D9.TrackersElementTypeResourceDirect3D9.fxo");
			var parameters = this.effect.Parameters;
			this.textureEffectParam = parameters["Texture"];
			this.imageCountEffectParam = parameters["ImageCount"];
			this.trackerSizeEffectParam = parameters["TrackerSize"];
			this.renderMatrixEffectParam = parameters["RenderMatrix"];
			this.normalEffectTechnique = this.effect.Techniques["NormalTechnique"];
		}

		/// <summary>Releases the effect and the texture.</summary>
		protected override void DestroyResource()
		{
			this.textureEffectParam = this.imageCountEffectParam = this.trackerSizeEffectParam = this.renderMatrixEffectParam = null;
			this.normalEffectTechnique = null;
			if (this.effect != null) {
				this.effect.Dispose();
				this.effect = null;
			}
			if (this.texture != null) {
				this.texture.Dispose();
				this.texture = null;
			}
		}

		/// <summary>
		/// Draws the trackers of <paramref name="resource"/> as squares of
		/// <see cref="TrackersElement.TrackerSizeInDevice"/> device pixels, over everything (no
		/// depth test is asked for). Call <see cref="ElementTypeResourceDirect3D9.Setup"/> first.
		/// </summary>
		internal void Draw(ElementDrawCondition3D condition, TrackersElementResourceDirect3D9 resource)
		{
			if (resource.TrianglesCount == 0)
				return;
			var context = this.Context;
			var device = context.Device;

			this.textureEffectParam.SetValue(this.texture);
			this.imageCountEffectParam.SetValue((float)TrackerImages.ItemCount);
			// The size as a fraction of the viewport, which spans 2 in device coordinates.
			var size = (float)TrackersElement.TrackerSizeInDevice;
			this.trackerSizeEffectParam.SetValue(new Vector2(size / context.DevicePixelWidth, size / context.DevicePixelHeight));
			this.renderMatrixEffectParam.SetValue(Graphics.Direct3D.GeometryConverter.ToDirect3D(context.RenderMatrix));

			device.SetStreamSource(0, resource.VertexBuffer, TrackersElementResourceDirect3D9.VertexStride);
			device.SetVertexDeclaration(resource.VertexDeclaration);

			var technique = this.normalEffectTechnique;
			this.effect.Technique = technique;
			this.effect.Begin();
			foreach (EffectPass pass in technique.Passes) {
				pass.Begin();
				device.DrawPrimitives(PrimitiveType.TriangleList, 0, resource.TrianglesCount);
				pass.End();
			}
			this.effect.End();
		}
	}
}
