namespace CyteNo.TrendX.VisualModel.Base3D
{
	using System.Xml;

	/// <summary>
	/// 三次元のモデルの拡張です。階 (<see cref="FloorMap"/>)、平面図 (<see cref="PlanMap"/>) と自動で作られるカメラの
	/// 位置 (<see cref="CameraMap"/>) を持ち、その変更は拡張の元に戻すエンジンに記録されます。
	/// </summary>
	public sealed class ModelExtension3D : ModelExtensionBase
	{
		private readonly CameraMap cameraMap;
		private readonly PlanMap planMap;
		private readonly FloorMap floorMap;

		/// <summary>空の拡張を初期化します。</summary>
		public ModelExtension3D()
		{
			this.cameraMap = new CameraMap(this);
			this.planMap = new PlanMap(this);
			this.floorMap = new FloorMap(this);
		}

		/// <summary>カメラの位置を取得します。</summary>
		public CameraMap CameraMap
		{
			get { return this.cameraMap; }
		}

		/// <summary>平面図を取得します。</summary>
		public PlanMap PlanMap
		{
			get { return this.planMap; }
		}

		/// <summary>階を取得します。</summary>
		public FloorMap FloorMap
		{
			get { return this.floorMap; }
		}

		/// <summary>三次元の背景を取得または設定します。ない場合は null。</summary>
		public Background3D Background { get; set; }

		/// <summary>カメラの位置、平面図と階を保存します。</summary>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			this.cameraMap.Store(storer, element, "cameras");
			this.planMap.Save(storer, element, "plans");
			this.floorMap.Export(storer, element, "floors");
		}

		/// <summary>カメラの位置、平面図と階を読み込みます。ない表は空になります。</summary>
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.cameraMap.Clear();
			this.planMap.Clear();
			this.floorMap.Clear();
			object cameras = loader.GetAtomizedName("cameras");
			object plans = loader.GetAtomizedName("plans");
			object floors = loader.GetAtomizedName("floors");
			foreach (XmlNode child in element.ChildNodes) {
				var map = child as XmlElement;
				if (map == null)
					continue;
				if (object.ReferenceEquals(map.Name, cameras))
					this.cameraMap.Load(loader, map);
				else if (object.ReferenceEquals(map.Name, plans))
					this.planMap.Load(loader, map);
				else if (object.ReferenceEquals(map.Name, floors))
					this.floorMap.Inport(loader, map);
			}
		}

		/// <summary>デバッグ用の文書に、表の項目の数を書き出します。</summary>
		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("Cameras: {0}, Plans: {1}, Floors: {2}", this.cameraMap.Count, this.planMap.Count, this.floorMap.Count);
		}
	}
}
