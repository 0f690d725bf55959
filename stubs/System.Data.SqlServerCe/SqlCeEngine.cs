// Stand-in for System.Data.SqlServerCe.SqlCeEngine (SQL Server Compact): creates the database file
// that a connection string names, here an empty SQLite database.
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeEngine : IDisposable
	{
		private readonly string connectionString;

		public SqlCeEngine( string connectionString )
		{
			this.connectionString = connectionString;
		}

		public void CreateDatabase()
		{
			string path = SqlCeConnection.GetDataSource( this.connectionString );
			if ( File.Exists( path ) )
				throw new SqlCeException( "The database file already exists: " + path, 0 );

			using ( var connection = SqlCeConnection.OpenFile( path, SqliteOpenMode.ReadWriteCreate ) )
			using ( var command = connection.CreateCommand() )
			{
				// writes the database header, so the new file is a database and not an empty file
				command.CommandText = "VACUUM";
				SqlCeCommand.Run( command, c => c.ExecuteNonQuery() );
			}
		}

		public void Dispose()
		{
		}
	}
}
