/*
 * Wraps a PartItem for the part collection dialogs in one of two shapes. CreateToSet takes a part
 * from a PartMap together with its element root iterator, which SaveData then serializes.
 * CreateToGet wraps a part loaded from a file together with its thumbnail and the element block
 * that holds its elements. The private constructor means the factories, including the obsolete
 * aliases that forward to them, are the only way to build one.
 */
namespace CyteNo.TrendX.VisualModel.UI {
    using CyteNo.TrendX.VisualModel;
    using CyteNo.TrendX.VisualModel.Elements.Common;
    using System;
    using System.ComponentModel;
    
    
    public sealed class PartCollectionItem : ReferenceCollectionItem<PartItem> {
        
        private PartCollectionItem(PartItem partItem, byte[] thumbnailSource, ElementBlock elementBlock, ElementIterator elementIterator) : 
                base(partItem, thumbnailSource, elementBlock, elementIterator) {
        }
        
        /// <summary>
        /// Returns null when the map yields null for key, so callers must check. Thumbnail and
        /// element block stay null, so Dispose has nothing to release.
        /// </summary>
        public static PartCollectionItem CreateToSet(PartMap partMap, uint key) {
            PartItem partItem = partMap[key];
            if ((partItem == null)) {
                return null;
            }
            ElementIterator elementIterator = partMap.GetElementsRoot(key);
            return new PartCollectionItem(partItem, null, null, elementIterator);
        }
        
        /// <summary>
        /// The item takes over elementBlock and disposes it in Dispose; the iterator stays null.
        /// </summary>
        public static PartCollectionItem CreateToGet(PartItem partItem, byte[] thumbnailSource, ElementBlock elementBlock) {
            return new PartCollectionItem(partItem, thumbnailSource, elementBlock, null);
        }
        
        [Obsolete("CreateToSet")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PartCollectionItem CreateForSet(PartMap partMap, uint key) {
            return CreateToSet(partMap, key);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("CreateToGet")]
        public static PartCollectionItem CreateForGet(PartItem partItem, byte[] thumbnailSource, ElementBlock elementBlock) {
            return CreateToGet(partItem, thumbnailSource, elementBlock);
        }
        
        /// <summary>
        /// The cast always succeeds because the only constructor accepts a PartItem.
        /// </summary>
        public PartItem PartItem {
            get {
                return ((PartItem)(this.ReferenceItem));
            }
        }
    }
}
