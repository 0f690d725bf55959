/*
 * Keeps a keyed collection of plan items tied to the undo engine of the given 3D model extension,
 * and writes it to or reads it from XML. Save writes one wrapper element holding a child per
 * entry, and each item saves itself along with its key. Load empties the collection and rebuilds
 * it from matching child elements.
 */
namespace CyteNo.TrendX.VisualModel.Base3D
{
    using System.Xml;

    using CyteNo.TrendX.Data.UndoManager;
    using CyteNo.TrendX.Framework.Service;

    public sealed class PlanMap :
        MapBase<PlanItem>

    {

        #region Construction/Destruction

        internal PlanMap(ModelExtension3D modelExtension3D)
            : base(modelExtension3D.UndoEngine)
        {
        }

        #endregion

        #region Private Methods

        #region SaveLoad

        internal void Save
        (
            DocumentStorer documentStorer,
            XmlElement parent,
            string tag
        )
        {
            var _document = documentStorer.Document;

            //<Tag>
            if (0 < base.Count)
            {
                // The wrapper element is written only when entries exist, so an empty map adds
                // nothing to the parent.
                var _tag = _document.CreateElement(tag);
                parent.AppendChild(_tag);
                foreach (var _keyValuePair in this)
                {
                    _keyValuePair.Value.Save(documentStorer, _tag, TrendX.PlanItem, _keyValuePair.Key);
                }
            }
            //</Tag>
        }

        internal void Load
        (
            DocumentLoader documentLoader,
            XmlElement keepXmlElement
        )
        {
            // Clearing first makes loading replace the current contents instead of merging into
            // them.
            base.Clear();
            var _tagName = documentLoader.GetAtomizedName(TrendX.PlanItem);

            //PlanItem
            foreach (var _xmlNode in keepXmlElement.ChildNodes)
            {
                // Whitespace, comment and other non-element child nodes are skipped.
                if (
                    XmlNodeType.Element != ((XmlNode)_xmlNode).NodeType
                )
                {
                    continue;
                }
                var _xmlElement = ((XmlElement)_xmlNode);
                var _object = _xmlElement.Name;
                // This compares references, not text, so it depends on the loader returning the
                // same atomized string instance the document uses for element names.
                if (
                    (object)_tagName == (object)_object
                )
                {
                    var _planItem = new PlanItem();
                    // The item reads its own content and returns the key it is stored under.
                    var _key = _planItem.Load(documentLoader, _xmlElement);
                    base.Add(_key, _planItem);
                }
            }
        }

        #endregion SaveLoad

        #endregion Private Methods

    }
}
