namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Part
{
	using System.Data;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	/// <summary>
	/// 部品コレクション ファイルの LINQ to SQL のコンテキスト（グループと部品の表）です。
	/// </summary>
	public class PartCollection : DataContext
	{
		private static readonly MappingSource mappingSource = new AttributeMappingSource();

		public PartCollection(IDbConnection connection)
			: base(connection, mappingSource)
		{
		}

		public Table<Group> Group
		{
			get { return this.GetTable<Group>(); }
		}

		public Table<Part> Part
		{
			get { return this.GetTable<Part>(); }
		}
	}
}
