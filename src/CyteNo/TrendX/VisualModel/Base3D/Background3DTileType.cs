namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// How the image of a three-dimensional background is repeated around its shape; zero stretches
	/// it once.
	/// </summary>
	public enum Background3DTileType
	{
		/// <summary>The image is repeated.</summary>
		Tile = 1,

		/// <summary>The image is repeated, every other copy mirrored.</summary>
		Mirror = 2,
	}
}
