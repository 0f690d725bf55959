namespace CyteNo.TrendX.VisualModel
{
	public abstract partial class Material
	{
		/// <summary>派生クラスで、描画コンテキストで面を塗るブラシを作ります。</summary>
		public abstract ElementBrush CreateBrush(ElementBrushParameter parameter);
	}
}
