namespace CyteNo.TrendX.VisualModel
{
	public abstract partial class Element
	{
		/// <summary>
		/// 要素を描画コンテキストに描きます。既定では何も描きません。
		/// </summary>
		public virtual void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
		}
	}
}
