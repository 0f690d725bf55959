namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// What a three-dimensional background paints.
	/// </summary>
	public enum Background3DType
	{
		/// <summary>One colour (<see cref="Background3D.Color0"/>).</summary>
		Solid,

		/// <summary>A gradient from <see cref="Background3D.Color0"/> to <see cref="Background3D.Color1"/>.</summary>
		Gradient,

		/// <summary>The background's image.</summary>
		Texture,
	}
}
