// Stand-in for System.Data.SqlServerCe.SqlCeParameterCollection (SQL Server Compact): the
// parameters of a SqlCeCommand, in the order they were added.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeParameterCollection : DbParameterCollection
	{
		private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

		internal SqlCeParameterCollection()
		{
		}

		public SqlCeParameter Add( string parameterName, SqlDbType type )
		{
			var parameter = new SqlCeParameter( parameterName, type );
			this.items.Add( parameter );
			return parameter;
		}

		public override int Add( object value )
		{
			this.items.Add( (SqlCeParameter) value );
			return this.items.Count - 1;
		}

		public override void AddRange( Array values )
		{
			foreach ( object value in values )
				this.Add( value );
		}

		public override int Count
		{
			get { return this.items.Count; }
		}

		public override object SyncRoot
		{
			get { return ( (ICollection) this.items ).SyncRoot; }
		}

		public override void Clear()
		{
			this.items.Clear();
		}

		public override bool Contains( object value )
		{
			return this.items.Contains( value as SqlCeParameter );
		}

		public override bool Contains( string value )
		{
			return this.IndexOf( value ) >= 0;
		}

		public override void CopyTo( Array array, int index )
		{
			( (ICollection) this.items ).CopyTo( array, index );
		}

		public override IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		public override int IndexOf( object value )
		{
			return this.items.IndexOf( value as SqlCeParameter );
		}

		// A name matches with or without its '@'.
		public override int IndexOf( string parameterName )
		{
			string name = ( parameterName ?? string.Empty ).TrimStart( '@' );
			return this.items.FindIndex( p => string.Equals( p.ParameterName.TrimStart( '@' ), name, StringComparison.OrdinalIgnoreCase ) );
		}

		public override void Insert( int index, object value )
		{
			this.items.Insert( index, (SqlCeParameter) value );
		}

		public override void Remove( object value )
		{
			this.items.Remove( (SqlCeParameter) value );
		}

		public override void RemoveAt( int index )
		{
			this.items.RemoveAt( index );
		}

		public override void RemoveAt( string parameterName )
		{
			this.items.RemoveAt( this.IndexOf( parameterName ) );
		}

		protected override DbParameter GetParameter( int index )
		{
			return this.items[ index ];
		}

		protected override DbParameter GetParameter( string parameterName )
		{
			return this.items[ this.IndexOf( parameterName ) ];
		}

		protected override void SetParameter( int index, DbParameter value )
		{
			this.items[ index ] = (SqlCeParameter) value;
		}

		protected override void SetParameter( string parameterName, DbParameter value )
		{
			this.items[ this.IndexOf( parameterName ) ] = (SqlCeParameter) value;
		}
	}
}
