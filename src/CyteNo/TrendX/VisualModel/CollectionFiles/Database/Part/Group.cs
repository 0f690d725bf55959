namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Part
{
	using System;
	using System.ComponentModel;
	using System.Data.Linq;
	using System.Data.Linq.Mapping;

	/// <summary>
	/// 部品コレクション ファイルのグループ（<see cref="PartCollection"/> の表）を表します。
	/// </summary>
	[Table]
	public class Group : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static readonly PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);

		private int _GroupId;

		private string _Name;

		private EntitySet<Part> _Part;

		public Group()
		{
			this._Part = new EntitySet<Part>(new Action<Part>(this.attach_Part), new Action<Part>(this.detach_Part));
		}

		[Column(Storage = "_GroupId", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
		public int GroupId
		{
			get { return this._GroupId; }
			set
			{
				if (this._GroupId != value)
				{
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

		[Association(Name = "Group_Part", Storage = "_Part", ThisKey = "GroupId", OtherKey = "GroupId")]
		public EntitySet<Part> Part
		{
			get { return this._Part; }
			set { this._Part.Assign(value); }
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

		private void attach_Part(Part entity)
		{
			this.SendPropertyChanging();
			entity.Group = this;
		}

		private void detach_Part(Part entity)
		{
			this.SendPropertyChanging();
			entity.Group = null;
		}
	}
}
