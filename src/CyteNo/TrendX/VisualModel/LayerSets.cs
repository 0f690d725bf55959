namespace CyteNo.TrendX.VisualModel
{
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Collections.Extended;

	/// <summary>
	/// モデルのレイヤーセットの一覧です。並びの変更とレイヤーセットの変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public sealed class LayerSets : UndoableObjectList<LayerSet>
	{
		internal LayerSets(Model model)
		{
			this.SetupUndo(model.UndoEngine, null);
		}

		/// <summary>一覧を、指定した名前の XML 要素としてモデルの文書に保存します。</summary>
		internal void Store(DocumentStorer storer, XmlElement root, string name)
		{
			XmlDocument document = storer.Document;
			XmlElement element = document.CreateElement(name);
			root.AppendChild(element);
			foreach (LayerSet set in this) {
				XmlElement setElement = document.CreateElement("set");
				element.AppendChild(setElement);
				if (set.Name != null)
					setElement.SetAttribute("name", set.Name);
				foreach (LayerSetItem item in set.Items) {
					XmlElement layerElement = document.CreateElement("layer");
					setElement.AppendChild(layerElement);
					layerElement.SetAttribute("key", item.Layer.ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>保存した一覧を読み込みます。</summary>
		internal void Load(DocumentLoader loader, XmlElement element)
		{
			this.Clear();
			object setName = loader.GetAtomizedName("set");
			object layerName = loader.GetAtomizedName("layer");
			foreach (XmlNode setNode in element.ChildNodes) {
				var setElement = setNode as XmlElement;
				if (setElement == null || !object.ReferenceEquals(setElement.Name, setName))
					continue;
				var set = new LayerSet(setElement.HasAttribute("name") ? setElement.GetAttribute("name") : null);
				this.Add(set);
				foreach (XmlNode layerNode in setElement.ChildNodes) {
					var layerElement = layerNode as XmlElement;
					uint key;
					if (layerElement != null && object.ReferenceEquals(layerElement.Name, layerName)
						&& uint.TryParse(layerElement.GetAttribute("key"), NumberStyles.None, CultureInfo.InvariantCulture, out key))
						set.Items.Add(new LayerSetItem(key));
				}
			}
		}

		protected override void OnInserted(object id, LayerSet item)
		{
			base.OnInserted(id, item);
			item.SetupUndo(this.UndoEngine);
		}

		protected override void OnRemoving(object id, LayerSet item)
		{
			base.OnRemoving(id, item);
			item.SetupUndo(null);
		}
	}
}
