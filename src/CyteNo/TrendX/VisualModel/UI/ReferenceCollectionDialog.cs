/*
 * Generic layer between CollectionDialog and the part and symbol collection dialogs. It holds the
 * model and exposes the items typed as ReferenceCollectionItem<T>. It also supplies each item's
 * default label and thumbnail from its reference item.
 */
namespace CyteNo.TrendX.VisualModel.UI {
    using CyteNo.TrendX.Data.UndoManager;
    using CyteNo.TrendX.VisualModel.CollectionFiles;
    using CyteNo.TrendX.VisualModel.Elements.Common;
    using System.Collections.Generic;
    using System.Linq;
    
    
    public abstract partial class ReferenceCollectionDialog<T> : CollectionDialog where T : ReferenceItem<T>, ISimpleUndoItem {
        
        /// <summary>
        /// Null when the dialog is built through the setting-only constructor.
        /// </summary>
        private readonly Model model;
        
        /// <summary>
        /// Passes no items, false where the other constructor passes true, single-item mode and no
        /// filter; model is left null.
        /// </summary>
        internal ReferenceCollectionDialog(CollectionFileSetting setting) : 
                base(setting, null, false, false, null) {
        }
        
        /// <summary>
        /// Adapts the typed filter to the base's object predicate by casting each item to
        /// ReferenceCollectionItem&lt;T&gt; and its reference item to T. A null filter stays null
        /// instead of becoming an always-true predicate.
        /// </summary>
        internal ReferenceCollectionDialog(Model model, CollectionFileSetting setting, IEnumerable<ReferenceCollectionItem<T>> items, bool getsMultiItems, System.Predicate<T> filter) : 
                base(setting, items, true, getsMultiItems, filter == null ? null : new System.Predicate<object>(item => filter((T)((ReferenceCollectionItem<T>)item).ReferenceItem))) {
            this.model = model;
        }
        
        internal Model Model {
            get {
                return this.model;
            }
        }
        
        public IEnumerable<ReferenceCollectionItem<T>> Items {
            get {
                return base.Items.Cast<ReferenceCollectionItem<T>>();
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException for any item that is not a
        /// ReferenceCollectionItem&lt;T&gt;.
        /// </summary>
        protected override string GetDefaultItemLabel(object item) {
            ReferenceCollectionItem<T> ReferenceCollectionItem = ((ReferenceCollectionItem<T>)(item));
            return ReferenceCollectionItem.ReferenceItem.Name;
        }
        
        /// <summary>
        /// Reads the thumbnail from the reference item, not from the wrapper's own ThumbnailSource
        /// field. An item built by CreateToSet, whose field is null, therefore still gets the
        /// reference item's thumbnail.
        /// </summary>
        protected override object GetThumbnail(object item) {
            ReferenceCollectionItem<T> ReferenceCollectionItem = ((ReferenceCollectionItem<T>)(item));
            return ReferenceCollectionItem.ReferenceItem.ThumbnailSource;
        }
    }
}
