namespace CyteNo.TrendX.Math.Geometry3D
{
	using System;

	/// <summary>
	/// 頂点の番号で表した三角形を表現します。
	/// </summary>
	[Serializable]
	public struct IndexedTriangle
	{
		public uint Index0;

		public uint Index1;

		public uint Index2;

		public IndexedTriangle(uint index0, uint index1, uint index2)
		{
			this.Index0 = index0;
			this.Index1 = index1;
			this.Index2 = index2;
		}
	}
}
