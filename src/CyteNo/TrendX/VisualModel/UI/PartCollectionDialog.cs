/*
 * Specializes the generic reference collection dialog for PartItem values, turning each part and
 * its element tree into an XML data file and back. The base dialog calls SaveData to write an item
 * and LoadData to read one. These go through the private Save and Load helpers, which drive a
 * PartSerializer with a DocumentStorer or a DocumentLoader. The other overrides cast the current
 * CollectionFile to PartCollectionFile and pass the group and item bookkeeping to it, so they
 * assume the current file is a part file.
 */
namespace CyteNo.TrendX.VisualModel.UI {
    using CyteNo.TrendX.VisualModel;
    using CyteNo.TrendX.VisualModel.CollectionFiles;
    using CyteNo.TrendX.VisualModel.Elements.Common;
    using CyteNo.TrendX.VisualModel.Elements.Materials;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
    
    
    public sealed class PartCollectionDialog : ReferenceCollectionDialog<PartItem> {
        
        /// <summary>
        /// Static so it can be called in the constructor initializers before the base constructor
        /// runs; each dialog gets its own new setting object.
        /// </summary>
        private static PartCollectionFileSetting CreateSetting() {
            return new PartCollectionFileSetting();
        }
        
        public PartCollectionDialog(Model model, PartCollectionItem[] items, bool getsMultiItems, Predicate<PartItem> filter = null) : 
                base(model, CreateSetting(), items, getsMultiItems, filter) {
        }
        
        /// <summary>
        /// Model stays null on this path, and LoadData hands that value to the UserElementBlock it
        /// creates.
        /// </summary>
        public PartCollectionDialog() : 
                base(CreateSetting()) {
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("PartCollectionDialog(Model,PartCollectionItem[],bool,Predicate<PartItem>)")]
        public PartCollectionDialog(CommandManager commandManager, PartCollectionItem[] items, bool getsMultiItems) : 
                this(commandManager.Model, items, getsMultiItems, null) {
        }
        
        /// <summary>
        /// Hides the base Items with a typed view. The Cast is lazy and throws InvalidCastException
        /// during enumeration if any item is not a PartCollectionItem.
        /// </summary>
        public IEnumerable<PartCollectionItem> Items {
            get {
                return base.Items.Cast<PartCollectionItem>();
            }
        }
        
        /// <summary>
        /// PartItem is set on the serializer before storer.Save runs, so the write sees both the
        /// part and the element root iterator.
        /// </summary>
        private void Save(PartItem partItem, ElementIterator elementRootIterator, string path) {
            PartSerializer serializer = new PartSerializer(elementRootIterator);
            DocumentStorer storer = new DocumentStorer(serializer);
            serializer.PartItem = partItem;
            // StreamWriter(path) creates the file or overwrites an existing one.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(path);
            System.Xml.XmlWriter xw = XmlWriter.Create(sw);
            try {
                xw.WriteStartDocument();
                storer.Save(xw);
                xw.WriteEndDocument();
            }
            finally {
                // The XmlWriter is closed first so its buffered output is flushed into the stream
                // before the file is closed. Both closes run even when storer.Save throws.
                xw.Close();
                sw.Close();
            }
        }
        
        /// <summary>
        /// The serializer is bound to elementRootBlock, which the caller creates and disposes if
        /// loading fails; the returned part is whatever the serializer holds after loading.
        /// </summary>
        private PartItem Load(string path, ElementBlock elementRootBlock, bool regulating) {
            PartSerializer serializer = new PartSerializer(elementRootBlock);
            DocumentLoader loader = new DocumentLoader(serializer);
            System.IO.StreamReader sr = new System.IO.StreamReader(path);
            System.Xml.XmlReader xr = XmlReader.Create(sr);
            try {
                // This single Read moves the reader onto the first node before the loader takes
                // over.
                xr.Read();
                loader.Load(xr);
            }
            finally {
                xr.Close();
                sr.Close();
            }
            // Regulate runs only when the caller asks for it, and only after the reader and file
            // are closed.
            if (regulating) {
                serializer.Regulate();
            }
            return serializer.PartItem;
        }
        
        protected override void SaveData(object item, string dataPath) {
            PartCollectionItem partCollectionItem = ((PartCollectionItem)(item));
            this.Save(partCollectionItem.PartItem, partCollectionItem.ElementIterator, dataPath);
        }
        
        /// <summary>
        /// Each loaded item gets its own UserElementBlock. On any failure the block is disposed and
        /// the exception is rethrown unchanged. On success the returned item owns the block and
        /// disposes it in its own Dispose.
        /// </summary>
        protected override object LoadData(CollectionFile.ItemInformation info, string dataPath, bool regulates) {
            PartItem partItem = null;
            UserElementBlock elementBlock = new UserElementBlock(this.Model, "PART_ELEMENT_BLOCK_VERSION");
            try {
                partItem = this.Load(dataPath, elementBlock, regulates);
            }
            catch {
                elementBlock.Dispose();
                throw;
            }
            // The name comes from the collection file's item information and overwrites any name
            // set while loading.
            partItem.Name = info.Name;
            return PartCollectionItem.CreateToGet(partItem, info.ThumbnailSource, elementBlock);
        }
        
        protected override int SetItemInformation(CollectionFile currentFile, CollectionFile.ItemInformation info) {
            PartCollectionFile partFile = ((PartCollectionFile)(currentFile));
            return partFile.SetItemInformation(info);
        }
        
        protected override void SetItemDetail(CollectionFile currentFile, int groupId, CollectionFile.ItemInformation info, string dataPath) {
            PartCollectionFile partFile = ((PartCollectionFile)(currentFile));
            partFile.SetItemDetail(groupId, info, dataPath);
        }
        
        /// <summary>
        /// Passes the item id and target data path to GetItemDetail on the part file.
        /// </summary>
        protected override void GetItemData(CollectionFile currentFile, int id, string dataPath) {
            PartCollectionFile partFile = ((PartCollectionFile)(currentFile));
            partFile.GetItemDetail(id, dataPath);
        }
    }
}
