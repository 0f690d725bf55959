/*
 * Base wrapper that pairs a reference item with an optional thumbnail, an optional element block
 * and an optional element iterator. It owns the element block: Dispose releases it once and clears
 * the field. Every other member is readonly and untouched by disposal.
 */
namespace CyteNo.TrendX.VisualModel.UI {
    using CyteNo.TrendX.Data.UndoManager;
    using CyteNo.TrendX.VisualModel.Elements.Common;
    using System;
    
    
    public abstract class ReferenceCollectionItem<T> : IDisposable where T : ReferenceItem<T>, ISimpleUndoItem {
        
        private readonly ReferenceItem<T> referenceItem;
        
        private readonly byte[] thumbnailSource;
        
        /// <summary>
        /// Not readonly because Dispose sets it to null after disposing it.
        /// </summary>
        private ElementBlock elementBlock;
        
        private readonly ElementIterator elementIterator;
        
        /// <summary>
        /// Makes repeated Dispose calls return at once.
        /// </summary>
        private bool disposed;
        
        internal ReferenceCollectionItem(ReferenceItem<T> referenceItem, byte[] thumbnailSource, ElementBlock elementBlock, ElementIterator elementIterator) {
            this.referenceItem = referenceItem;
            this.thumbnailSource = thumbnailSource;
            this.elementBlock = elementBlock;
            this.elementIterator = elementIterator;
        }
        
        internal ReferenceItem<T> ReferenceItem {
            get {
                return this.referenceItem;
            }
        }
        
        public byte[] ThumbnailSource {
            get {
                return this.thumbnailSource;
            }
        }
        
        public ElementBlock ElementBlock {
            get {
                return this.elementBlock;
            }
        }
        
        public ElementIterator ElementIterator {
            get {
                return this.elementIterator;
            }
        }
        
        /// <summary>
        /// disposing is always true here because only the public Dispose calls this. A null block,
        /// as in items built from a map, is skipped.
        /// </summary>
        private void Dispose(bool disposing) {
            if ((disposing && (this.elementBlock != null))) {
                this.elementBlock.Dispose();
                this.elementBlock = null;
            }
        }
        
        public void Dispose() {
            if (this.disposed) {
                return;
            }
            this.disposed = true;
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
