using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// Draws a <see cref="Cuboid3DElement"/> on Direct3D 11 with its brush and material map, under
	/// the element's matrix.
	/// </summary>
	public sealed class Cuboid3DElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
	{
		readonly ElementBrushFragmentDirect3D11 brush;
		readonly Cuboid3DMaterialMap materialMap;
		readonly Matrix4? matrix;
		readonly Rect3D rect;

		Cuboid3DElementDrawFragmentTypeResourceDirect3D11 typeResource;

		/// <summary>Initializes the fragment; a null matrix draws the cuboid where it is.</summary>
		public Cuboid3DElementDrawFragmentDirect3D11(ElementBrushFragmentDirect3D11 brush, Cuboid3DMaterialMap materialMap, Matrix4? matrix, Rect3D rect)
		{
			this.brush = brush;
			this.materialMap = materialMap;
			this.matrix = matrix;
			this.rect = rect;
		}

		/// <summary>Draws the cuboid; nothing when the brush can't be made.</summary>
		public override void Draw(ElementDrawFragmentContextDirect3D11 context)
		{
			if (typeResource == null)
				typeResource = context.GetElementTypeResource<Cuboid3DElementDrawFragmentTypeResourceDirect3D11>();
			var brush = context.CreateBrush(this.brush);
			if (brush == null) return;
			if (matrix != null) context.PushTransform(matrix.Value);
			try { typeResource.Draw(brush, materialMap, rect); }
			finally { if (matrix != null) context.PopTransform(); }
		}
	}
}
