/*
 * Maps the Groups table for LINQ to SQL. TableAttribute gives no name, so the table name comes
 * from the class name. Each read-only property is tied to its backing field through its Storage
 * setting.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Part
{
    #region コード自動生成

    /// <remarks/>
    [global::System.Data.Linq.Mapping.TableAttribute()]
    public class Groups : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// LINQ to SQL fills this field directly. The database generates the identity, and
        /// AutoSync.OnInsert reads it back into this field after each insert.
        /// </summary>
        private int _GroupId;

        private string _Name;

        /// <remarks/>
        public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        /// <remarks/>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <remarks/>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_GroupId", AutoSync = global::System.Data.Linq.Mapping.AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int GroupId
        {
            get
            {
                return this._GroupId;
            }
        }

        /// <remarks/>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Name", DbType = "NVarChar(20) NOT NULL", CanBeNull = false)]
        public string Name
        {
            get
            {
                return this._Name;
            }
        }
    }
}
#endregion
