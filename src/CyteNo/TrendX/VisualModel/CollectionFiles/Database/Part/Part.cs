/*
 * Maps a row of the Part table to a LINQ to SQL entity with change notification and a many-to-one
 * link to Group. Every setter compares the new value with the field, then raises PropertyChanging
 * before writing and PropertyChanged after. This order lets the DataContext's change tracker copy
 * the original values before the first edit. GroupId and Group are two views of the same foreign
 * key. The Group setter keeps _GroupId and both groups' Part collections in step, while the
 * GroupId setter refuses changes once a Group has been loaded or assigned.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Threading;

namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Part
{
	[global::System.Data.Linq.Mapping.Table]
	public class Part : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared args instance is passed with every PropertyChanging, so raising the event
		/// allocates nothing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

		private int _PartId;

		private int _GroupId;

		private string _Name;

		private string _Description;

		private Binary _Thumbnail;

		private Binary _Data;

		/// <summary>
		/// Holds the deferred reference to the owning Group. Both Group and GroupId check or update
		/// it.
		/// </summary>
		private EntityRef<Group> _Group;

		private PropertyChangingEventHandler propertyChanging;

		private PropertyChangedEventHandler propertyChanged;

		public Part()
		{
			// A default EntityRef has no entity and no assigned value, so HasLoadedOrAssignedValue
			// stays false until Group is set or loaded.
			this._Group = default(EntityRef<Group>);
		}

		[global::System.Data.Linq.Mapping.Column(Storage = "_PartId", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int PartId
		{
			get
			{
				return this._PartId;
			}
			set
			{
				// An equal value returns early, so no events fire and the tracker sees no change.
				if (this._PartId == value)
				{
					return;
				}
				this.SendPropertyChanging();
				this._PartId = value;
				this.SendPropertyChanged("");
			}
		}

		[global::System.Data.Linq.Mapping.Column(Storage = "_GroupId", DbType = "Int NOT NULL")]
		public int GroupId
		{
			get
			{
				return this._GroupId;
			}
			set
			{
				if (this._GroupId == value)
				{
					return;
				}
				// Once the Group reference holds a value, the key must change through Group.
				// Changing only the number would leave it out of step with the referenced entity,
				// so LINQ to SQL's exception is thrown instead.
				if (this._Group.HasLoadedOrAssignedValue)
				{
					throw new ForeignKeyReferenceAlreadyHasValueException();
				}
				this.SendPropertyChanging();
				this._GroupId = value;
				this.SendPropertyChanged("");
			}
		}

		[global::System.Data.Linq.Mapping.Column(Storage = "_Name", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				// String != compares text, so assigning an equal string held in another instance
				// raises no events.
				if (this._Name != value)
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("");
				}
			}
		}

		[global::System.Data.Linq.Mapping.Column(Storage = "_Description", DbType = "NVarChar(100)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if (this._Description != value)
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("");
				}
			}
		}

		/// <summary>
		/// Image columns are left out of the concurrency check on update, as they cannot be
		/// compared in SQL.
		/// </summary>
		[global::System.Data.Linq.Mapping.Column(Storage = "_Thumbnail", DbType = "Image", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
		public Binary Thumbnail
		{
			get
			{
				return this._Thumbnail;
			}
			set
			{
				if (this._Thumbnail != value)
				{
					this.SendPropertyChanging();
					this._Thumbnail = value;
					this.SendPropertyChanged("");
				}
			}
		}

		[global::System.Data.Linq.Mapping.Column(Storage = "_Data", DbType = "Image", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
		public Binary Data
		{
			get
			{
				return this._Data;
			}
			set
			{
				if (this._Data != value)
				{
					this.SendPropertyChanging();
					this._Data = value;
					this.SendPropertyChanged("");
				}
			}
		}

		/// <summary>
		/// DeleteOnNull means that setting Group to null marks this part for deletion on
		/// SubmitChanges, not just unlinks it. ThisKey and OtherKey join this GroupId to the
		/// group's GroupId.
		/// </summary>
		[global::System.Data.Linq.Mapping.Association(Name = "Group_Part", Storage = "_Group", ThisKey = "GroupId", OtherKey = "GroupId", IsForeignKey = true, DeleteOnNull = true)]
		public Group Group
		{
			get
			{
				return this._Group.Entity;
			}
			set
			{
				Group entity = this._Group.Entity;
				// The setter returns early only when the same entity is set again and the
				// reference already holds a value. On a new part, assigning null still runs, so
				// the reference counts as assigned and GroupId becomes 0.
				if (entity == value && this._Group.HasLoadedOrAssignedValue)
				{
					return;
				}
				this.SendPropertyChanging();
				if (entity != null)
				{
					// The link is cleared before this part is removed from the old group's Part
					// collection. Any call back into this setter during Remove then finds entity
					// null with a value assigned, and stops at the first check.
					this._Group.Entity = null;
					entity.Part.Remove(this);
				}
				this._Group.Entity = value;
				if (value != null)
				{
					value.Part.Add(this);
					// Writes the field directly, because going through GroupId would now throw.
					// For example, moving to a group whose GroupId is 7 sets _GroupId to 7.
					this._GroupId = value.GroupId;
				}
				else
				{
					// Zero is the key left when the part has no group.
					this._GroupId = 0;
				}
				this.SendPropertyChanged("");
			}
		}

		public event PropertyChangingEventHandler PropertyChanging
		{
			// Lock-free accessors: take a snapshot, build the combined or reduced delegate, and
			// retry CompareExchange until no other thread changed the field between the read and
			// the swap.
			add
			{
				PropertyChangingEventHandler propertyChangingEventHandler = this.propertyChanging;
				while (true)
				{
					PropertyChangingEventHandler propertyChangingEventHandler2 = propertyChangingEventHandler;
					PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler2, value);
					propertyChangingEventHandler = Interlocked.CompareExchange(ref this.propertyChanging, value2, propertyChangingEventHandler2);
					if ((object)propertyChangingEventHandler == propertyChangingEventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				PropertyChangingEventHandler propertyChangingEventHandler = this.propertyChanging;
				while (true)
				{
					PropertyChangingEventHandler propertyChangingEventHandler2 = propertyChangingEventHandler;
					PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler2, value);
					propertyChangingEventHandler = Interlocked.CompareExchange(ref this.propertyChanging, value2, propertyChangingEventHandler2);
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
				PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
				while (true)
				{
					PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
					if ((object)propertyChangedEventHandler == propertyChangedEventHandler2)
					{
						break;
					}
				}
			}
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
				while (true)
				{
					PropertyChangedEventHandler propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
					if ((object)propertyChangedEventHandler == propertyChangedEventHandler2)
					{
						break;
					}
				}
			}
		}

		protected virtual void SendPropertyChanging()
		{
			// Copied to a local first, so a handler removed on another thread after the null check
			// cannot leave a null delegate to call.
			PropertyChangingEventHandler propertyChangingEventHandler = this.propertyChanging;
			if (propertyChangingEventHandler == null)
			{
				return;
			}
			propertyChangingEventHandler(this, Part.emptyChangingEventArgs);
		}

		protected virtual void SendPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
			if (propertyChangedEventHandler == null)
			{
				return;
			}
			// A new args object is made on each call, carrying the name the setter passed.
			propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
