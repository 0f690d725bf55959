// Stand-in for System.Data.SqlServerCe.SqlCeConnection (SQL Server Compact): a connection to a
// database file, kept as a SQLite file through Microsoft.Data.Sqlite.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : DbConnection
	{
		private string connectionString;
		private SqliteConnection inner;
		private int transactionDepth;

		static SqlCeConnection()
		{
			SQLitePCL.raw.SetProvider( new SQLitePCL.SQLite3Provider_e_sqlite3() );
		}

		public SqlCeConnection( string connectionString )
		{
			this.connectionString = connectionString;
		}

		public override string ConnectionString
		{
			get { return this.connectionString; }
			set { this.connectionString = value; }
		}

		public override string Database
		{
			get { return this.DataSource; }
		}

		/// <summary>The path of the database file that the connection string names.</summary>
		public override string DataSource
		{
			get { return GetDataSource( this.connectionString ); }
		}

		public override string ServerVersion
		{
			get { return this.inner != null ? this.inner.ServerVersion : string.Empty; }
		}

		public override ConnectionState State
		{
			get { return this.inner != null ? ConnectionState.Open : ConnectionState.Closed; }
		}

		internal SqliteConnection Inner
		{
			get
			{
				if ( this.inner == null )
					throw new InvalidOperationException( "The connection is not open." );
				return this.inner;
			}
		}

		internal int TransactionDepth
		{
			get { return this.transactionDepth; }
			set { this.transactionDepth = value; }
		}

		internal static string GetDataSource( string connectionString )
		{
			var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
			object value;
			return builder.TryGetValue( "Data Source", out value ) ? (string) value : string.Empty;
		}

		// Opens the SQLite file at path; mode ReadWrite fails on a missing file, as SQL Server Compact does.
		internal static SqliteConnection OpenFile( string path, SqliteOpenMode mode )
		{
			var builder = new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = false };
			var connection = new SqliteConnection( builder.ToString() );
			try
			{
				connection.Open();
			}
			catch ( SqliteException e )
			{
				connection.Dispose();
				throw new SqlCeException( e );
			}
			return connection;
		}

		public override void Open()
		{
			if ( this.inner != null )
				throw new InvalidOperationException( "The connection is already open." );

			this.inner = OpenFile( this.DataSource, SqliteOpenMode.ReadWrite );
			this.transactionDepth = 0;
			this.OnStateChange( new StateChangeEventArgs( ConnectionState.Closed, ConnectionState.Open ) );
		}

		public override void Close()
		{
			if ( this.inner == null )
				return;

			// SQLite rolls back what is not committed when its connection closes.
			this.inner.Dispose();
			this.inner = null;
			this.transactionDepth = 0;
			this.OnStateChange( new StateChangeEventArgs( ConnectionState.Open, ConnectionState.Closed ) );
		}

		public new SqlCeTransaction BeginTransaction()
		{
			return new SqlCeTransaction( this, IsolationLevel.ReadCommitted );
		}

		protected override DbTransaction BeginDbTransaction( IsolationLevel isolationLevel )
		{
			return new SqlCeTransaction( this, isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel );
		}

		protected override DbCommand CreateDbCommand()
		{
			return new SqlCeCommand( null, this, null );
		}

		public override void ChangeDatabase( string databaseName )
		{
			throw new NotSupportedException( "A SQL Server Compact connection keeps to one database file." );
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
				this.Close();
			base.Dispose( disposing );
		}
	}
}
