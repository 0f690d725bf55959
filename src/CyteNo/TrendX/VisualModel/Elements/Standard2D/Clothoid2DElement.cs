/*
 * Holds a clothoid curve with a pen thickness, dash style and color as public fields, and
 * implements cloning, XML save and load, debug output and pen and information operations for it.
 * Saving and loading are paired: a pen attribute is written only when it is non-zero, and loading
 * first resets all three to zero, so an absent attribute reads back as zero. Operations arrive
 * through the general OperateCore, which picks a typed overload by runtime type and passes
 * anything else to the base element.
 */
using System;
using System.ComponentModel;
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using System.Xml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public partial class Clothoid2DElement
        : Element
    {
        public uint PenThickness;
        public uint PenDashStyle;
        public uint PenColor;
        public Clothoid2D Clothoid;

        #region Constructor
        protected Clothoid2DElement(ElementFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// CloneCore uses this to build a copy that carries the factory, states, header, pen values
        /// and curve of an existing element.
        /// </summary>
        protected Clothoid2DElement
            (
                ElementFactory factory, 
                ElementStates states, 
                ElementHeader header,
                uint penThickness,
                uint penDashStyle,
                uint penColor,
                Clothoid2D clothoid
            )
            : base(factory, states, header)
        {
            PenThickness = penThickness;
            PenDashStyle = penDashStyle;
            PenColor = penColor;
            Clothoid = clothoid;
        }

        /// <summary>
        /// Ties every element created this way to the shared Clothoid2DElementFactory instance.
        /// </summary>
        public Clothoid2DElement()
            : this(Clothoid2DElementFactory.Instance)
        {
        }
        #endregion

        /// <summary>
        /// Copies each field that the full constructor sets, so any new field must be added in both
        /// places to survive cloning.
        /// </summary>
        protected override Element CloneCore()
        {
            return new Clothoid2DElement(
                Factory, 
                States, 
                Header, 
                PenThickness,
                PenDashStyle,
                PenColor,
                Clothoid);
        }
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            base.SaveCore(storer, element);

            // Zero is the value LoadCore assumes for a missing attribute, so omitting it shortens
            // the XML without changing what is read back.
            if (PenThickness != 0)
                element.SetAttribute(PenThicknessAttributeName, PenThickness.ToString());
            if (PenDashStyle != 0)
                element.SetAttribute(PenDashStyleAttributeName, PenDashStyle.ToString());
            if (PenColor != 0)
                element.SetAttribute(PenColorAttributeName, PenColor.ToString());
            // The clothoid is always written, in the text form that Clothoid2D.TryParse must
            // accept on load.
            element.SetAttribute(ClothoidAttributeName, Clothoid.ToString());
        }
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            base.LoadCore(loader, element);

            // Without this reset, a pen value absent from the XML would keep whatever the element
            // held before loading.
            PenDashStyle = PenColor = PenThickness = 0;
            Clothoid = new Clothoid2D();

            // Each name is fetched once as an atomized object, so attributes can be matched by
            // reference.
            object penThicknessName = loader.GetAtomizedName(PenThicknessAttributeName);
            object penDashStyleName = loader.GetAtomizedName(PenDashStyleAttributeName);
            object penColorName = loader.GetAtomizedName(PenColorAttributeName);
            object clothoidName = loader.GetAtomizedName(ClothoidAttributeName);

            foreach (XmlAttribute attr in element.Attributes)
            {
                object name = attr.Name;
                string value = attr.Value;

                uint i;
                Clothoid2D clothoid;
                // ReferenceEquals matches only when the loader returns the same string instance
                // stored for attr.Name; an equal but distinct string is skipped. Attributes that
                // match none of the four names are ignored here.
                if (object.ReferenceEquals(name, penThicknessName))
                {
                    // A value that fails to parse, such as "-1" or "abc", leaves the field at zero
                    // instead of throwing.
                    if (uint.TryParse(value, out i))
                        PenThickness = i;
                }
                else if (object.ReferenceEquals(name, penDashStyleName))
                {
                    if (uint.TryParse(value, out i))
                        PenDashStyle = i;
                }
                else if (object.ReferenceEquals(name, penColorName))
                {
                    if (uint.TryParse(value, out i))
                        PenColor = i;
                }
                else if (object.ReferenceEquals(name, clothoidName))
                {
                    if (Clothoid2D.TryParse(value, out clothoid))
                        Clothoid = clothoid;
                }
            }
        }

        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);

            documentator.AddParagraph(PenDebugFormat, PenThickness, PenDashStyle, PenColor);
            documentator.AddParagraph(ClothoidDebugFormat, Clothoid);
        }

        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {            
            // Reports this element's pen as one entry. Like every typed overload here, it returns
            // true.
            operation.Add(PenThickness, PenDashStyle, PenColor);
            return true;
        }
        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            // Passing the fields by ref lets the operation read and overwrite all three pen values
            // in place.
            operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);
            return true;
        }
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            // When the operation asks for clones, a copy is added so that later changes to the
            // result leave this element alone; otherwise this element itself is added.
            operation.AddElement(
                operation.ClonesStandardElement ? Clone() : this);
            return true;
        }
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            operation.AddInformation(InformationTitle, InformationDescription);
            operation.AddLayerInformation(Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
            operation.AddPenColorInformation(PenColor);
            return true;
        }

        /// <summary>
        /// These overloads only forward to the OperateCore overloads; their attributes hide them
        /// from editors and mark them obsolete.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            GetPensElementOperation getPensOperation;
            SetPenElementOperation setPenOperation;
            DisassembleElementOperation disassembleOperation;
            GetInformationElementOperation getInformationOperation;
            
            // Each test uses "as" with a null check, so the first matching type wins. An operation
            // matching none of the four goes to the base class, which decides the result.
            if(null != (getPensOperation = operation as GetPensElementOperation))
                return OperateCore(getPensOperation, modifier);
            else if(null != (setPenOperation = operation as SetPenElementOperation))
                return OperateCore(setPenOperation, modifier);
            else if (null != (disassembleOperation = operation as DisassembleElementOperation))
                return OperateCore(disassembleOperation, modifier);
            else if (null != (getInformationOperation = operation as GetInformationElementOperation))
                return OperateCore(getInformationOperation, modifier);
            else
                return base.OperateCore(operation, modifier);
        }
    }
}
