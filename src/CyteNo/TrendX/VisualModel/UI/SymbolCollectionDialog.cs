/*
 * Specializes the generic reference collection dialog for SymbolItem values, turning each symbol
 * and its element tree into an XML data file and back. SaveData and LoadData, called by the base
 * dialog, go through the private Save and Load helpers. These drive a SymbolSerializer with a
 * DocumentStorer or a DocumentLoader. The remaining overrides cast the current CollectionFile to
 * SymbolCollectionFile and pass the group and item bookkeeping to it, so they assume the base was
 * built with the symbol setting created here.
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
    
    
    public sealed class SymbolCollectionDialog : ReferenceCollectionDialog<SymbolItem> {
        
        /// <summary>
        /// Static so the constructor initializers can call it before the base constructor; each
        /// dialog gets a new setting.
        /// </summary>
        private static SymbolCollectionFileSetting CreateSetting() {
            return new SymbolCollectionFileSetting();
        }
        
        public SymbolCollectionDialog(Model model, SymbolCollectionItem[] items, bool getsMultiItems, Predicate<SymbolItem> filter = null) : 
                base(model, CreateSetting(), items, getsMultiItems, filter) {
        }
        
        /// <summary>
        /// Unlike the part dialog's obsolete overload, this one takes no flag and always allows
        /// multiple items.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("SymbolCollectionDialog(Model,SymbolCollectionItem[],bool,Predicate<SymbolItem>)")]
        public SymbolCollectionDialog(CommandManager commandManager, SymbolCollectionItem[] items) : 
                this(commandManager.Model, items, true, null) {
        }
        
        /// <summary>
        /// With no model, Model stays null, and LoadData passes that value to its UserElementBlock.
        /// </summary>
        public SymbolCollectionDialog() : 
                base(CreateSetting()) {
        }
        
        /// <summary>
        /// Lazy typed view; enumeration throws InvalidCastException at the first item that is not a
        /// SymbolCollectionItem.
        /// </summary>
        public IEnumerable<SymbolCollectionItem> Items {
            get {
                return base.Items.Cast<SymbolCollectionItem>();
            }
        }
        
        /// <summary>
        /// SymbolItem is set on the serializer before storer.Save, so the write sees both the
        /// symbol and the element root iterator.
        /// </summary>
        private void Save(SymbolItem symbolItem, ElementIterator elementRootIterator, string path) {
            SymbolSerializer serializer = new SymbolSerializer(elementRootIterator);
            DocumentStorer storer = new DocumentStorer(serializer);
            serializer.SymbolItem = symbolItem;
            // Overwrites any existing file at path.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(path);
            System.Xml.XmlWriter xw = XmlWriter.Create(sw);
            try {
                xw.WriteStartDocument();
                storer.Save(xw);
                xw.WriteEndDocument();
            }
            finally {
                // Closing the XmlWriter first flushes its buffer into the stream before the file
                // closes. Both closes run even if storer.Save throws.
                xw.Close();
                sw.Close();
            }
        }
        
        /// <summary>
        /// The caller owns elementRootBlock and disposes it if this throws; the result is the
        /// symbol the serializer holds after loading.
        /// </summary>
        private SymbolItem Load(string path, ElementBlock elementRootBlock, bool regulating) {
            SymbolSerializer serializer = new SymbolSerializer(elementRootBlock);
            DocumentLoader loader = new DocumentLoader(serializer);
            System.IO.StreamReader sr = new System.IO.StreamReader(path);
            System.Xml.XmlReader xr = XmlReader.Create(sr);
            try {
                // Moves the reader onto the first node before the loader reads the document.
                xr.Read();
                loader.Load(xr);
            }
            finally {
                xr.Close();
                sr.Close();
            }
            // Runs only on request, after the file is already closed.
            if (regulating) {
                serializer.Regulate();
            }
            return serializer.SymbolItem;
        }
        
        protected override void SaveData(object item, string dataPath) {
            SymbolCollectionItem symbolCollectionItem = ((SymbolCollectionItem)(item));
            this.Save(symbolCollectionItem.SymbolItem, symbolCollectionItem.ElementIterator, dataPath);
        }
        
        /// <summary>
        /// A new UserElementBlock is made per item. A failed load disposes it and rethrows the same
        /// exception. A successful load hands it to the returned item, which disposes it in its own
        /// Dispose.
        /// </summary>
        protected override object LoadData(CollectionFile.ItemInformation info, string dataPath, bool regulates) {
            SymbolItem symbolItem = null;
            UserElementBlock elementBlock = new UserElementBlock(this.Model, "SYMBOL_ELEMENT_BLOCK_VERSION");
            try {
                symbolItem = this.Load(dataPath, elementBlock, regulates);
            }
            catch {
                elementBlock.Dispose();
                throw;
            }
            // Overwrites any name set while loading with the name from the collection file's item
            // information.
            symbolItem.Name = info.Name;
            return SymbolCollectionItem.CreateToGet(symbolItem, info.ThumbnailSource, elementBlock);
        }
        
        /// <summary>
        /// Returns whatever int the symbol file gives back for this entry.
        /// </summary>
        protected override int SetItemInformation(CollectionFile currentFile, CollectionFile.ItemInformation info) {
            SymbolCollectionFile symbolFile = ((SymbolCollectionFile)(currentFile));
            return symbolFile.SetItemInformation(info);
        }
        
        protected override void SetItemDetail(CollectionFile currentFile, int groupId, CollectionFile.ItemInformation info, string dataPath) {
            SymbolCollectionFile symbolFile = ((SymbolCollectionFile)(currentFile));
            symbolFile.SetItemDetail(groupId, info, dataPath);
        }
        
        /// <summary>
        /// Passes the item id and data path to GetItemDetail on the symbol file.
        /// </summary>
        protected override void GetItemData(CollectionFile currentFile, int id, string dataPath) {
            SymbolCollectionFile symbolFile = ((SymbolCollectionFile)(currentFile));
            symbolFile.GetItemDetail(id, dataPath);
        }
    }
}
