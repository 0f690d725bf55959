/*
 * Maps a row of the Group table for LINQ to SQL and keeps its one-to-many link to Material in step
 * from both sides. Each setter raises PropertyChanging before a real change and PropertyChanged
 * after it, so the DataContext and any bindings can track edits. Adding a material to the Material
 * set or removing one from it repoints that material's Group property through the attach and
 * detach callbacks.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Material
{
    using System;
    using System.ComponentModel;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [Table]
    public class Group : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private int _GroupId;
        private string _Name;
        /// <summary>
        /// Child rows of this group. The constructor wires this set to callbacks, so Add and Remove
        /// also update each material's back reference.
        /// </summary>
        private EntitySet<Material> _Material;
        /// <summary>
        /// One shared argument object with an empty property name. Every PropertyChanging event
        /// uses it, so no new one is allocated per change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs;

        public Group() => 
            this._Material = new EntitySet<Material>(new Action<Material>(this.attach_Material), new Action<Material>(this.detach_Material));

        /// <summary>
        /// The EntitySet calls this when a material is added. Setting entity.Group runs Material's
        /// setter, which copies this group's GroupId into the material.
        /// </summary>
        private void attach_Material(Material entity)
        {
            this.SendPropertyChanging();
            entity.Group = this;
        }

        /// <summary>
        /// The EntitySet calls this on removal. Clearing entity.Group sets the material's GroupId
        /// to 0, and because the association has DeleteOnNull, the material is marked for deletion
        /// on the next submit.
        /// </summary>
        private void detach_Material(Material entity)
        {
            this.SendPropertyChanging();
            entity.Group = null;
        }

        /// <summary>
        /// The database assigns this identity key, and AutoSync.OnInsert reads it back after the
        /// row is inserted. On a new group it is 0 until then, unless it is set.
        /// </summary>
        [Column(Storage="_GroupId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public int GroupId
        {
            get => 
                this._GroupId;
            set
            {
                // Events fire only when the value really changes, so assigning the same value is
                // not recorded as an edit.
                if (this._GroupId != value)
                {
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

        [Association(Name="Group_Material", Storage="_Material", ThisKey="GroupId", OtherKey="GroupId")]
        public EntitySet<Material> Material
        {
            get => 
                this._Material;
            // Assign replaces the set's contents rather than the set instance, so the callbacks
            // given in the constructor stay in place.
            set => 
                this._Material.Assign(value);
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

        static Group()
        {
            emptyChangingEventArgs = new PropertyChangingEventArgs(string.Empty);
        }
    }
}
