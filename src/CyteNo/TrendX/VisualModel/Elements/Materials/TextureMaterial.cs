namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Windows.Media;
	using System.Xml;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.VisualModel.Base2D;
	using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
	using Direct2D1 = CyteNo.TrendX.VisualModel.Devices.Direct2D1;
	using Direct3D112D = CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
	using Gdi2D = CyteNo.TrendX.VisualModel.Devices.Gdi2D;
	using Wpf2D = CyteNo.TrendX.VisualModel.Devices.Wpf2D;

	/// <summary>
	/// モデルの画像の一覧 (<see cref="Model.ImageMap"/>) の画像を並べて面を塗るマテリアルです。
	/// </summary>
	public sealed partial class TextureMaterial : Material
	{
		private bool isWorldScale;
		private uint imageKey;
		private byte alpha = 255;
		private MaterialUnits sizeUnits = MaterialUnits.Relative;
		private TextureMaterialSizeBase sizeBase;
		private Vector2 size = new Vector2(1, 1);
		private TextureTileType tileType = TextureTileType.Tile;
		private double direction;
		private MaterialUnits originUnits = MaterialUnits.Relative;
		private Vector2 origin;

		/// <summary>要素の範囲いっぱいに一枚の画像を置くマテリアルを初期化します。画像の番号は 0 です。</summary>
		public TextureMaterial()
			: base(false, true, null)
		{
		}

		/// <summary>画像の大きさが図面の縮尺に従う (実寸) かどうかを取得または設定します。</summary>
		public bool IsWorldScale
		{
			get { return this.isWorldScale; }
			set { this.isWorldScale = value; }
		}

		/// <summary>画像の一覧での画像の番号を取得または設定します。</summary>
		public uint ImageKey
		{
			get { return this.imageKey; }
			set { this.imageKey = value; }
		}

		/// <summary>不透明度 (0 は透明、255 は不透明) を取得または設定します。</summary>
		public byte Alpha
		{
			get { return this.alpha; }
			set { this.alpha = value; }
		}

		/// <summary>画像の大きさを測る単位を取得または設定します。</summary>
		public MaterialUnits SizeUnits
		{
			get { return this.sizeUnits; }
			set { this.sizeUnits = value; }
		}

		/// <summary>
		/// 画像の大きさを幅か高さの一方で決めるかどうかを取得または設定します。一方で決めるとき、
		/// 他方の <see cref="Size"/> は画像の縦横比に掛ける比率です。
		/// </summary>
		public TextureMaterialSizeBase SizeBase
		{
			get { return this.sizeBase; }
			set { this.sizeBase = value; }
		}

		/// <summary>画像一枚の大きさを取得または設定します。</summary>
		public Vector2 Size
		{
			get { return this.size; }
			set { this.size = value; }
		}

		/// <summary>画像の並べ方を取得または設定します。</summary>
		public TextureTileType TileType
		{
			get { return this.tileType; }
			set { this.tileType = value; }
		}

		/// <summary>画像の向き (ラジアン) を取得または設定します。</summary>
		public double Direction
		{
			get { return this.direction; }
			set { this.direction = value; }
		}

		/// <summary>原点を測る単位を取得または設定します。</summary>
		public MaterialUnits OriginUnits
		{
			get { return this.originUnits; }
			set { this.originUnits = value; }
		}

		/// <summary>画像の中心を置く原点を取得または設定します。</summary>
		public Vector2 Origin
		{
			get { return this.origin; }
			set { this.origin = value; }
		}

		/// <inheritdoc/>
		public override bool IsWorldScale2D
		{
			get { return this.IsWorldScale; }
		}

		/// <summary>使う画像の番号を返します。</summary>
		public override IEnumerable<uint> GetImageKeys()
		{
			yield return this.ImageKey;
		}

		/// <inheritdoc/>
		public override Material Clone()
		{
			var material = (TextureMaterial)this.MemberwiseClone();
			material.Feel = this.Feel != null ? this.Feel.Clone() : null;
			return material;
		}

		/// <inheritdoc/>
		public override string GetLabel(Model model)
		{
			Image image;
			if (model != null && model.ImageMap.TryGetValue(this.ImageKey, out image) && !string.IsNullOrEmpty(image.Name))
				return LanguageResources.TextureMaterial + " + " + image.Name;
			return LanguageResources.TextureMaterial;
		}

		/// <inheritdoc/>
		protected override GetMaterialElementOperationContent CreateGetElementOperationContent(GetMaterialElementOperation operation)
		{
			return new GetTextureMaterialElementOperationContent(operation);
		}

		/// <summary>
		/// 画像一枚の大きさと、その中心を置く原点を求めます。
		/// </summary>
		/// <param name="getBounds">要素の範囲を、指定した行列で移した座標で返すもの。</param>
		/// <param name="toSection">要素からセクションへの行列。ない場合は null。</param>
		/// <param name="angle">画像の向き (要素の向きを含む)。</param>
		/// <param name="boundsScale">比率で測るときに範囲の大きさに掛ける倍率。</param>
		/// <param name="scale">実寸で測る大きさに掛ける倍率。</param>
		/// <param name="imageSize">画像の大きさ (ピクセル)。</param>
		/// <param name="tileOrigin">求めた原点。</param>
		/// <param name="tileSize">求めた大きさ。</param>
		/// <returns>範囲や画像が潰れていて大きさが決まらないときは false。</returns>
		internal bool GetTile(GetElementBounds2D getBounds, Matrix2D? toSection, double angle, double boundsScale, double scale, Vector2 imageSize,
			out Vector2 tileOrigin, out Vector2 tileSize)
		{
			tileOrigin = this.Origin;
			tileSize = this.Size;
			Vector2 center = Vector2.Zero, boundsSize = new Vector2(1, 1);
			if (this.SizeUnits != MaterialUnits.World || this.OriginUnits != MaterialUnits.World)
			{
				// 範囲は画像の向きに回した座標で測り、比率はその向きの幅と高さに対するものにします。
				Matrix2D matrix = Matrix2D.Rotation(-angle);
				if (toSection.HasValue)
					matrix = toSection.Value * matrix;
				Rect2D bounds = getBounds(matrix);
				if (bounds.IsEmpty || bounds.Size.IsTiny)
					return false;
				center = bounds.Center;
				boundsSize = bounds.Size * boundsScale;
			}

			if (this.OriginUnits != MaterialUnits.World)
			{
				tileOrigin.X = center.X + boundsSize.X * tileOrigin.X;
				tileOrigin.Y = center.Y + boundsSize.Y * tileOrigin.Y;
				tileOrigin.Rotate(angle);
			}
			else if (toSection.HasValue)
			{
				tileOrigin.TransformPoint(toSection.Value);
			}

			// 幅か高さの一方で決めるとき、他方は画像の縦横比に比率を掛けた長さです。
			switch (this.SizeBase)
			{
				case TextureMaterialSizeBase.Width:
					tileSize.Y *= tileSize.X;
					break;
				case TextureMaterialSizeBase.Height:
					tileSize.X *= tileSize.Y;
					break;
			}
			Vector2 factor = this.SizeUnits != MaterialUnits.World ? boundsSize : new Vector2(1, 1);
			if (this.SizeBase != TextureMaterialSizeBase.None && (RealType.IsTiny(imageSize.X) || RealType.IsTiny(imageSize.Y)))
				return false;
			if (this.SizeBase == TextureMaterialSizeBase.Width)
				factor.Y = factor.X * imageSize.Y / imageSize.X;
			else if (this.SizeBase == TextureMaterialSizeBase.Height)
				factor.X = factor.Y * imageSize.X / imageSize.Y;
			tileSize.X *= factor.X;
			tileSize.Y *= factor.Y;
			if (this.SizeUnits == MaterialUnits.World)
				tileSize *= scale;
			return !RealType.IsTiny(tileSize.X) && !RealType.IsTiny(tileSize.Y);
		}

		/// <inheritdoc/>
		public override ElementBrush CreateBrush(ElementBrushParameter parameter)
		{
			if (this.Alpha == 0 || parameter.Context == null)
				return null;
			Image image;
			if (!parameter.Context.Model.ImageMap.TryGetValue(this.ImageKey, out image) || image.Source == null)
				return null;
			var parameter2D = parameter as ElementBrushParameter2D;
			if (parameter2D != null)
				return this.CreateBrush2D(parameter2D, image);
			var parameter3D = parameter as ElementBrushParameterDirect3D11;
			if (parameter3D != null)
				return this.CreateBrush3D(parameter3D, image);
			ElementBrush brush = null;
			this.CreateBrushDirect3D9(parameter, image, ref brush);
			return brush;
		}

		/// <summary>Direct3D 9 の描画先のとき、そのブラシを作ります。Direct3D 9 の描画先がなければ何もしません。</summary>
		partial void CreateBrushDirect3D9(ElementBrushParameter parameter, Image image, ref ElementBrush brush);

		private ElementBrush CreateBrush2D(ElementBrushParameter2D parameter, Image image)
		{
			double angle, boundsScale, scale;
			parameter.GetDrawParameters2D(this, out angle, out boundsScale, out scale);
			angle += this.Direction;
			Vector2 imageSize = image.SourceSize;
			Vector2 tileOrigin, tileSize;
			if (!this.GetTile(parameter.GetElementBounds, parameter.ElementToSectionMatrix, angle, boundsScale, scale, imageSize, out tileOrigin, out tileSize))
				return null;

			var context = parameter.Context;
			double opacity = this.Alpha / 255.0 * context.GetBrushOpacity(parameter.States);
			uint stateColor = parameter.StateColor;
			if (parameter is Direct3D112D.ElementBrushParameterDirect3D112D)
			{
				return new ImageBrushFragmentDirect3D112D(stateColor,
					image.GetDeviceImage<Direct3D112D.DeviceImageDirect3D112D>(context),
					image.GetDeviceImage<Direct3D112D.DeviceImageDirect2D1>(context),
					imageSize, opacity, this.TileType, tileOrigin, tileSize, angle);
			}
			if (parameter is Direct2D1.ElementBrushParameterDirect2D1)
			{
				return new TiledBitmapBrushFragment(stateColor, image.GetDeviceImage<Direct2D1.DeviceImageDirect2D1>(context),
					imageSize, opacity, this.TileType, tileOrigin, tileSize, angle);
			}
			if (parameter is Wpf2D.ElementBrushParameterWpf2D)
			{
				return new ImageBrushFragmentWpf2D(stateColor, image.GetDeviceImage<Wpf2D.DeviceImageWpf2D>(context),
					imageSize, opacity, this.TileType, tileOrigin, tileSize, angle);
			}
			if (parameter is Gdi2D.ElementBrushParameterGdi2D)
			{
				return new ImageBrushFragmentGdi2D(stateColor, image.GetDeviceImage<Gdi2D.DeviceImageGdi2D>(context),
					opacity, this.TileType, tileOrigin, tileSize, angle);
			}
			return null;
		}

		private ElementBrush CreateBrush3D(ElementBrushParameterDirect3D11 parameter, Image image)
		{
			Vector2 tileOrigin, tileSize;
			if (!this.GetTile(parameter.GetElementBounds, null, this.Direction, 1.0, 1.0, image.SourceSize, out tileOrigin, out tileSize))
				return null;
			var resource = image.GetDeviceImage<DeviceImageDirect3D11>(parameter.Context);
			if (resource == null)
				return null;
			byte alpha = (byte)System.Math.Round(this.Alpha * parameter.Opacity);
			var color = Color.FromArgb(alpha, 255, 255, 255);
			return new ImageBrushFragmentDirect3D11(parameter.Context.Condition, this.Feel, resource, color, this.TileType, tileOrigin, tileSize, this.Direction);
		}

		/// <summary>見本の大きさいっぱいに、設定どおりに画像を並べて描くブラシを作ります。</summary>
		public override ElementPreviewBrush CreatePreviewBrush(Model model, System.Windows.Size previewSize)
		{
			Image image;
			if (this.Alpha == 0 || model == null || !model.ImageMap.TryGetValue(this.ImageKey, out image) || image.Source == null)
				return null;
			var bounds = new Rect2D(Vector2.Zero, (Vector2)previewSize);
			GetElementBounds2D getBounds = matrix => matrix.HasValue ? bounds.GetTransformedBounds(matrix.Value) : bounds;
			Vector2 tileOrigin, tileSize;
			if (!this.GetTile(getBounds, null, this.Direction, 1.0, 1.0, image.SourceSize, out tileOrigin, out tileSize))
				return null;
			var fragment = new ImageBrushFragmentWpf2D(0u, (DeviceImageResource<Wpf2D.DeviceImageWpf2D>)image.GetPreviewDeviceImage(),
				image.SourceSize, this.Alpha / 255.0, this.TileType, tileOrigin, tileSize, this.Direction);
			return fragment.CreatePreviewBrush(model);
		}

		/// <summary>
		/// 要素の座標系を変えたとき、画像が面に付いて動くように、向き、原点と実寸の大きさを直します。
		/// </summary>
		public override void ChangeCoordinateSystem2D(OperationElementModifier modifier, CoordinateSystem2D coordinateSystem)
		{
			base.ChangeCoordinateSystem2D(modifier, coordinateSystem);
			Matrix2D? matrix = this.GetChangeCoordinateSysetemMatrix(modifier, coordinateSystem);
			double rotate = 0.0, scaleX = 0.0, scaleY = 0.0;
			this.GetParameters2D(matrix, ref rotate, ref scaleX, ref scaleY);
			if (this.OriginUnits == MaterialUnits.World && matrix.HasValue)
			{
				Vector2 newOrigin = this.Origin;
				newOrigin.TransformPoint(matrix.Value);
				this.Origin = newOrigin;
			}
			if (this.SizeUnits == MaterialUnits.World)
				this.Size *= System.Math.Abs(scaleY);
			this.Direction += rotate;
		}

		/// <inheritdoc/>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			if (this.IsWorldScale)
				element.SetAttribute("IsWorldScale", "true");
			element.SetAttribute("ImageKey", this.ImageKey.ToString(CultureInfo.InvariantCulture));
			if (this.Alpha != 255)
				element.SetAttribute("Alpha", this.Alpha.ToString(CultureInfo.InvariantCulture));
			if (this.SizeUnits != MaterialUnits.Relative)
				element.SetAttribute("SizeUnits", this.SizeUnits.ToString());
			if (this.SizeBase != TextureMaterialSizeBase.None)
				element.SetAttribute("SizeBase", this.SizeBase.ToString());
			element.SetAttribute("Size", this.Size.ToString());
			if (this.TileType != TextureTileType.Tile)
				element.SetAttribute("TileType", this.TileType.ToString());
			if (this.Direction != 0)
				element.SetAttribute("Direction", AngleType.ToString(this.Direction));
			if (this.OriginUnits != MaterialUnits.Relative)
				element.SetAttribute("OriginUnits", this.OriginUnits.ToString());
			if (this.Origin.X != 0 || this.Origin.Y != 0)
				element.SetAttribute("Origin", this.Origin.ToString());
		}

		/// <inheritdoc/>
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			var initial = new TextureMaterial();
			this.IsWorldScale = initial.IsWorldScale;
			this.ImageKey = initial.ImageKey;
			this.Alpha = initial.Alpha;
			this.SizeUnits = initial.SizeUnits;
			this.SizeBase = initial.SizeBase;
			this.Size = initial.Size;
			this.TileType = initial.TileType;
			this.Direction = initial.Direction;
			this.OriginUnits = initial.OriginUnits;
			this.Origin = initial.Origin;

			foreach (XmlAttribute attribute in element.Attributes)
			{
				string value = attribute.Value;
				switch (attribute.Name)
				{
					case "IsWorldScale":
						bool flag;
						if (bool.TryParse(value, out flag))
							this.IsWorldScale = flag;
						break;
					case "ImageKey":
						uint key;
						if (uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out key))
							this.ImageKey = key;
						break;
					case "Alpha":
						byte alphaValue;
						if (byte.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out alphaValue))
							this.Alpha = alphaValue;
						break;
					case "SizeUnits":
						MaterialUnits units;
						if (Enum.TryParse(value, out units))
							this.SizeUnits = units;
						break;
					case "SizeBase":
						TextureMaterialSizeBase sizeBaseValue;
						if (Enum.TryParse(value, out sizeBaseValue))
							this.SizeBase = sizeBaseValue;
						break;
					case "Size":
						Vector2 sizeValue;
						if (Vector2.TryParse(value, out sizeValue))
							this.Size = sizeValue;
						break;
					case "TileType":
						TextureTileType tile;
						if (Enum.TryParse(value, out tile))
							this.TileType = tile;
						break;
					case "Direction":
						double angle;
						if (AngleType.TryParse(value, out angle))
							this.Direction = angle;
						break;
					case "OriginUnits":
						MaterialUnits originUnitsValue;
						if (Enum.TryParse(value, out originUnitsValue))
							this.OriginUnits = originUnitsValue;
						break;
					case "Origin":
						Vector2 originValue;
						if (Vector2.TryParse(value, out originValue))
							this.Origin = originValue;
						break;
				}
			}
		}

		/// <inheritdoc/>
		protected override bool Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.MemberwiseClone());
			return true;
		}

		/// <inheritdoc/>
		protected override bool Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			var saved = (TextureMaterial)data[index++];
			this.IsWorldScale = saved.IsWorldScale;
			this.ImageKey = saved.ImageKey;
			this.Alpha = saved.Alpha;
			this.SizeUnits = saved.SizeUnits;
			this.SizeBase = saved.SizeBase;
			this.Size = saved.Size;
			this.TileType = saved.TileType;
			this.Direction = saved.Direction;
			this.OriginUnits = saved.OriginUnits;
			this.Origin = saved.Origin;
			return true;
		}

		/// <inheritdoc/>
		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("(IsWorldScale, ImageKey, Alpha)\n{0}, {1}, {2}", this.IsWorldScale, this.ImageKey, this.Alpha);
			documentator.AddParagraph("(SizeUnits, SizeBase, Size)\n{0}, {1}, {2}", this.SizeUnits, this.SizeBase, this.Size);
			documentator.AddParagraph("(TileType, Direction)\n{0}, {1}", this.TileType, AngleType.ToString(this.Direction));
			documentator.AddParagraph("(OriginUnits, Origin)\n{0}, {1}", this.OriginUnits, this.Origin);
		}
	}
}
