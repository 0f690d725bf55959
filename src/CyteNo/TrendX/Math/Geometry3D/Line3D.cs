namespace CyteNo.TrendX.Math.Geometry3D
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 三次元の線分を、始点と始点から終点へのベクトルで表現します。
	/// </summary>
	[Serializable]
	public struct Line3D
	{
		public Vector3 Origin;

		public Vector3 Vector;

		public Line3D(Vector3 origin, Vector3 vector)
		{
			this.Origin = origin;
			this.Vector = vector;
		}

		public static Line3D FromStartEnd(Vector3 start, Vector3 end)
		{
			return new Line3D(start, end - start);
		}

		public Vector3 End
		{
			get { return this.Origin + this.Vector; }
		}
	}
}
