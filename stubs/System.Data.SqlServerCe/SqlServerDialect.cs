// Part of the SQL Server Compact stand-in: turns the constructs of SQL Server Compact's SQL that
// SQLite reads otherwise into SQLite's (README, "Stand-ins", lists them). SQLite reads the rest as
// it stands: [bracketed] names, the type names (nvarchar, ntext, image, ...), NOT NULL, CONSTRAINT.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
	internal static class SqlServerDialect
	{
		private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

		private const string Name = @"(?:\[[^\]]+\]|\w+)";

		private static readonly Regex Literal = new Regex( @"'(?:[^']|'')*'", Options );

		// a column "name type [NOT NULL] IDENTITY [(seed, step)] [NOT NULL] [PRIMARY KEY]"
		private static readonly Regex IdentityColumn = new Regex(
			@"(?<name>" + Name + @")\s+" + Name + @"(?:\s+NOT\s+NULL)?\s+IDENTITY(?:\s*\(\s*\d+\s*,\s*\d+\s*\))?(?:\s+NOT\s+NULL)?(?:\s+PRIMARY\s+KEY)?", Options );

		// "(max)" after nvarchar, varbinary, ...
		private static readonly Regex MaxSize = new Regex( @"\(\s*max\s*\)", Options );

		// "SELECT [DISTINCT] TOP (n)" or "TOP n" at the head of a statement
		private static readonly Regex Top = new Regex( @"^(?<head>\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*(?:\(\s*(?<n>\d+|@\w+)\s*\)|(?<n>\d+))\s*", Options );

		private static readonly Regex Identity = new Regex( @"@@IDENTITY", Options );

		private static readonly Regex ConvertCall = new Regex( @"\bCONVERT\s*\(", Options );

		public static string ToSqlite( string sql )
		{
			// string literals stay as they are
			var literals = new List<string>();
			sql = Literal.Replace( sql, m => { literals.Add( m.Value ); return "\u0001" + ( literals.Count - 1 ) + "\u0001"; } );

			sql = MaxSize.Replace( sql, string.Empty );
			sql = TranslateIdentityColumns( sql );
			sql = Identity.Replace( sql, "last_insert_rowid()" );
			sql = TranslateConvert( sql );
			sql = TranslateTop( sql );

			return Regex.Replace( sql, "\u0001(\\d+)\u0001", m => literals[ int.Parse( m.Groups[ 1 ].Value ) ] );
		}

		// An IDENTITY column becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT, which numbers rows
		// from 1 up and never hands out a number twice; a table's PRIMARY KEY constraint on that
		// column alone goes, as SQLite takes one primary key a table.
		private static string TranslateIdentityColumns( string sql )
		{
			var columns = new List<string>();
			sql = IdentityColumn.Replace( sql, m =>
			{
				columns.Add( m.Groups[ "name" ].Value.Trim( '[', ']' ) );
				return m.Groups[ "name" ].Value + " INTEGER PRIMARY KEY AUTOINCREMENT";
			} );

			foreach ( string column in columns )
			{
				var constraint = new Regex( @",\s*(?:CONSTRAINT\s+" + Name + @"\s+)?PRIMARY\s+KEY\s*\(\s*\[?" + Regex.Escape( column ) + @"\]?\s*\)", Options );
				sql = constraint.Replace( sql, string.Empty );
			}
			return sql;
		}

		// CONVERT(type, expression) becomes CAST(expression AS type).
		private static string TranslateConvert( string sql )
		{
			for ( var m = ConvertCall.Match( sql ); m.Success; m = ConvertCall.Match( sql, m.Index + 1 ) )
			{
				int open = m.Index + m.Length;
				int comma = -1;
				int depth = 0;
				int i = open;
				for ( ; i < sql.Length; i++ )
				{
					char c = sql[ i ];
					if ( c == '(' )
						depth++;
					else if ( c == ')' )
					{
						if ( depth == 0 )
							break;
						depth--;
					}
					else if ( c == ',' && depth == 0 && comma < 0 )
						comma = i;
				}
				if ( i >= sql.Length || comma < 0 )
					continue;

				string type = sql.Substring( open, comma - open ).Trim();
				string expression = sql.Substring( comma + 1, i - comma - 1 ).Trim();
				sql = sql.Substring( 0, m.Index ) + "CAST(" + expression + " AS " + type + ")" + sql.Substring( i + 1 );
			}
			return sql;
		}

		// SELECT TOP (n) ... becomes SELECT ... LIMIT n.
		private static string TranslateTop( string sql )
		{
			var m = Top.Match( sql );
			if ( !m.Success )
				return sql;

			string rest = sql.Substring( m.Index + m.Length ).TrimEnd( ' ', '\t', '\r', '\n', ';' );
			return m.Groups[ "head" ].Value + rest + " LIMIT " + m.Groups[ "n" ].Value;
		}
	}
}
