namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// システムが描く (選択や入力中の表示など) 一色のマテリアルです。描画先は色でそのまま塗り、ブラシは作りません。
	/// </summary>
	public class SystemSolidMaterial : Material
	{
		/// <summary>灰色のマテリアルを初期化します。</summary>
		public SystemSolidMaterial()
			: this(0xff808080)
		{
		}

		/// <summary>指定した色のマテリアルを初期化します。</summary>
		/// <param name="color">色 (0xAARRGGBB)。</param>
		public SystemSolidMaterial(uint color)
			: this(true, color)
		{
		}

		/// <summary>派生クラスで、システムのものか利用者のものかと色を指定してマテリアルを初期化します。</summary>
		/// <param name="isSystem">システムが描くためのマテリアルのとき true。</param>
		/// <param name="color">色 (0xAARRGGBB)。</param>
		protected SystemSolidMaterial(bool isSystem, uint color)
			: base(isSystem, true, null)
		{
			this.Color = color;
		}

		/// <summary>色 (0xAARRGGBB) を取得または設定します。</summary>
		public uint Color { get; set; }

		/// <summary>同じ色のマテリアルを作ります。</summary>
		public override Material Clone()
		{
			return new SystemSolidMaterial(this.Color) { FrameIsVisible = this.FrameIsVisible, Feel = this.Feel != null ? this.Feel.Clone() : null };
		}

		/// <summary>ブラシは作りません。描画先が <see cref="Color"/> でそのまま塗ります。</summary>
		public override ElementBrush CreateBrush(ElementBrushParameter parameter)
		{
			return null;
		}

		/// <summary>色が不透明 (アルファが 0xFF) なら不透明、そうでなければ透けるものとして描きます。</summary>
		public override MaterialDrawCondition3D GetDrawCondition3D()
		{
			bool opaque = (this.Color & 0xFF000000) == 0xFF000000;
			return new MaterialDrawCondition3D(opaque, !opaque);
		}

		/// <summary>色で塗る見本のブラシを作ります。</summary>
		public override ElementPreviewBrush CreatePreviewBrush(Model model, System.Windows.Size size)
		{
			return new ElementPreviewBrush(new System.Windows.Media.SolidColorBrush(ColorType.ArgbToColor(this.Color)));
		}

		/// <summary>色を保存します。</summary>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			element.SetAttribute("color", this.Color.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>色を読み込みます。属性がなければ灰色です。</summary>
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			uint color;
			this.Color = uint.TryParse(element.GetAttribute("color"), NumberStyles.None, CultureInfo.InvariantCulture, out color) ? color : 0xff808080;
		}

		/// <summary>元に戻すために色を記録します。</summary>
		protected override bool Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.Add(this.Color);
			return true;
		}

		/// <summary>記録した色に戻します。</summary>
		protected override bool Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			this.Color = (uint)data[index++];
			return true;
		}

		/// <summary>デバッグ用の文書に色を書き出します。</summary>
		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("Color", ColorType.ArgbToString(this.Color));
		}
	}
}
