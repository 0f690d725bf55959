/*
 * Wraps a SQL Server Compact database file in an abstract base that holds one connection and at
 * most one transaction, while subclasses supply the schema and row work through the abstract Core
 * methods. Callers Open the file, optionally beginning a transaction, and then use the public
 * methods. Writes need an active transaction, and reads need only an open connection. Close ends
 * any transaction before disposing the connection. Create makes a new file and builds its tables
 * in one committed transaction. The nested classes carry group and item data, and item thumbnails
 * convert lazily between JPEG bytes and bitmaps.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlServerCe;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Ink;

namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
	public abstract class CollectionFile : IDisposable
	{
		/// <summary>
		/// These limits match the NVarChar(50) Name column of the Group mapping for group names.
		/// </summary>
		public static readonly int GroupNameMaxLength = 50;
		public static readonly int ItemNameMaxLength = 50;
		public static readonly int ItemDescriptionMaxLength = 100;
		
		private readonly string path;
		private SqlCeConnection connection;
		private SqlCeTransaction transaction;
		private bool disposed = false;
		
		protected abstract void CreateTables();
		protected abstract bool CheckDatabaseCore();
		protected abstract int AddGroupCore( GroupInformation info );
		protected abstract void DeleteGroupsCore( IEnumerable<int> ids );
		protected abstract void SetGroupCore( GroupInformation info );
		protected abstract GroupInformation[] GetGroupsCore();
		protected abstract void DeleteItemsCore( IEnumerable<int> ids );
		protected abstract ItemInformation[] GetGroupItemsCore( int groupId );
		protected abstract ItemInformation GetItemCore( int id );
		
		protected CollectionFile( string path )
		{
			this.path = path;
		}
		
		private static string GetConnectionString( string path )
		{
			// The path is wrapped in double quotes, so C:\a b.sdf becomes Data Source = "C:\a
			// b.sdf".
			return "Data Source = " + '"' + path + '"';
		}
		
		public SqlCeConnection Connection
		{
			get { return connection; }
		}
		
		public SqlCeTransaction Transaction
		{
			get { return transaction; }
		}
		
		public void Create()
		{
			// This is recorded before creation so the catch deletes only a file that this call
			// produced and leaves a preexisting file in place.
			bool exists = File.Exists( path );
			
			try
			{
				// create database
				{
					string connectionString = GetConnectionString( path );
					using ( var engine = new SqlCeEngine( connectionString ) )
						engine.CreateDatabase();
				}
				
				// create tables
				try
				{
					Open();
					BeginTransaction();
					CreateTables();
					// The commit must be explicit, because EndTransaction only disposes; if
					// CreateTables throws, the transaction is disposed without being committed.
					Transaction.Commit();
				}
				finally
				{
					EndTransaction();
					Close();
				}
			}
			catch
			{
				if ( !exists && File.Exists( path ) )
					File.Delete( path );
				throw;
			}
		}
		
		public void Open( bool beginsTransaction )
		{
			// Each instance has only one connection, so a second Open without Close throws.
			if ( connection != null )
				throw new InvalidOperationException();
			
			try
			{
				string connectionString = GetConnectionString( path );
				connection = new SqlCeConnection( connectionString );
				connection.Open();
			}
			catch
			{
				// Close resets the connection to null, so a failed open leaves the object able to
				// try Open again.
				Close();
				throw;
			}
			
			// The transaction starts only after the connection has opened; if BeginTransaction
			// then fails, the connection stays open.
			if ( beginsTransaction )
				BeginTransaction();
		}
		
		public void Open()
		{
			Open( false );
		}
		
		public void Close()
		{
			EndTransaction();
			
			if ( connection != null )
			{
				connection.Dispose();
				connection = null;
			}
		}
		
		public void BeginTransaction()
		{
			if ( transaction != null )
				throw new InvalidOperationException();
			
			try
			{
				// If no connection is open, Connection is null and this throws
				// NullReferenceException, which passes through the catch unchanged.
				transaction = Connection.BeginTransaction();
			}
			catch
			{
				EndTransaction();
				throw;
			}
		}
		
		public void EndTransaction()
		{
			if ( transaction != null )
			{
				transaction.Dispose();
				transaction = null;
			}
		}
		
		public bool CheckDatabase()
		{
			try
			{
				// Any failure reports false, including Open throwing because a connection is
				// already open; the finally block then closes that existing connection too.
				Open();
				return CheckDatabaseCore();
			}
			catch
			{
				return false;
			}
			finally
			{
				Close();
			}
		}
		
		public int AddGroup( GroupInformation info )
		{
			// Writes run only inside the caller's transaction, and the caller must commit it
			// through Transaction.Commit and then call EndTransaction, as Create does.
			if ( Transaction == null )
				throw new InvalidOperationException();
			
			return AddGroupCore( info );
		}
		
		public void DeleteGroups( IEnumerable<int> ids )
		{
			if ( Transaction == null )
				throw new InvalidOperationException();
			
			DeleteGroupsCore( ids );
		}
		
		public void SetGroup( GroupInformation info )
		{
			if ( Transaction == null )
				throw new InvalidOperationException();
			
			SetGroupCore( info );
		}
		
		public GroupInformation[] GetGroups()
		{
			// Reads need only an open connection and work with or without a transaction.
			if ( Connection == null )
				throw new InvalidOperationException();
			
			return GetGroupsCore();
		}
		
		public void DeleteItems( IEnumerable<int> ids )
		{
			if ( Transaction == null )
				throw new InvalidOperationException();
			
			DeleteItemsCore( ids );
		}
		
		public ItemInformation[] GetItems( int groupId )
		{
			if ( Connection == null )
				throw new InvalidOperationException();
			
			return GetGroupItemsCore( groupId );
		}
		
		public ItemInformation GetItem( int id )
		{
			if ( Connection == null )
				throw new InvalidOperationException();
			
			return GetItemCore( id );
		}
		
		private void Dispose( bool disposing )
		{
			Close();
		}
		
		public void Dispose()
		{
			// The flag makes repeated calls no-ops, and Close is itself safe to call when nothing
			// is open.
			if ( disposed )
				return;
			
			disposed = true;
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		
		protected void SubmitChanges( DataContext context )
		{
			try
			{
				context.SubmitChanges();
			}
			catch ( SqlCeException e )
			{
				Exception exception = e;
				// Only native error 25920 is wrapped in an ApplicationException that keeps the
				// original as its inner exception; every other SqlCeException is rethrown as the
				// same object.
				int code = e.NativeError;
				
				// duplicate key in object
				if ( code == 25920 )
					exception = new ApplicationException( "Object duplicate key", e );
				
				throw exception;
			}
		}
		
		#region GroupInformation
		
		public sealed class GroupInformation
		{
			private int id;
			private string name;
			
			public GroupInformation( int id, string name )
			{
				Id = id;
				Name = name;
			}
			
			/// <summary>
			/// An Id of -1 marks a group that has not been given a stored id.
			/// </summary>
			public GroupInformation( string name )
				: this( -1, name )
			{
				
			}
			
			public int Id
			{
				get { return id; }
				set { id = value; }
			}
			
			public string Name
			{
				get { return name; }
				set { name = value; }
			}
		}
		
		#endregion GroupInformation
		
		#region ItemInformation
		
		public sealed class ItemInformation
		{
			private byte[] source;
			private BitmapSource thumbnail;
			private int id;
			private string name;
			private string description;
			
			public ItemInformation( int id, string name, string description, object thumbnail )
			{
				Id = id;
				Name = name;
				Description = description;
				
				// The thumbnail may be null, JPEG bytes or a BitmapSource, and only the matching
				// field is set while the other is derived on first access; any other type throws
				// ArgumentException.
				if ( thumbnail == null )
				{
				}
				else if ( thumbnail is byte[] )
				{
					source = (byte[]) thumbnail;
				}
				else if ( thumbnail is BitmapSource )
				{
					this.thumbnail = (BitmapSource) thumbnail;
				}
				else
				{
					throw new ArgumentException();
				}
			}
			
			public ItemInformation( string name, string description, object thumbnail )
				: this( -1, name, description, thumbnail )
			{
				
			}
			
			public int Id
			{
				get { return id; }
				set { id = value; }
			}
			
			public string Name
			{
				get { return name; }
				set { name = value; }
			}
			
			public string Description
			{
				get { return description; }
				set { description = value; }
			}
			
			public byte[] ThumbnailSource
			{
				get
				{
					// The bitmap is encoded to JPEG once and cached; the result stays null when no
					// thumbnail was given.
					if ( source == null )
						source = GetBitmapSource( thumbnail );
					
					return source;
				}
			}
			
			public BitmapSource Thumbnail
			{
				get
				{
					if ( thumbnail == null )
					{
						if ( source != null )
							thumbnail = GetBitmapSource( (Binary) source );
					}
					
					return thumbnail;
				}
			}
			
			private static BitmapSource GetBitmapSource( Binary source )
			{
				if ( source == null )
					return null;
				
				using ( var stream = new MemoryStream( source.ToArray() ) )
				{
					// OnLoad reads all pixels before the stream is disposed, so the returned first
					// frame stays usable; bytes that are not JPEG make the decoder throw.
					var decoder = new JpegBitmapDecoder( stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad );
					return decoder.Frames[ 0 ];
				}
			}
			
			private static byte[] GetBitmapSource( BitmapSource source )
			{
				if ( source == null )
					return null;
				
				using ( var stream = new MemoryStream() )
				{
					var encoder = new JpegBitmapEncoder();
					// Any bitmap is stored as JPEG, whatever format it came from.
					encoder.Frames.Add( BitmapFrame.Create( source ) );
					encoder.Save( stream );
					return stream.ToArray();
				}
			}
		}
		
		#endregion ItemInformation
	}
}
