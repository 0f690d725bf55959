/*
 * Wraps a SymbolItem for the symbol collection dialogs in one of two shapes. CreateToSet pairs a
 * symbol from a SymbolMap with its element root iterator, which SaveData later serializes.
 * CreateToGet pairs a symbol loaded from a file with its thumbnail and the element block holding
 * its elements. The constructor is private, so these factories and their obsolete aliases are the
 * only way to build one.
 */
namespace CyteNo.TrendX.VisualModel.UI {
    using CyteNo.TrendX.VisualModel;
    using CyteNo.TrendX.VisualModel.Elements.Common;
    using System;
    using System.ComponentModel;
    
    
    public sealed class SymbolCollectionItem : ReferenceCollectionItem<SymbolItem> {
        
        private SymbolCollectionItem(SymbolItem symbolItem, byte[] thumbnailSource, ElementBlock elementBlock, ElementIterator elementIterator) : 
                base(symbolItem, thumbnailSource, elementBlock, elementIterator) {
        }
        
        /// <summary>
        /// Returns null when the map yields null for key. Otherwise thumbnail and block stay null,
        /// so Dispose releases nothing.
        /// </summary>
        public static SymbolCollectionItem CreateToSet(SymbolMap symbolMap, uint key) {
            SymbolItem symbolItem = symbolMap[key];
            if ((symbolItem == null)) {
                return null;
            }
            ElementIterator elementIterator = symbolMap.GetElementsRoot(key);
            return new SymbolCollectionItem(symbolItem, null, null, elementIterator);
        }
        
        /// <summary>
        /// The item takes over elementBlock and disposes it in Dispose; no iterator is kept.
        /// </summary>
        public static SymbolCollectionItem CreateToGet(SymbolItem symbolItem, byte[] thumbnailSource, ElementBlock elementBlock) {
            return new SymbolCollectionItem(symbolItem, thumbnailSource, elementBlock, null);
        }
        
        [Obsolete("CreateToSet")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static SymbolCollectionItem CreateForSet(SymbolMap symbolMap, uint key) {
            return CreateToSet(symbolMap, key);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("CreateToGet")]
        public static SymbolCollectionItem CreateForGet(SymbolItem symbolItem, byte[] thumbnailSource, ElementBlock elementBlock) {
            return CreateToGet(symbolItem, thumbnailSource, elementBlock);
        }
        
        /// <summary>
        /// Always succeeds because the only constructor takes a SymbolItem.
        /// </summary>
        public SymbolItem SymbolItem {
            get {
                return ((SymbolItem)(this.ReferenceItem));
            }
        }
    }
}
