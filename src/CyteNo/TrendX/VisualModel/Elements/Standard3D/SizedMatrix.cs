namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// A matrix with the size of what it places, as the clip area drawers hand one plane to their
	/// shader.
	/// </summary>
	/// <typeparam name="TMatrix">The matrix type.</typeparam>
	/// <typeparam name="TSize">The size type.</typeparam>
	internal struct SizedMatrix<TMatrix, TSize>
	{
		/// <summary>The matrix.</summary>
		public TMatrix Matrix;

		/// <summary>The size.</summary>
		public TSize Size;

		/// <summary>Initializes the pair.</summary>
		public SizedMatrix(TMatrix matrix, TSize size)
		{
			this.Matrix = matrix;
			this.Size = size;
		}
	}
}
