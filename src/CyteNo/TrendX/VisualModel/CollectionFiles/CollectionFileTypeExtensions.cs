/*
 * Maps each CollectionFileType to the values that identify its LINQ to SQL context: the Schema
 * constant of its collection class, the full type name of that class, and a plain name string. The
 * three methods share the same four cases, Symbol, Material2D, Material3D and Part. Each returns
 * null for any other value, so callers must check for null before using the result. A new file
 * type needs a case in all three switches to be handled the same way everywhere.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
    /// <summary>
    /// <see cref="CollectionFileType"/>による各種フィールドの値を調整するための拡張メソッドを提供します。
    /// </summary>
    internal static class CollectionFileTypeExtensions
    {
        /// <summary>
        /// <see cref="CollectionFileType"/>の対象フィールドに該当するLinq2Sqlスキーマを返します。
        /// </summary>
        /// <param name="metadataType">メタデータファイルの種別</param>
        public static string GetGroupSchema(this CollectionFileType metadataType)
        {
            switch (metadataType)
            {
                case CollectionFileType.Symbol:
                    // Each case returns the Schema constant declared on the matching collection
                    // class; for Part this is the SQL that creates its Groups table.
                    return Database.Symbol.SymbolCollection01.Schema;

                case CollectionFileType.Material2D:
                    return Database.Material2D.Material2DCollection01.Schema;

                case CollectionFileType.Material3D:
                    return Database.Material3D.Material3DCollection01.Schema;

                case CollectionFileType.Part:
                    return Database.Part.PartCollection01.Schema;

                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// <see cref="CollectionFileType"/>の対象フィールドに該当するLinq2Sqlコンテキストクラスのフルネームを返します。
        /// </summary>
        /// <param name="metadataType">メタデータファイルの種別</param>
        public static string GetFullName(this CollectionFileType metadataType)
        {
            switch (metadataType)
            {
                case CollectionFileType.Symbol:
                    // FullName gives the namespace-qualified type name, for example
                    // CyteNo.TrendX.VisualModel.CollectionFiles.Database.Part.PartCollection01 for
                    // Part.
                    return typeof(Database.Symbol.SymbolCollection01).FullName;

                case CollectionFileType.Material2D:
                    return typeof(Database.Material2D.Material2DCollection01).FullName;

                case CollectionFileType.Material3D:
                    return typeof(Database.Material3D.Material3DCollection01).FullName;

                case CollectionFileType.Part:
                    return typeof(Database.Part.PartCollection01).FullName;

                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// <see cref="CollectionFileType"/>の対象フィールドに該当する名前を返します。
        /// </summary>
        /// <param name="metadataType">メタデータファイルの種別</param>
        public static string GetName(this CollectionFileType metadataType)
        {
            switch (metadataType)
            {
                case CollectionFileType.Symbol:
                    // The returned names are string literals that match the enum member names, so
                    // renaming a member does not change them.
                    return "Symbol";

                case CollectionFileType.Material2D:
                    return "Material2D";

                case CollectionFileType.Material3D:
                    return "Material3D";

                case CollectionFileType.Part:
                    return "Part";

                default:
                    break;
            }

            return null;
        }
    }
}
