// Stand-in for System.Data.SqlServerCe.SqlCeTransaction (SQL Server Compact): a transaction on a
// SqlCeConnection. SQL Server Compact nests transactions on one connection; each level here is a
// SQLite savepoint (the outermost one opens the SQLite transaction), so every command on the
// connection runs inside the innermost open level. A nested level's commit is kept on disk even
// when the levels around it end without a commit (028's files are opened with a transaction that
// is closed, not committed, after each LINQ to SQL SubmitChanges has committed its own level), so
// the levels around it are committed and opened again at that point.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeTransaction : DbTransaction
	{
		private readonly SqlCeConnection connection;
		private readonly IsolationLevel isolationLevel;
		private readonly int level;
		private bool completed;

		internal SqlCeTransaction( SqlCeConnection connection, IsolationLevel isolationLevel )
		{
			this.connection = connection;
			this.isolationLevel = isolationLevel;
			this.level = connection.TransactionDepth + 1;
			this.Execute( "SAVEPOINT " + this.SavepointName );
			connection.TransactionDepth = this.level;
		}

		private string SavepointName
		{
			get { return "sqlce_level" + this.level; }
		}

		protected override DbConnection DbConnection
		{
			get { return this.completed ? null : this.connection; }
		}

		public override IsolationLevel IsolationLevel
		{
			get { return this.isolationLevel; }
		}

		public override void Commit()
		{
			if ( this.level == 1 ) {
				this.End( "RELEASE " + this.SavepointName );
				return;
			}

			var reopen = new System.Text.StringBuilder( "RELEASE sqlce_level1" );
			for ( int outer = 1; outer < this.level; outer++ )
				reopen.Append( "; SAVEPOINT sqlce_level" ).Append( outer );
			this.End( reopen.ToString() );
		}

		public override void Rollback()
		{
			this.End( "ROLLBACK TO " + this.SavepointName + "; RELEASE " + this.SavepointName );
		}

		// Ending a level ends the levels opened inside it too.
		private void End( string sql )
		{
			if ( this.completed || this.connection.TransactionDepth < this.level )
				throw new InvalidOperationException( "The transaction has already been committed or rolled back." );

			this.Execute( sql );
			this.completed = true;
			this.connection.TransactionDepth = this.level - 1;
		}

		private void Execute( string sql )
		{
			using ( var command = this.connection.Inner.CreateCommand() )
			{
				command.CommandText = sql;
				SqlCeCommand.Run( command, c => c.ExecuteNonQuery() );
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && !this.completed && this.connection.State == ConnectionState.Open && this.connection.TransactionDepth >= this.level )
				this.Rollback();
			base.Dispose( disposing );
		}
	}
}
