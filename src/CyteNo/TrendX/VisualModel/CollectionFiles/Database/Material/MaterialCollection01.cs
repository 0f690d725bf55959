/*
 * Maps two database tables to LINQ to SQL entity classes and exposes them through a DataContext
 * over a connection the caller supplies. MaterialCollection01 builds one AttributeMappingSource in
 * its static constructor, and every instance hands it to the base DataContext. The DataContext
 * reads the Table and Column attributes on Groups and Materials to turn rows into objects. Both
 * entities expose only getters, so LINQ to SQL fills the private fields named by each Column's
 * Storage when it reads rows. Both entities also implement the change notification interfaces with
 * lock-free event accessors.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Threading;

namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Material
{
	/// <summary>
	/// Queries start from the Groups and Materials properties. The context tracks the entities it
	/// loads, so objects from one instance belong to that context and its connection.
	/// </summary>
	public class MaterialCollection01 : DataContext
	{
		/// <summary>この形のグループの表を作る SQL 文です。</summary>
		public const string Schema = @"CREATE TABLE [Groups] ([GroupId] [int] IDENTITY,[Name] [nvarchar](20) NOT NULL)";

		/// <summary>
		/// Shared by every MaterialCollection01, so all instances use one mapping model read from
		/// the entity attributes.
		/// </summary>
		private static MappingSource mappingSource;

		/// <summary>
		/// GetTable returns this context's table for the entity type. The Table attribute on Groups
		/// gives no Name, so the class name is used as the table name.
		/// </summary>
		public Table<Groups> Groups
		{
			get
			{
				return this.GetTable<Groups>();
			}
		}

		/// <summary>
		/// Rows of the table named after the Materials class. Its GroupId is a plain column with no
		/// Association, so any link to Groups has to be made in queries.
		/// </summary>
		public Table<Materials> Materials
		{
			get
			{
				return this.GetTable<Materials>();
			}
		}

		/// <summary>
		/// mappingSource is already set here, because the static constructor runs before the first
		/// instance is created.
		/// </summary>
		public MaterialCollection01(IDbConnection connection) : base(connection, mappingSource)
		{
		}

		static MaterialCollection01()
		{
			MaterialCollection01.mappingSource = new AttributeMappingSource();
		}
	}
	/// <summary>
	/// Without a Name, this maps to a table called Groups, the same table and column types that
	/// Schema creates.
	/// </summary>
	[global::System.Data.Linq.Mapping.Table]
	public class Groups : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private PropertyChangingEventHandler propertyChanging;

		private PropertyChangedEventHandler propertyChanged;

		/// <summary>
		/// Has no setter, so it is written only by LINQ to SQL through the Storage name on the
		/// GroupId column.
		/// </summary>
		private int _GroupId;

		private string _Name;

		public Groups()
		{
		}
		/// <summary>
		/// Lock-free subscription: each accessor reads the current delegate, builds the combined or
		/// reduced one and swaps it in with CompareExchange, so concurrent add and remove calls do
		/// not lose a handler.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging
		{
			add
			{
				PropertyChangingEventHandler propertyChangingEventHandler = propertyChanging;
				while (true)
				{
					PropertyChangingEventHandler propertyChangingEventHandler2 = propertyChangingEventHandler;
					PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler2, value);
					propertyChangingEventHandler = Interlocked.CompareExchange(ref propertyChanging, value2, propertyChangingEventHandler2);
					// CompareExchange returns the value it found. If that equals the snapshot, the
					// swap took place; otherwise another thread changed the field and the loop
					// retries with the newer delegate.
					if ((object)propertyChangingEventHandler == propertyChangingEventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				PropertyChangingEventHandler propertyChangingEventHandler = propertyChanging;
				while (true)
				{
					PropertyChangingEventHandler propertyChangingEventHandler2 = propertyChangingEventHandler;
					PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler2, value);
					propertyChangingEventHandler = Interlocked.CompareExchange(ref propertyChanging, value2, propertyChangingEventHandler2);
					if ((object)propertyChangingEventHandler == propertyChangingEventHandler2)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same compare-and-swap loop as PropertyChanging, over the propertyChanged field.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
				while (true)
				{
					PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
					if ((object)propertyChangedEventHandler == propertyChangedEventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
				while (true)
				{
					PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
					if ((object)propertyChangedEventHandler == propertyChangedEventHandler2)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// IsDbGenerated with AutoSync.OnInsert leaves this column out of INSERT and reads the new
		/// identity back into _GroupId afterwards. As the primary key, it also identifies the row
		/// in the context's identity cache.
		/// </summary>
		[global::System.Data.Linq.Mapping.Column(Storage = "_GroupId", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int GroupId
		{
			get
			{
				return this._GroupId;
			}
		}

		/// <summary>
		/// CanBeNull = false matches the NOT NULL column. The 20-character limit is enforced only
		/// by the database, not by this class.
		/// </summary>
		[global::System.Data.Linq.Mapping.Column(Storage = "_Name", DbType = "NVarChar(20) NOT NULL", CanBeNull = false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
		}
	}
	/// <summary>
	/// Maps the Materials table. Its identity and name columns follow the same pattern as Groups,
	/// and Name is also limited to 20 characters.
	/// </summary>
	[global::System.Data.Linq.Mapping.Table]
	public class Materials : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private PropertyChangingEventHandler propertyChanging;

		private PropertyChangedEventHandler propertyChanged;

		private int _MaterialId;

		private int _GroupId;

		private string _Name;

		private string _Description;

		private Binary _Thumbnail;

		private string _Data;

		public Materials()
		{
		}
		/// <summary>
		/// Same lock-free accessors as on Groups.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging
		{
			add
			{
				PropertyChangingEventHandler propertyChangingEventHandler = propertyChanging;
				while (true)
				{
					PropertyChangingEventHandler propertyChangingEventHandler2 = propertyChangingEventHandler;
					PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler2, value);
					propertyChangingEventHandler = Interlocked.CompareExchange(ref propertyChanging, value2, propertyChangingEventHandler2);
					if ((object)propertyChangingEventHandler == propertyChangingEventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				PropertyChangingEventHandler propertyChangingEventHandler = propertyChanging;
				while (true)
				{
					PropertyChangingEventHandler propertyChangingEventHandler2 = propertyChangingEventHandler;
					PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler2, value);
					propertyChangingEventHandler = Interlocked.CompareExchange(ref propertyChanging, value2, propertyChangingEventHandler2);
					if ((object)propertyChangingEventHandler == propertyChangingEventHandler2)
					{
						break;
					}
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
				while (true)
				{
					PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
					if ((object)propertyChangedEventHandler == propertyChangedEventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
				while (true)
				{
					PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
					if ((object)propertyChangedEventHandler == propertyChangedEventHandler2)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Generated by the database on insert and synced back into _MaterialId, like
		/// Groups.GroupId.
		/// </summary>
		[global::System.Data.Linq.Mapping.Column(Storage = "_MaterialId", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int MaterialId
		{
			get
			{
				return this._MaterialId;
			}
		}

		/// <summary>
		/// Holds the owning group's key only as a number. With no Association, nothing on the
		/// client keeps it matched to an existing Groups row.
		/// </summary>
		[global::System.Data.Linq.Mapping.Column(Storage = "_GroupId", DbType = "Int NOT NULL")]
		public int GroupId
		{
			get
			{
				return this._GroupId;
			}
		}

		[global::System.Data.Linq.Mapping.Column(Storage = "_Name", DbType = "NVarChar(20) NOT NULL", CanBeNull = false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
		}

		[global::System.Data.Linq.Mapping.Column(Storage = "_Description", DbType = "NVarChar(50)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
		}

		/// <summary>
		/// UpdateCheck.Never keeps this column and Data out of the optimistic-concurrency WHERE
		/// clause, because SQL Server cannot compare Image or NText values there.
		/// </summary>
		[global::System.Data.Linq.Mapping.Column(Storage = "_Thumbnail", DbType = "Image", UpdateCheck = UpdateCheck.Never)]
		public Binary Thumbnail
		{
			get
			{
				return this._Thumbnail;
			}
		}

		[global::System.Data.Linq.Mapping.Column(Storage = "_Data", DbType = "NText", UpdateCheck = UpdateCheck.Never)]
		public string Data
		{
			get
			{
				return this._Data;
			}
		}
	}
}
