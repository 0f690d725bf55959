namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// モデルの文書を保存し、読み込みます。文書は形式の名前と版、モデルの拡張、レイヤー、ペン、部品、記号、セクションと図形の設定、要素のブロックを持ちます。
	/// 拡張は読み込む前にモデルへ加えておきます。読み込みは同じ名前の拡張にだけ内容を読みます。
	/// </summary>
	public class ModelSerializer : DocumentSerializer
	{
		private readonly Model model;

		/// <summary>モデルを保存し、読み込むように初期化します。</summary>
		public ModelSerializer(Model model)
		{
			if (model == null)
				throw new ArgumentNullException("model");
			this.model = model;
		}

		/// <summary>対象のモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		public override string RootName
		{
			get { return "model"; }
		}

		protected internal override void Store(DocumentStorer storer, XmlElement root)
		{
			ApplicationInformation information = this.model.ApplicationInformation;
			if (information.DocumentFormat != null)
				root.SetAttribute("format", information.DocumentFormat);
			root.SetAttribute("version", information.DocumentFormatVersion.ToString(CultureInfo.InvariantCulture));
			if (this.model.HasBackground)
				this.StoreBackground(root);
			XmlDocument document = storer.Document;
			XmlElement extensions = document.CreateElement("extensions");
			root.AppendChild(extensions);
			foreach (ModelExtensionBase extension in this.model.Extensions) {
				XmlElement element = document.CreateElement(extension.Name);
				extensions.AppendChild(element);
				extension.Save(storer, element);
			}
			if (this.model.Title != null) {
				XmlElement title = document.CreateElement("title");
				root.AppendChild(title);
				this.model.Title.Store(title);
			}
			MapDocument.Store(storer, root, "layers", this.model.LayerMap, (item, element) => item.Store(element));
			MapDocument.Store(storer, root, "userLayers0", this.model.UserLayer0Map, (item, element) => item.Store(element));
			MapDocument.Store(storer, root, "userLayers1", this.model.UserLayer1Map, (item, element) => item.Store(element));
			MapDocument.Store(storer, root, "penColors", this.model.PenColorMap, (item, element) => item.Store(element));
			MapDocument.Store(storer, root, "penDashStyles", this.model.PenDashStyleMap, (item, element) => item.Store(element));
			MapDocument.Store(storer, root, "penThicknesses", this.model.PenThicknessMap, (item, element) => item.Store(element));
			this.model.LayerSets.Store(storer, root, "layerSets");
			this.model.ImageMap.Store(storer, root, "images");
			MapDocument.Store(storer, root, "parts", this.model.PartMap, (item, element) => item.Store(element));
			MapDocument.Store(storer, root, "symbols", this.model.SymbolMap, (item, element) => item.Store(element));
			XmlElement sections = MapDocument.Store(storer, root, "sections", this.model.SectionMap, (item, element) => item.Store(element));
			sections.SetAttribute("root", this.model.RootSectionKey.ToString(CultureInfo.InvariantCulture));
			XmlElement figures = MapDocument.Store(storer, root, "figures", this.model.FigureMap, (item, element) => item.Store(element));
			figures.SetAttribute("rootScale", DoubleType.ToString(this.model.FigureMap.RootScale));
			if (!this.model.FigureMap.RootIsVisible)
				figures.SetAttribute("rootVisible", "false");
			StoreBlock(storer, root, "main", this.model.ElementBlocks.Main);
			StoreBlock(storer, root, "part", this.model.ElementBlocks.Part);
			StoreBlock(storer, root, "symbol", this.model.ElementBlocks.Symbol);
		}

		// 背景の色は WPF の型なので、背景を持つ文書のときだけ別のメソッドで扱います (WPF のない環境でも文書を扱えます)。
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void StoreBackground(XmlElement root)
		{
			root.SetAttribute("background", ColorType.ArgbToString(ColorType.ToArgb(this.model.Background.Color)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadBackground(uint argb)
		{
			this.model.Background = new Background(ColorType.ArgbToColor(argb));
		}

		private static void StoreBlock(DocumentStorer storer, XmlElement root, string name, ElementBlock block)
		{
			XmlElement blockElement = storer.Document.CreateElement(name);
			root.AppendChild(blockElement);
			StoreElements(storer, blockElement, new ElementIterator(block), 0);
		}

		/// <summary>走査が進む要素を、深さ <paramref name="baseDepth"/> の下の木の形のまま親の XML 要素の下に保存します。</summary>
		internal static void StoreElements(DocumentStorer storer, XmlElement parent, ElementIterator iterator, int baseDepth)
		{
			var parents = new Stack<XmlElement>();
			parents.Push(parent);
			while (iterator.SeekNext()) {
				while (parents.Count > iterator.Depth - baseDepth)
					parents.Pop();
				parents.Push(storer.SaveElement(parents.Peek(), iterator.Element));
			}
		}

		/// <summary>
		/// 文書を読み込みます。形式の名前が違う文書と、<see cref="ApplicationInformation.ValidatesDocumentFormatVersion"/>
		/// のときに版がモデルの版より新しい文書は読み込みません。
		/// </summary>
		protected internal override void Load(DocumentLoader loader, XmlElement root)
		{
			ApplicationInformation information = this.model.ApplicationInformation;
			string format = root.GetAttribute("format");
			if (information.DocumentFormat != null && format != information.DocumentFormat)
				throw new FormatException("The document format '" + format + "' is not '" + information.DocumentFormat + "'.");
			uint version;
			if (!uint.TryParse(root.GetAttribute("version"), NumberStyles.None, CultureInfo.InvariantCulture, out version))
				throw new FormatException("The document has no format version.");
			if (information.ValidatesDocumentFormatVersion && version > information.DocumentFormatVersion)
				throw new FormatException("The document format version " + version + " is newer than " + information.DocumentFormatVersion + ".");
			uint background = 0;
			if (ColorType.ArgbTryParse(root.GetAttribute("background"), ref background))
				this.LoadBackground(background);
			foreach (XmlNode child in root.ChildNodes) {
				var element = child as XmlElement;
				if (element == null)
					continue;
				switch (element.Name) {
					case "extensions":
						this.LoadExtensions(loader, element);
						break;
					case "title":
						var title = new ModelTitle();
						title.Load(element);
						this.model.Title = title;
						break;
					case "layers":
						MapDocument.Load(loader, element, this.model.LayerMap, (item, e) => item.Load(loader, e));
						break;
					case "userLayers0":
						MapDocument.Load(loader, element, this.model.UserLayer0Map, (item, e) => item.Load(loader, e));
						break;
					case "userLayers1":
						MapDocument.Load(loader, element, this.model.UserLayer1Map, (item, e) => item.Load(loader, e));
						break;
					case "penColors":
						MapDocument.Load(loader, element, this.model.PenColorMap, (item, e) => item.Load(e));
						break;
					case "penDashStyles":
						MapDocument.Load(loader, element, this.model.PenDashStyleMap, (item, e) => item.Load(e));
						break;
					case "penThicknesses":
						MapDocument.Load(loader, element, this.model.PenThicknessMap, (item, e) => item.Load(e));
						break;
					case "layerSets":
						this.model.LayerSets.Load(loader, element);
						break;
					case "images":
						this.model.ImageMap.Load(loader, element);
						break;
					case "parts":
						MapDocument.Load(loader, element, this.model.PartMap, (item, e) => item.Load(e));
						break;
					case "symbols":
						MapDocument.Load(loader, element, this.model.SymbolMap, (item, e) => item.Load(e));
						break;
					case "sections":
						MapDocument.Load(loader, element, this.model.SectionMap, (item, e) => item.Load(e));
						uint rootKey;
						this.model.RootSectionKey = uint.TryParse(element.GetAttribute("root"), NumberStyles.None, CultureInfo.InvariantCulture, out rootKey) ? rootKey : 0;
						break;
					case "figures":
						MapDocument.Load(loader, element, this.model.FigureMap, (item, e) => item.Load(e));
						double rootScale = 1.0;
						this.model.FigureMap.RootScale = DoubleType.TryParse(element.GetAttribute("rootScale"), ref rootScale) ? rootScale : 1.0;
						this.model.FigureMap.RootIsVisible = element.GetAttribute("rootVisible") != "false";
						break;
					case "main":
						LoadBlock(loader, element, this.model.ElementBlocks.Main);
						break;
					case "part":
						LoadBlock(loader, element, this.model.ElementBlocks.Part);
						break;
					case "symbol":
						LoadBlock(loader, element, this.model.ElementBlocks.Symbol);
						break;
				}
			}
		}

		private void LoadExtensions(DocumentLoader loader, XmlElement extensions)
		{
			foreach (XmlNode child in extensions.ChildNodes) {
				var element = child as XmlElement;
				if (element == null)
					continue;
				foreach (ModelExtensionBase extension in this.model.Extensions) {
					if (extension.Name == element.Name)
						extension.Load(loader, element);
				}
			}
		}

		private static void LoadBlock(DocumentLoader loader, XmlElement blockElement, ElementBlock block)
		{
			block.Clear();
			LoadChildren(loader, blockElement, new ElementIterator(block));
		}

		/// <summary>親の XML 要素の子を要素として読み込み、走査の位置の子として木の形のまま挿入します。</summary>
		internal static void LoadChildren(DocumentLoader loader, XmlElement parent, ElementIterator position)
		{
			foreach (XmlNode child in parent.ChildNodes) {
				var xmlElement = child as XmlElement;
				if (xmlElement == null)
					continue;
				Element element = loader.LoadElement(xmlElement);
				if (element == null)
					continue;
				ElementIterator inserted = position.Clone();
				inserted.Insert(element, ElementRelationship.Children);
				LoadChildren(loader, xmlElement, inserted);
			}
		}
	}
}
