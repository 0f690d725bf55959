namespace CyteNo.TrendX.VisualModel
{
	using System.Xml;

	/// <summary>
	/// 一つのマテリアルを一つの文書として保存し、読み込みます (マテリアルのコレクションの項目)。
	/// </summary>
	public sealed class MaterialSerializer : DocumentSerializer
	{
		/// <summary>マテリアルを使うモデルを指定して初期化します。マテリアルはモデルの外で保存し、読み込みます。</summary>
		public MaterialSerializer(Model model)
		{
		}

		public override string RootName
		{
			get { return "materialDocument"; }
		}

		/// <summary>保存する、または読み込んだマテリアルを取得または設定します。読み込めなかったときは null。</summary>
		public Material Material { get; set; }

		protected internal override void Store(DocumentStorer storer, XmlElement root)
		{
			if (this.Material != null)
				this.Material.Save(storer, root, "material");
		}

		protected internal override void Load(DocumentLoader loader, XmlElement root)
		{
			this.Material = null;
			foreach (XmlNode child in root.ChildNodes) {
				var element = child as XmlElement;
				if (element != null && element.Name == "material") {
					this.Material = Material.Load(loader, element);
					break;
				}
			}
		}

		/// <summary>
		/// 読み込んだマテリアルを、モデルに使えるものにします。アプリケーションが自身のために持つマテリアル
		/// (<see cref="VisualModel.Material.IsApplicationSpecific"/>) は文書から受け取らず、null にします。
		/// </summary>
		public void Regulate()
		{
			if (this.Material != null && this.Material.IsApplicationSpecific)
				this.Material = null;
		}
	}
}
