/*
 * Binds the generic reference map dialog to the model's PartMap and supplies the three
 * part-specific factories the base calls. CreateCollectionItemToSet wraps one map entry,
 * CreateCollectionDialog opens a part collection dialog over such wrappers, and
 * CreatePropertyDialog opens the property editor for a single part. The base also receives a label
 * string, the model and the enablesResult flag.
 */
namespace CyteNo.TrendX.VisualModel.UI {
    using CyteNo.TrendX.Collections.Extended;
    using CyteNo.TrendX.VisualModel;
    using CyteNo.TrendX.VisualModel.CollectionFiles;
    using CyteNo.TrendX.VisualModel.Elements.Common;
    using CyteNo.TrendX.VisualModel.Media;
    using System;
    using System.ComponentModel;
    using System.Linq;
    
    
    public sealed partial class PartMapDialog : ReferenceMapDialog<PartItem> {
        
        public PartMapDialog(Model model, bool enablesResult) : 
                base("部品", model.PartMap, model, enablesResult) {
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("PartMapDialog(Model,bool)")]
        public PartMapDialog(CommandManager commandManager, bool enablesResult) : 
                this(commandManager.Model, enablesResult) {
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("SelectedKey")]
        public System.Nullable<uint> SelectedPartKey {
            get {
                return this.SelectedKey;
            }
            set {
                this.SelectedKey = value;
            }
        }
        
        /// <summary>
        /// The cast assumes Map is the PartMap passed to the base constructor. A key with no part
        /// gives null.
        /// </summary>
        internal override ReferenceCollectionItem<PartItem> CreateCollectionItemToSet(uint key) {
            PartMap partMap = ((PartMap)(this.Map));
            return PartCollectionItem.CreateToSet(partMap, key);
        }
        
        /// <summary>
        /// Cast throws during ToArray if any entry is not a PartCollectionItem. The dialog it opens
        /// always allows multiple items and has no filter.
        /// </summary>
        internal override ReferenceCollectionDialog<PartItem> CreateCollectionDialog(ReferenceCollectionItem<PartItem>[] items) {
            PartCollectionItem[] partCollectionItems = items.Cast<PartCollectionItem>().ToArray();
            return new PartCollectionDialog(this.Model, partCollectionItems, true);
        }
        
        internal override ReferencePropertyDialog CreatePropertyDialog(PartItem item) {
            return new PartPropertyDialog(item);
        }
    }
}
