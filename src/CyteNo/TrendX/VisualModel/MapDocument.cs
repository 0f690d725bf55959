namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// モデルのマップを文書に保存し、読み込みます。項目はそれぞれ "item" 要素になり、キーを "key" 属性に持ちます。
	/// </summary>
	internal static class MapDocument
	{
		/// <summary>マップの項目を、指定した名前の XML 要素の "item" 要素として保存します。</summary>
		/// <returns>作った XML 要素。マップの属性はこれに書きます。</returns>
		public static XmlElement Store<T>(DocumentStorer storer, XmlElement root, string name, MapBase<T> map, Action<T, XmlElement> store)
			where T : MapItemBase<T>, ISimpleUndoItem
		{
			XmlElement element = storer.Document.CreateElement(name);
			root.AppendChild(element);
			foreach (var pair in map) {
				XmlElement item = storer.Document.CreateElement("item");
				element.AppendChild(item);
				item.SetAttribute("key", pair.Key.ToString(CultureInfo.InvariantCulture));
				store(pair.Value, item);
			}
			return element;
		}

		/// <summary>マップの項目を XML 要素の "item" 要素から読み込みます。前の項目は取り除かれます。</summary>
		public static void Load<T>(DocumentLoader loader, XmlElement element, MapBase<T> map, Action<T, XmlElement> load)
			where T : MapItemBase<T>, ISimpleUndoItem, new()
		{
			map.Clear();
			object itemName = loader.GetAtomizedName("item");
			foreach (XmlNode child in element.ChildNodes) {
				var itemElement = child as XmlElement;
				uint key;
				if (itemElement == null || !object.ReferenceEquals(itemElement.Name, itemName)
					|| !uint.TryParse(itemElement.GetAttribute("key"), NumberStyles.None, CultureInfo.InvariantCulture, out key))
					continue;
				var item = new T();
				load(item, itemElement);
				map[key] = item;
			}
		}
	}
}
