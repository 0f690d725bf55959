namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// The shape that a three-dimensional background is laid on around the camera.
	/// </summary>
	public enum Background3DShapeType
	{
		/// <summary>A plane behind the scene.</summary>
		Linear,

		/// <summary>A cylinder around the camera; a texture is repeated around it.</summary>
		Radial,

		/// <summary>A tunnel (a box of six faces) around the camera.</summary>
		Tunnel,
	}
}
