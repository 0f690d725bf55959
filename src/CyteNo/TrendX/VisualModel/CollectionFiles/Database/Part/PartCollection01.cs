/*
 * Opens a LINQ to SQL DataContext on a connection supplied by the caller and exposes the Groups
 * and Parts tables for queries; Schema holds SQL that creates only the Groups table.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Part
{
    #region コード自動生成

    /// <remarks/>
    public class PartCollection01 : global::System.Data.Linq.DataContext
    {
        /// <summary>この形のグループの表を作る SQL 文です。</summary>
        public const string Schema = @"CREATE TABLE [Groups] ([GroupId] [int] IDENTITY,[Name] [nvarchar](100) NOT NULL)";

        /// <summary>
        /// One static AttributeMappingSource is shared by all instances, so every context reuses
        /// the same source and the model it builds from the mapping attributes.
        /// </summary>
        private static global::System.Data.Linq.Mapping.MappingSource mappingSource = new global::System.Data.Linq.Mapping.AttributeMappingSource();

        /// <remarks/>
        public PartCollection01(global::System.Data.IDbConnection connection) : 
                base(connection, mappingSource)
        {
        }

        /// <remarks/>
        public global::System.Data.Linq.Table<Groups> Groups
        {
            get
            {
                return this.GetTable<Groups>();
            }
        }

        /// <remarks/>
        public global::System.Data.Linq.Table<Parts> Parts
        {
            get
            {
                return this.GetTable<Parts>();
            }
        }
    }
    #endregion
}
