namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Symbol
{
	using System.Data;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	/// <summary>
	/// 記号コレクション ファイルの版 01 の形（[Groups] 表）の LINQ to SQL のコンテキストです。
	/// </summary>
	public class SymbolCollection01 : DataContext
	{
		/// <summary>この形のグループの表を作る SQL 文です。</summary>
		public const string Schema = @"CREATE TABLE [Groups] ([GroupId] [int] IDENTITY,[Name] [nvarchar](100) NOT NULL)";

		private static readonly MappingSource mappingSource = new AttributeMappingSource();

		public SymbolCollection01(IDbConnection connection)
			: base(connection, mappingSource)
		{
		}
	}
}
