using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 二次元の部品の配置を表します。子の要素は部品 (<see cref="Model.PartMap"/> の <see cref="Key"/> の項目) の要素の複製で、
	/// 部品の座標系 <see cref="CoordinateSystem"/> に置かれます。
	/// </summary>
	public class Part2DElement : Element, IReferenceElement, IUniformElement, ICoordinateSystemElement
	{
		private const string UniformAttributeName = "Uniform";
		private const string KeyAttributeName = "Key";
		private const string CoordinateSystemAttributeName = "CoordinateSystem";

		/// <summary>子の要素に統一する値（画層を部品の画層にそろえるかどうかなど）です。</summary>
		public ElementUniform Uniform;

		/// <summary>部品の番号です。</summary>
		public uint Key;

		/// <summary>部品の座標系です。</summary>
		public CoordinateSystem2D CoordinateSystem = CoordinateSystem2D.Identity;

		/// <summary>ファクトリを指定して初期化します。</summary>
		protected Part2DElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>すべての値を指定して初期化します。</summary>
		protected Part2DElement(ElementFactory factory, ElementStates states, ElementHeader header, ElementUniform uniform, uint key, CoordinateSystem2D coordinateSystem)
			: base(factory, states, header)
		{
			this.Uniform = uniform;
			this.Key = key;
			this.CoordinateSystem = coordinateSystem;
		}

		/// <summary>部品の配置を初期化します。</summary>
		public Part2DElement()
			: this(Part2DElementFactory.Instance)
		{
		}

		protected override Element CloneCore()
		{
			return new Part2DElement(this.Factory, this.States, this.Header, this.Uniform, this.Key, this.CoordinateSystem);
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			if (this.Uniform != ElementUniform.None)
				element.SetAttribute(UniformAttributeName, this.Uniform.ToString());
			element.SetAttribute(KeyAttributeName, this.Key.ToString());
			element.SetAttribute(CoordinateSystemAttributeName, this.CoordinateSystem.ToString());
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.Uniform = ElementUniform.None;
			this.Key = 0u;
			this.CoordinateSystem = CoordinateSystem2D.Identity;
			object uniformName = loader.GetAtomizedName(UniformAttributeName);
			object keyName = loader.GetAtomizedName(KeyAttributeName);
			object coordinateSystemName = loader.GetAtomizedName(CoordinateSystemAttributeName);
			foreach (XmlAttribute attribute in element.Attributes) {
				object name = attribute.Name;
				string value = attribute.Value;
				ElementUniform uniform;
				uint key;
				CoordinateSystem2D coordinateSystem;
				if (object.ReferenceEquals(name, uniformName)) {
					if (System.Enum.TryParse(value, out uniform))
						this.Uniform = uniform;
				} else if (object.ReferenceEquals(name, keyName)) {
					if (uint.TryParse(value, out key))
						this.Key = key;
				} else if (object.ReferenceEquals(name, coordinateSystemName)) {
					if (CoordinateSystem2D.TryParse(value, out coordinateSystem))
						this.CoordinateSystem = coordinateSystem;
				}
			}
		}

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph(UniformAttributeName, this.Uniform);
			documentator.AddParagraph(KeyAttributeName, this.Key);
			documentator.AddParagraph(CoordinateSystemAttributeName, this.CoordinateSystem);
		}

		/// <summary>分解では部品の配置そのもの（複製を求められたときは複製）を渡します。</summary>
		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			operation.AddElement(operation.ClonesStandardElement ? this.Clone() : this);
			return true;
		}

		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			var disassembleElementOperation = operation as DisassembleElementOperation;
			if (disassembleElementOperation != null)
				return this.OperateCore(disassembleElementOperation, modifier);
			return base.OperateCore(operation, modifier);
		}

		uint IReferenceElement.Key
		{
			get { return this.Key; }
			set { this.Key = value; }
		}

		ElementUniform IUniformElement.Uniform
		{
			get { return this.Uniform; }
		}

		uint IUniformElement.PenColor
		{
			get { return 0u; }
		}

		MatrixPair4? ICoordinateSystemElement.Matrix3D
		{
			get { return null; }
		}

		MatrixPair2D? ICoordinateSystemElement.Matrix2D
		{
			get { return this.CoordinateSystem.Matrix; }
		}
	}
}
