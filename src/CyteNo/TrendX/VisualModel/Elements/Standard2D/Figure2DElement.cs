/*
 * Defines a 2D figure element that stores a uniform value, a figure key and a coordinate system,
 * and exposes them through the figure, uniform and coordinate-system interfaces. A disassemble
 * operation is handled here by adding either a clone or this same element to the operation; every
 * other operation goes to the base class. SaveCore and LoadCore extend the base XML storage with
 * the three values. OutputDebugDocument prints them and looks the key up in the model's figure map
 * to add the figure's name.
 */
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using System.Xml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public class Figure2DElement : Element, IFigureElement, IUniformElement, ICoordinateSystemElement
	{
		public ElementUniform Uniform;

		public uint Key;

		/// <summary>
		/// Starts as identity. LoadCore also falls back to identity when the attribute is missing
		/// or fails to parse.
		/// </summary>
		public CoordinateSystem2D CoordinateSystem = CoordinateSystem2D.Identity;

		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			Element element;
			// When ClonesStandardElement is false, the operation receives this instance itself, so
			// whatever it later does to that element changes this object.
			if (operation.ClonesStandardElement)
			{
				element = Clone();
			}
			else
			{
				element = this;
			}
			Element element2 = element;
			operation.AddElement(element2);
			// Always reports the operation as handled.
			return true;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			// The cast yields null for every operation other than DisassembleElementOperation, and
			// those operations go to the base.
			DisassembleElementOperation disassembleElementOperation = operation as DisassembleElementOperation;
			if (disassembleElementOperation != null)
			{
				return OperateCore(disassembleElementOperation, modifier);
			}
			return base.OperateCore(operation, modifier);
		}

		protected Figure2DElement(ElementFactory factory, ElementStates states, ElementHeader header, ElementUniform uniform, uint key, CoordinateSystem2D coordinateSystem)
			: base(factory, states, header)
		{
			Uniform = uniform;
			Key = key;
			CoordinateSystem = coordinateSystem;
		}

		/// <summary>
		/// Leaves Uniform and Key at zero and CoordinateSystem at identity from the field
		/// initializer.
		/// </summary>
		protected Figure2DElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>
		/// Public parameterless construction uses the shared Figure2DElementFactory.Instance.
		/// </summary>
		public Figure2DElement()
			: this((ElementFactory)Figure2DElementFactory.Instance)
		{
		}

		[System.Obsolete("Figure2DElement(ElementFactory,ElementStates,ElementHeader,ElementUniform,uint,CoordinateSystem2D)")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected Figure2DElement(ElementFactory factory, ElementStates states, ElementHeader header, uint key, ElementUniform uniform, CoordinateSystem2D coordinateSystem)
			: this(factory, states, header, uniform, key, coordinateSystem)
		{
		}

		protected override Element CloneCore()
		{
			return new Figure2DElement(base.Factory, States, Header, Uniform, Key, CoordinateSystem);
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			// A zero Uniform is not written, and LoadCore resets Uniform to zero, so it reads back
			// the same. Key and CoordinateSystem are always written.
			if (Uniform != 0)
			{
				element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 4), Uniform.ToString());
			}
			element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 4), Key.ToString());
			element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 4), CoordinateSystem.ToString());
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			// Resetting first makes missing or unparsable attributes come back as defaults instead
			// of the values held before loading.
			Uniform = 0;
			Key = 0u;
			CoordinateSystem = CoordinateSystem2D.Identity;
			object atomizedName = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 9));
			object atomizedName2 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 9));
			object atomizedName3 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 9));
			foreach (XmlAttribute attribute in element.Attributes)
			{
				object name = attribute.Name;
				string value = attribute.Value;
				if (object.ReferenceEquals(name, atomizedName))
				{
					// Enum.TryParse accepts member names, comma-separated flag names and numeric
					// text, so text from Uniform.ToString() parses back.
					if (System.Enum.TryParse<ElementUniform>(value, out var result))
					{
						Uniform = result;
					}
					continue;
				}
				if (object.ReferenceEquals(name, atomizedName2))
				{
					if (uint.TryParse(value, out var result2))
					{
						Key = result2;
					}
					continue;
				}
				if (object.ReferenceEquals(name, atomizedName3))
				{
					if (CoordinateSystem2D.TryParse(value, out var result3))
					{
						CoordinateSystem = result3;
					}
				}
			}
		}

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			FigureItem value = null;
			// With no model, or with a key that is not in FigureMap, the key paragraph shows only
			// the number.
			if (documentator.Model != null)
			{
				documentator.Model.FigureMap.TryGetValue(Key, out value);
			}
			string text = Key.ToString();
			if (value != null)
			{
				text += string.Format(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 8), value.Name);
			}
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 8), Uniform);
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 8), text);
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 8), CoordinateSystem);
		}

		MatrixPair4? ICoordinateSystemElement.Matrix3D
		{
			get
			{
				// This element never reports a 3D matrix; only the 2D matrix of CoordinateSystem
				// is exposed.
				return null;
			}
		}

		MatrixPair2D? ICoordinateSystemElement.Matrix2D
		{
			get
			{
				return CoordinateSystem.Matrix;
			}
		}

		ElementUniform IUniformElement.Uniform
		{
			get
			{
				// -9 is ~8, so the bit with value 8 is cleared before reporting. A stored Uniform
				// of 9 is reported as 1, while the field keeps the bit and is saved with it.
				return (ElementUniform)((int)Uniform & -9);
			}
		}

		uint IUniformElement.PenColor
		{
			get
			{
				// Pen color is always reported as 0 through IUniformElement.
				return 0u;
			}
		}

		uint IFigureElement.Key
		{
			get
			{
				return Key;
			}
			set
			{
				Key = value;
			}
		}

		CoordinateSystem2D IFigureElement.CoordinateSystem
		{
			get
			{
				return CoordinateSystem;
			}
			set
			{
				CoordinateSystem = value;
			}
		}
	}
}
