namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// How a texture material is laid on the faces of a <see cref="Cuboid3DElement"/>: each face
	/// on its own, or projected along one axis (the direction the cuboid ribbon bars choose). The
	/// Direct3D 11 drawer hands the value to its shader as 0 to 3.
	/// </summary>
	public enum Cuboid3DMaterialMap
	{
		/// <summary>Each face takes the texture in its own plane.</summary>
		Cuboid = 0,
		/// <summary>The texture is projected along the X axis.</summary>
		AxisX = 1,
		/// <summary>The texture is projected along the Y axis.</summary>
		AxisY = 2,
		/// <summary>The texture is projected along the Z axis.</summary>
		AxisZ = 3,
	}
}
