namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Part
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	/// <summary>
	/// 部品コレクション ファイルの [Parts] 表（<see cref="PartCollection01"/> の形、データは文字列）の部品を表します。読み込み専用です。
	/// </summary>
	[Table]
	public class Parts
	{
		private int _PartId;

		private int _GroupId;

		private string _Name;

		private string _Description;

		private Binary _Thumbnail;

		private string _Data;

		[Column(Storage = "_PartId", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int PartId
		{
			get { return this._PartId; }
		}

		[Column(Storage = "_GroupId", DbType = "Int NOT NULL")]
		public int GroupId
		{
			get { return this._GroupId; }
		}

		[Column(Storage = "_Name", DbType = "NVarChar(256) NOT NULL", CanBeNull = false)]
		public string Name
		{
			get { return this._Name; }
		}

		[Column(Storage = "_Description", DbType = "NVarChar(1000)")]
		public string Description
		{
			get { return this._Description; }
		}

		[Column(Storage = "_Thumbnail", DbType = "VarBinary(MAX)", UpdateCheck = UpdateCheck.Never)]
		public Binary Thumbnail
		{
			get { return this._Thumbnail; }
		}

		[Column(Storage = "_Data", DbType = "NVarChar(MAX)", UpdateCheck = UpdateCheck.Never)]
		public string Data
		{
			get { return this._Data; }
		}
	}
}
