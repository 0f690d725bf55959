/*
 * Binds the generic reference map dialog to the model's SymbolMap and supplies the symbol-specific
 * factories the base calls: a wrapper for one map entry, a collection dialog over such wrappers,
 * and a property editor for one symbol.
 */
namespace CyteNo.TrendX.VisualModel.UI {
    using CyteNo.TrendX.VisualModel;
    using CyteNo.TrendX.VisualModel.CollectionFiles;
    using CyteNo.TrendX.VisualModel.Elements.Common;
    using CyteNo.TrendX.VisualModel.Elements.Materials;
    using System.Linq;
    
    
    public sealed partial class SymbolMapDialog : ReferenceMapDialog<SymbolItem> {
        
        public SymbolMapDialog(Model model, bool enablesResult) : 
                base("記号", model.SymbolMap, model, enablesResult) {
        }
        
        /// <summary>
        /// Assumes Map is the SymbolMap given to the base. A key with no symbol gives null.
        /// </summary>
        internal override ReferenceCollectionItem<SymbolItem> CreateCollectionItemToSet(uint key) {
            SymbolMap symbolMap = ((SymbolMap)(this.Map));
            return SymbolCollectionItem.CreateToSet(symbolMap, key);
        }
        
        /// <summary>
        /// Throws during ToArray if any entry is not a SymbolCollectionItem. The dialog always
        /// allows multiple items and has no filter.
        /// </summary>
        internal override ReferenceCollectionDialog<SymbolItem> CreateCollectionDialog(ReferenceCollectionItem<SymbolItem>[] items) {
            SymbolCollectionItem[] symbolCollectionItems = items.Cast<SymbolCollectionItem>().ToArray();
            return new SymbolCollectionDialog(this.Model, symbolCollectionItems, true);
        }
        
        internal override ReferencePropertyDialog CreatePropertyDialog(SymbolItem item) {
            return new SymbolPropertyDialog(item);
        }
    }
}
