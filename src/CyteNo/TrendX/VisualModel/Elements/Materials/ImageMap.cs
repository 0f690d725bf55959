namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Xml;

	/// <summary>
	/// モデルの画像の一覧です。画像は番号で引かれ、変更はモデルの元に戻す記録に残ります。
	/// </summary>
	public sealed partial class ImageMap : MapBase<Image>
	{
		private readonly Model model;

		internal ImageMap(Model model)
			: base(model.UndoEngine)
		{
			this.model = model;
		}

		/// <summary>一覧を持つモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>
		/// 一覧のどの画像とも重ならない名前を返します。名前が空いていればそのまま、使われていれば
		/// 「名前 (2)」「名前 (3)」… の最初の空いている名前です。
		/// </summary>
		public string GetNewName(string name)
		{
			var names = this.Select(pair => pair.Value.Name).ToList();
			if (!names.Contains(name))
				return name;
			for (int number = 2; ; number++)
			{
				string candidate = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", name, number);
				if (!names.Contains(candidate))
					return candidate;
			}
		}

		/// <summary>
		/// 一覧を、指定した名前の XML 要素としてモデルの文書に保存します。画像ごとに番号と型の名前を書きます。
		/// </summary>
		internal XmlElement Store(DocumentStorer storer, XmlElement root, string name)
		{
			return MapDocument.Store(storer, root, name, this, (image, item) =>
			{
				item.SetAttribute("type", image.GetType().FullName);
				image.Save(storer, item);
			});
		}

		/// <summary>
		/// 保存した一覧を読み込みます。型の見つからない画像は読み飛ばします。
		/// </summary>
		internal void Load(DocumentLoader loader, XmlElement element)
		{
			this.Clear();
			object itemName = loader.GetAtomizedName("item");
			foreach (XmlNode child in element.ChildNodes)
			{
				var itemElement = child as XmlElement;
				uint key;
				if (itemElement == null || !ReferenceEquals(itemElement.Name, itemName)
					|| !uint.TryParse(itemElement.GetAttribute("key"), NumberStyles.None, CultureInfo.InvariantCulture, out key))
					continue;
				Type type = typeof(Image).Assembly.GetType(itemElement.GetAttribute("type"), false);
				if (type == null || type.IsAbstract || !typeof(Image).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
					continue;
				var image = (Image)Activator.CreateInstance(type);
				image.Load(loader, itemElement);
				this[key] = image;
			}
		}
	}
}
