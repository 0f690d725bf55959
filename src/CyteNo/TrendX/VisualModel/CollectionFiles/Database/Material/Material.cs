/*
 * Maps a row of the Material table for LINQ to SQL. A row holds a name, an optional description,
 * optional thumbnail and data blobs, and the owning group's key. The Group property and the
 * GroupId column describe the same link. Setting Group keeps the old and new groups' Material sets
 * and GroupId consistent, while GroupId can be set directly only before any group has been loaded
 * or assigned. Each setter raises PropertyChanging before a real change and PropertyChanged after
 * it.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Material
{
    using System.ComponentModel;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [Table]
    public class Material : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private int _MaterialId;
        private int _GroupId;
        private string _Name;
        private string _Description;
        private Binary _Thumbnail;
        private Binary _Data;
        /// <summary>
        /// Holds the owning group, which is loaded on demand. HasLoadedOrAssignedValue tells
        /// whether the group has been loaded or set, and both the GroupId and Group setters check
        /// it.
        /// </summary>
        private EntityRef<Group> _Group;
        private static PropertyChangingEventArgs emptyChangingEventArgs;

        public Material() => 
            this._Group = default(EntityRef<Group>);

        [Column(Storage="_MaterialId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public int MaterialId
        {
            get => 
                this._MaterialId;
            set
            {
                if (this._MaterialId != value)
                {
                    this.SendPropertyChanging();
                    this._MaterialId = value;
                    this.SendPropertyChanged("MaterialId");
                }
            }
        }

        [Column(Storage="_GroupId", DbType="Int NOT NULL")]
        public int GroupId
        {
            get => 
                this._GroupId;
            set
            {
                if (this._GroupId != value)
                {
                    // Once a Group object is attached, the key must change through Group. Changing
                    // GroupId alone would leave the key and the referenced group out of step, so
                    // the setter throws instead.
                    if (this._Group.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._GroupId = value;
                    this.SendPropertyChanged("GroupId");
                }
            }
        }

        [Column(Storage="_Name", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
        public string Name
        {
            get => 
                this._Name;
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

        [Column(Storage="_Description", DbType="NVarChar(100)")]
        public string Description
        {
            get => 
                this._Description;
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

        /// <summary>
        /// UpdateCheck.Never leaves this blob out of the optimistic concurrency check when updates
        /// are submitted. Data below is treated the same way.
        /// </summary>
        [Column(Storage="_Thumbnail", DbType="Image", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public Binary Thumbnail
        {
            get => 
                this._Thumbnail;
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

        [Column(Storage="_Data", DbType="Image", CanBeNull=true, UpdateCheck=UpdateCheck.Never)]
        public Binary Data
        {
            get => 
                this._Data;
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

        /// <summary>
        /// With DeleteOnNull, setting Group to null marks this material for deletion on submit
        /// instead of leaving a row without a group.
        /// </summary>
        [Association(Name="Group_Material", Storage="_Group", ThisKey="GroupId", OtherKey="GroupId", IsForeignKey=true, DeleteOnNull=true)]
        public Group Group
        {
            get => 
                this._Group.Entity;
            set
            {
                Group entity = this._Group.Entity;
                // The body also runs when the new value equals the current one but nothing has
                // been loaded or assigned yet. For example, assigning null to a new material still
                // records the reference as assigned.
                if ((entity != value) || !this._Group.HasLoadedOrAssignedValue)
                {
                    this.SendPropertyChanging();
                    if (entity != null)
                    {
                        // The reference is cleared before the material is removed from the old
                        // group's set. When detach_Material then sets Group to null again, the
                        // setter sees no change and does not recurse.
                        this._Group.Entity = null;
                        entity.Material.Remove(this);
                    }
                    // The reference is set before Add for the same reason: attach_Material assigns
                    // Group = value, which now matches, so the setter returns at once.
                    this._Group.Entity = value;
                    if (value != null)
                    {
                        value.Material.Add(this);
                        // The key is written to the field directly, bypassing the GroupId setter,
                        // which would throw now that a group is assigned. For a group that has not
                        // been inserted yet, this copies 0.
                        this._GroupId = value.GroupId;
                    }
                    else
                    {
                        // With no group, the key falls back to 0.
                        this._GroupId = 0;
                    }
                    this.SendPropertyChanged("Group");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void SendPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected virtual void SendPropertyChanging()
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        static Material()
        {
            emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);
        }
    }
}
