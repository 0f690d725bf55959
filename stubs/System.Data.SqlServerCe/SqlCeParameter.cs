// Stand-in for System.Data.SqlServerCe.SqlCeParameter (SQL Server Compact): a named value of a
// SqlCeCommand; the command hands its name and value to SQLite, which keeps a value by its own type.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeParameter : DbParameter
	{
		private string parameterName = string.Empty;
		private object value;
		private SqlDbType sqlDbType = SqlDbType.NVarChar;
		private DbType dbType = DbType.String;
		private ParameterDirection direction = ParameterDirection.Input;
		private bool isNullable;
		private int size;
		private string sourceColumn = string.Empty;
		private bool sourceColumnNullMapping;

		public SqlCeParameter()
		{
		}

		public SqlCeParameter( string parameterName, SqlDbType sqlDbType )
		{
			this.ParameterName = parameterName;
			this.sqlDbType = sqlDbType;
		}

		public override string ParameterName
		{
			get { return this.parameterName; }
			set { this.parameterName = value ?? string.Empty; }
		}

		public override object Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public SqlDbType SqlDbType
		{
			get { return this.sqlDbType; }
			set { this.sqlDbType = value; }
		}

		public override DbType DbType
		{
			get { return this.dbType; }
			set { this.dbType = value; }
		}

		public override ParameterDirection Direction
		{
			get { return this.direction; }
			set { this.direction = value; }
		}

		public override bool IsNullable
		{
			get { return this.isNullable; }
			set { this.isNullable = value; }
		}

		public override int Size
		{
			get { return this.size; }
			set { this.size = value; }
		}

		public override string SourceColumn
		{
			get { return this.sourceColumn; }
			set { this.sourceColumn = value ?? string.Empty; }
		}

		public override bool SourceColumnNullMapping
		{
			get { return this.sourceColumnNullMapping; }
			set { this.sourceColumnNullMapping = value; }
		}

		public override void ResetDbType()
		{
			this.sqlDbType = SqlDbType.NVarChar;
			this.dbType = DbType.String;
		}
	}
}
