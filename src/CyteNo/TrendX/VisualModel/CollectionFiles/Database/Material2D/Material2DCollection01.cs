namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Material2D
{
	using System.Data;

	/// <summary>
	/// 2 次元マテリアルのコレクション ファイルの版 01 の形の LINQ to SQL のコンテキストです。表の形はマテリアルのコレクション ファイルに共通です（<see cref="Material.MaterialCollection01"/>）。
	/// </summary>
	public class Material2DCollection01 : Material.MaterialCollection01
	{
		public Material2DCollection01(IDbConnection connection)
			: base(connection)
		{
		}
	}
}
