namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Symbol
{
	using System.ComponentModel;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	/// <summary>
	/// 記号コレクション ファイルの記号（<see cref="SymbolCollection"/> の表）を表します。
	/// </summary>
	[Table]
	public class Symbol : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static readonly PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

		private int _SymbolId;

		private int _GroupId;

		private string _Name;

		private string _Description;

		private Binary _Thumbnail;

		private Binary _Data;

		private EntityRef<Group> _Group;

		public Symbol()
		{
			this._Group = default(EntityRef<Group>);
		}

		[Column(Storage = "_SymbolId", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int SymbolId
		{
			get { return this._SymbolId; }
			set
			{
				if (this._SymbolId != value)
				{
					this.SendPropertyChanging();
					this._SymbolId = value;
					this.SendPropertyChanged("SymbolId");
				}
			}
		}

		[Column(Storage = "_GroupId", DbType = "Int NOT NULL")]
		public int GroupId
		{
			get { return this._GroupId; }
			set
			{
				if (this._GroupId != value)
				{
					if (this._Group.HasLoadedOrAssignedValue)
						throw new ForeignKeyReferenceAlreadyHasValueException();
					this.SendPropertyChanging();
					this._GroupId = value;
					this.SendPropertyChanged("GroupId");
				}
			}
		}

		[Column(Storage = "_Name", DbType = "NVarChar(50) NOT NULL", CanBeNull = false)]
		public string Name
		{
			get { return this._Name; }
			set
			{
				if (this._Name != value)
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}

		[Column(Storage = "_Description", DbType = "NVarChar(100)")]
		public string Description
		{
			get { return this._Description; }
			set
			{
				if (this._Description != value)
				{
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
				}
			}
		}

		[Column(Storage = "_Thumbnail", DbType = "Image", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
		public Binary Thumbnail
		{
			get { return this._Thumbnail; }
			set
			{
				if (this._Thumbnail != value)
				{
					this.SendPropertyChanging();
					this._Thumbnail = value;
					this.SendPropertyChanged("Thumbnail");
				}
			}
		}

		[Column(Storage = "_Data", DbType = "Image", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
		public Binary Data
		{
			get { return this._Data; }
			set
			{
				if (this._Data != value)
				{
					this.SendPropertyChanging();
					this._Data = value;
					this.SendPropertyChanged("Data");
				}
			}
		}

		[Association(Name = "Group_Symbol", Storage = "_Group", ThisKey = "GroupId", OtherKey = "GroupId", IsForeignKey = true, DeleteOnNull = true)]
		public Group Group
		{
			get { return this._Group.Entity; }
			set
			{
				Group entity = this._Group.Entity;
				if (entity != value || !this._Group.HasLoadedOrAssignedValue)
				{
					this.SendPropertyChanging();
					if (entity != null)
					{
						this._Group.Entity = null;
						entity.Symbol.Remove(this);
					}
					this._Group.Entity = value;
					if (value != null)
					{
						value.Symbol.Add(this);
						this._GroupId = value.GroupId;
					}
					else
					{
						this._GroupId = 0;
					}
					this.SendPropertyChanged("Group");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			if (this.PropertyChanging != null)
				this.PropertyChanging(this, emptyChangingEventArgs);
		}

		protected virtual void SendPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
