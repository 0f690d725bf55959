namespace CyteNo.TrendX.Graphics.Direct3D11
{
	/// <summary>エフェクトファイル名の接頭辞の種類です。</summary>
	public enum EffectTypePrefix
	{
		/// <summary>スプライト（点や四角形を板として描く）のエフェクトです。</summary>
		Sprite,
	}
}
