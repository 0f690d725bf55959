namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using CyteNo.TrendX.Graphics.Direct3D;

	/// <summary>ベクトルの変数です。</summary>
	public sealed class EffectVectorVariable
	{
		internal EffectVectorVariable()
		{
		}

		public Vector4 FloatVector { get; set; }
	}
}
