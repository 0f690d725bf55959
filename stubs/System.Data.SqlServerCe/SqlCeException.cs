// Stand-in for System.Data.SqlServerCe.SqlCeException (SQL Server Compact): the error of a
// database call, carrying the engine's error number in NativeError.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeException : DbException
	{
		// the number that SQL Server Compact gives a duplicate key (CollectionFile.SubmitChanges reads it)
		internal const int DuplicateKey = 25920;

		private const int SqliteConstraintPrimaryKey = 1555;
		private const int SqliteConstraintUnique = 2067;

		private readonly int nativeError;

		internal SqlCeException( string message, int nativeError )
			: base( message )
		{
			this.nativeError = nativeError;
		}

		internal SqlCeException( SqliteException inner )
			: base( inner.Message, inner )
		{
			int code = inner.SqliteExtendedErrorCode;
			this.nativeError = code == SqliteConstraintPrimaryKey || code == SqliteConstraintUnique ? DuplicateKey : code;
		}

		public int NativeError
		{
			get { return this.nativeError; }
		}
	}
}
