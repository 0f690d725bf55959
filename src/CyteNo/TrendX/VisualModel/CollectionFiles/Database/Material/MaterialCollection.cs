/*
 * Provides the LINQ to SQL DataContext over the Group and Material tables, exposing each as a
 * table whose rows this context tracks. Every constructor takes either a connection string or a
 * connection. Two of them use a shared attribute-based mapping built once in the static
 * constructor, and two accept a mapping from the caller.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles.Database.Material
{
    using System.CodeDom.Compiler;
    using System.Data;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    public class MaterialCollection : DataContext
    {
        /// <summary>
        /// Reads table and column mappings from the attributes on Group and Material. One instance
        /// is shared by every context made with the two-argument-free constructors.
        /// </summary>
        private static MappingSource mappingSource;

        static MaterialCollection()
        {
            mappingSource = new AttributeMappingSource();
        }

        public MaterialCollection(string connection) : base(connection, mappingSource)
        {
        }

        public MaterialCollection(IDbConnection connection) : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// The parameter hides the static field, so the caller's mapping is used instead of the
        /// attribute-based one.
        /// </summary>
        public MaterialCollection(string connection, MappingSource mappingSource) : base(connection, mappingSource)
        {
        }

        public MaterialCollection(IDbConnection connection, MappingSource mappingSource) : base(connection, mappingSource)
        {
        }

        /// <summary>
        /// GetTable returns this context's table for the entity type. Queries and inserts against
        /// Group rows go through this property, just as Material rows go through the one below.
        /// </summary>
        public Table<Group> Group =>
            base.GetTable<Group>();

        public Table<Material> Material =>
            base.GetTable<Material>();
    }
}
