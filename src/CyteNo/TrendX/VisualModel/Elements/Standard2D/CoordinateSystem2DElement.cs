using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 子の要素を自身の二次元の座標系 <see cref="CoordinateSystem"/> に置く要素を表します。
	/// </summary>
	public class CoordinateSystem2DElement : Element, ICoordinateSystemElement
	{
		private const string CoordinateSystemAttributeName = "CoordinateSystem";

		/// <summary>座標系です。</summary>
		public CoordinateSystem2D CoordinateSystem = CoordinateSystem2D.Identity;

		/// <summary>ファクトリを指定して初期化します。</summary>
		protected CoordinateSystem2DElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>すべての値を指定して初期化します。</summary>
		protected CoordinateSystem2DElement(ElementFactory factory, ElementStates states, ElementHeader header, CoordinateSystem2D coordinateSystem)
			: base(factory, states, header)
		{
			this.CoordinateSystem = coordinateSystem;
		}

		/// <summary>座標系の要素を初期化します。</summary>
		public CoordinateSystem2DElement()
			: this(CoordinateSystem2DElementFactory.Instance)
		{
		}

		protected override Element CloneCore()
		{
			return new CoordinateSystem2DElement(this.Factory, this.States, this.Header, this.CoordinateSystem);
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			element.SetAttribute(CoordinateSystemAttributeName, this.CoordinateSystem.ToString());
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.CoordinateSystem = CoordinateSystem2D.Identity;
			object coordinateSystemName = loader.GetAtomizedName(CoordinateSystemAttributeName);
			foreach (XmlAttribute attribute in element.Attributes) {
				CoordinateSystem2D coordinateSystem;
				if (object.ReferenceEquals(attribute.Name, coordinateSystemName) && CoordinateSystem2D.TryParse(attribute.Value, out coordinateSystem))
					this.CoordinateSystem = coordinateSystem;
			}
		}

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph(CoordinateSystemAttributeName, this.CoordinateSystem);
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
