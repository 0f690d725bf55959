using System.Globalization;
using System.Xml;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// <see cref="ReferenceMap{T}"/> の項目の要素の根を表します。要素ブロックの最上位に置かれ、項目の番号を持ちます。
	/// </summary>
	internal sealed class ReferenceRootElement : Element, IReferenceElement
	{
		public ReferenceRootElement()
			: base(ReferenceRootElementFactory.Instance)
		{
		}

		public ReferenceRootElement(uint key)
			: this()
		{
			this.Key = key;
		}

		public uint Key { get; set; }

		protected override Element CloneCore()
		{
			return new ReferenceRootElement(this.Key) { States = this.States, Header = this.Header };
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			element.SetAttribute("key", this.Key.ToString(CultureInfo.InvariantCulture));
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			uint key;
			this.Key = uint.TryParse(element.GetAttribute("key"), NumberStyles.None, CultureInfo.InvariantCulture, out key) ? key : 0;
		}
	}
}
