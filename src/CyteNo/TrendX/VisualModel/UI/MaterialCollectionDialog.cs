/*
 * Dialog for browsing, saving and loading materials in a collection file, specialising the generic
 * CollectionDialog for the Material type. The constructor picks a 2D or 3D file setting from the
 * UI type and builds an item filter. The base class then calls the overrides to label, thumbnail,
 * serialise and deserialise items, and each material operation receives the stored model. Saving
 * and loading go through a MaterialSerializer wrapped by DocumentStorer or DocumentLoader over an
 * XML stream. The item-information overrides forward to the current MaterialCollectionFile.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Xml;

using CyteNo.TrendX.VisualModel.CollectionFiles;

namespace CyteNo.TrendX.VisualModel.UI
{
    public sealed partial class MaterialCollectionDialog : CollectionDialog
    {
        /// <summary>
        /// Elevation maps to the 2D setting and ThreeDimension to the 3D one; any other value falls
        /// back to 2D.
        /// </summary>
        private static CollectionFileSetting GetSetting( MaterialUIType type )
        {
            switch( type )
            {
            case MaterialUIType.Elevation:
                return new Material2DCollectionFileSetting();
            case MaterialUIType.ThreeDimension:
                return new Material3DCollectionFileSetting();
            }
            return new Material2DCollectionFileSetting();
        }
        /// <summary>
        /// A caller's filter is adapted to the base class's object predicate by casting each item
        /// to Material. Without one, null items pass and application-specific materials are hidden.
        /// </summary>
        private static Predicate<object> AddFilter( Predicate<Material> filter )
        {
            if( filter != null )
                return item => filter( (Material)item );
            return item =>
                item != null ? !( (Material)item ).IsApplicationSpecific : true;
        }

        /// <summary>
        /// Set only by the four-argument constructor and the obsolete overloads chaining to it; the
        /// single-argument constructor leaves it null.
        /// </summary>
        private readonly Model model;

        public MaterialCollectionDialog( MaterialUIType uiType )
            : base( GetSetting( uiType ), null, false, false, AddFilter( null ) )
        {
        }
        /// <summary>
        /// A non-null item becomes a one-element initial selection; a null item passes no initial
        /// items.
        /// </summary>
        public MaterialCollectionDialog( MaterialUIType uiType, Model model, Material item, Predicate<Material> filter )
            : base( GetSetting( uiType ), item != null ? new object[] { item } : null, true, false, AddFilter( filter ) )
        {
            this.model = model;
        }
        /// <summary>
        /// Forwards the command manager's model with no custom filter, so application-specific
        /// materials are hidden.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Obsolete( "MaterialCollectionDialog(MaterialUIType,Model,Material,Predicate<Material>)" )]
        public MaterialCollectionDialog( MaterialUIType uiType, CommandManager commandManager, Material item ) :
            this( uiType, commandManager.Model, item, null )
        {
        }
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Obsolete( "MaterialCollectionDialog(MaterialUIType,Model,Material,Predicate<Material>)" )]
        public MaterialCollectionDialog( MaterialUIType uiType, Model model, Material item ) :
            this( uiType, model, item, null )
        {
        }

        /// <summary>
        /// First entry of Items, or null when the list is empty.
        /// </summary>
        public Material Item
        {
            get
            {
                if( Items.Count == 0 )
                    return null;
                return (Material)Items[0];
            }
        }
        protected override string GetDefaultItemLabel( object item )
        {
            Material material = (Material)item;
            return material == null ? "" : material.GetLabel( this.model );
        }

        protected override object GetThumbnail( object item )
        {
            Material material = (Material)item;
            return Material.CreateThumbnail( material, this.model );
        }

        protected override void SaveData( object item, string dataPath )
        {
            Material material = (Material)item;

            MaterialSerializer serializer = new MaterialSerializer( this.model );
            DocumentStorer storer = new DocumentStorer( serializer );

            // The serializer must hold the material before the storer saves, since the storer
            // writes through this serializer.
            serializer.Material = material;
            StreamWriter streamWriter = new StreamWriter( dataPath );
            XmlWriter xmlWriter = XmlWriter.Create( streamWriter );
            try
            {
                xmlWriter.WriteStartDocument();
                storer.Save( xmlWriter );
                xmlWriter.WriteEndDocument();
            }
            finally
            {
                // The XML writer is closed before its stream so that its buffered output is
                // flushed into the file first.
                xmlWriter.Close();
                streamWriter.Close();
            }
        }
        protected override object LoadData( CollectionFile.ItemInformation info, string dataPath, bool regulates )
        {
            MaterialSerializer serializer = new MaterialSerializer( this.model );
            DocumentLoader loader = new DocumentLoader( serializer );
            StreamReader streamReader = new StreamReader( dataPath );
            XmlReader xmlReader = XmlReader.Create( streamReader );
            try
            {
                // Advances the reader onto the first node before handing it to the loader.
                xmlReader.Read();
                loader.Load( xmlReader );
            }
            finally
            {
                xmlReader.Close();
                streamReader.Close();
            }
            // Regulation runs only when the caller asks for it, and only after the file has been
            // closed.
            if( regulates )
                serializer.Regulate();
            return serializer.Material;
        }
        /// <summary>
        /// Each of these three overrides requires the current file to be a MaterialCollectionFile;
        /// the cast throws for any other type.
        /// </summary>
        protected override int SetItemInformation( CollectionFile currentFile, CollectionFile.ItemInformation info )
        {
            MaterialCollectionFile file = (MaterialCollectionFile)currentFile;
            return file.SetItemInformation( info );
        }
        protected override void SetItemDetail(
            CollectionFile currentFile,
            int groupId, CollectionFile.ItemInformation info, string dataPath )
        {
            MaterialCollectionFile file = (MaterialCollectionFile)currentFile;
            file.SetItemDetail( groupId, info, dataPath );
        }
        protected override void GetItemData( CollectionFile currentFile, int id, string dataPath )
        {
            MaterialCollectionFile file = (MaterialCollectionFile)currentFile;
            file.GetItemDetail( id, dataPath );
        }
    }
}
