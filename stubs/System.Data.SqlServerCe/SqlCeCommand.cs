// Stand-in for System.Data.SqlServerCe.SqlCeCommand (SQL Server Compact): a SQL statement on a
// SqlCeConnection. Its text is SQL Server Compact's dialect; SqlServerDialect turns the constructs
// that SQLite reads otherwise into SQLite's, and the statement runs through Microsoft.Data.Sqlite
// inside the connection's open transaction levels.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeCommand : DbCommand
	{
		private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();
		private SqlCeConnection connection;
		private SqlCeTransaction transaction;
		private string commandText;
		private int commandTimeout;
		private CommandType commandType = CommandType.Text;
		private UpdateRowSource updatedRowSource = UpdateRowSource.Both;
		private bool designTimeVisible = true;

		public SqlCeCommand( string commandText, SqlCeConnection connection, SqlCeTransaction transaction )
		{
			this.commandText = commandText;
			this.connection = connection;
			this.transaction = transaction;
		}

		public override string CommandText
		{
			get { return this.commandText; }
			set { this.commandText = value; }
		}

		public override int CommandTimeout
		{
			get { return this.commandTimeout; }
			set { this.commandTimeout = value; }
		}

		public override CommandType CommandType
		{
			get { return this.commandType; }
			set { this.commandType = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return this.connection; }
			set { this.connection = (SqlCeConnection) value; }
		}

		public new SqlCeParameterCollection Parameters
		{
			get { return this.parameters; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return this.parameters; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return this.transaction; }
			set { this.transaction = (SqlCeTransaction) value; }
		}

		public override bool DesignTimeVisible
		{
			get { return this.designTimeVisible; }
			set { this.designTimeVisible = value; }
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get { return this.updatedRowSource; }
			set { this.updatedRowSource = value; }
		}

		protected override DbParameter CreateDbParameter()
		{
			return new SqlCeParameter();
		}

		public override int ExecuteNonQuery()
		{
			using ( var command = this.CreateSqliteCommand() )
				return Run( command, c => c.ExecuteNonQuery() );
		}

		public override object ExecuteScalar()
		{
			using ( var command = this.CreateSqliteCommand() )
				return Run( command, c => c.ExecuteScalar() );
		}

		protected override DbDataReader ExecuteDbDataReader( CommandBehavior behavior )
		{
			// the SQLite command goes with its reader
			var command = this.CreateSqliteCommand();
			return new SqlCeDataReader( command, Run( command, c => c.ExecuteReader( behavior ) ) );
		}

		public override void Prepare()
		{
		}

		public override void Cancel()
		{
		}

		private SqliteCommand CreateSqliteCommand()
		{
			if ( this.connection == null )
				throw new InvalidOperationException( "The command has no connection." );
			if ( this.commandType != CommandType.Text )
				throw new NotSupportedException( "SQL Server Compact runs only command text." );
			if ( string.IsNullOrWhiteSpace( this.commandText ) )
				throw new InvalidOperationException( "The command text has not been set." );

			var command = this.connection.Inner.CreateCommand();
			command.CommandText = SqlServerDialect.ToSqlite( this.commandText );
			foreach ( SqlCeParameter parameter in this.parameters )
				command.Parameters.Add( new SqliteParameter( parameter.ParameterName, parameter.Value ?? DBNull.Value ) );
			return command;
		}

		internal static TResult Run<TSource, TResult>( TSource source, Func<TSource, TResult> run )
		{
			try
			{
				return run( source );
			}
			catch ( SqliteException e )
			{
				throw new SqlCeException( e );
			}
		}
	}
}
