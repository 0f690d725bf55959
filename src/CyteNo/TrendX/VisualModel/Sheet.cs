namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Xml;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// セクションの図面を印刷する用紙です。大きさは規格の大きさか数値 (ミリメートル) で決め、向きで縦横を決めます。
	/// </summary>
	public sealed class Sheet
	{
		/// <summary>初期の用紙 (A3 横、余白なし) を初期化します。</summary>
		public Sheet()
		{
			this.StandardSize = StandardSheetSize.A3;
			this.Orientation = SheetOrientation.Landscape;
			this.IsVisible = true;
		}

		/// <summary>規格の大きさを取得または設定します。Free なら <see cref="FreeSize"/> の大きさです。</summary>
		public StandardSheetSize StandardSize { get; set; }

		/// <summary>規格によらない用紙の大きさ (縦向きの幅と高さ、ミリメートル) を取得または設定します。</summary>
		public Vector2 FreeSize { get; set; }

		/// <summary>用紙の向きを取得または設定します。</summary>
		public SheetOrientation Orientation { get; set; }

		/// <summary>用紙の左下の位置 (セクションの座標) を取得または設定します。</summary>
		public Vector2 Origin { get; set; }

		/// <summary>左の余白 (ミリメートル) を取得または設定します。</summary>
		public double LeftMargin { get; set; }

		/// <summary>下の余白 (ミリメートル) を取得または設定します。</summary>
		public double BottomMargin { get; set; }

		/// <summary>右の余白 (ミリメートル) を取得または設定します。</summary>
		public double RightMargin { get; set; }

		/// <summary>上の余白 (ミリメートル) を取得または設定します。</summary>
		public double TopMargin { get; set; }

		/// <summary>用紙をビューに表示するかどうかを取得または設定します。</summary>
		public bool IsVisible { get; set; }

		/// <summary>用紙の外の要素を描かない (用紙で切り取る) かどうかを取得または設定します。</summary>
		public bool Clips { get; set; }

		/// <summary>向きを考えた用紙の幅と高さ (ミリメートル) を取得します。</summary>
		public Vector2 Size
		{
			get { return GetSheetSize(this.StandardSize, this.FreeSize, this.Orientation); }
		}

		/// <summary>用紙の範囲 (セクションの座標、<see cref="Origin"/> から <see cref="Size"/>) を取得します。</summary>
		public Rect2D ContentSheetRect
		{
			get { return new Rect2D(this.Origin, this.Size); }
		}

		/// <summary>用紙の範囲から余白を除いた、印刷する範囲を取得します。</summary>
		public Rect2D ContentPrintRect
		{
			get
			{
				Vector2 size = this.Size;
				var origin = new Vector2(this.Origin.X + this.LeftMargin, this.Origin.Y + this.BottomMargin);
				var printSize = new Vector2(System.Math.Max(0, size.X - this.LeftMargin - this.RightMargin), System.Math.Max(0, size.Y - this.BottomMargin - this.TopMargin));
				return new Rect2D(origin, printSize);
			}
		}

		/// <summary>規格の用紙の大きさ (自由な大きさを除く) の一覧を取得します。</summary>
		public static StandardSheetSize[] StandardSizeTable
		{
			get
			{
				return new[] {
					StandardSheetSize.A0, StandardSheetSize.A1, StandardSheetSize.A2, StandardSheetSize.A3, StandardSheetSize.A4, StandardSheetSize.A5,
					StandardSheetSize.B0, StandardSheetSize.B1, StandardSheetSize.B2, StandardSheetSize.B3, StandardSheetSize.B4, StandardSheetSize.B5,
				};
			}
		}

		/// <summary>用紙の規格の名前 (A 判は ISO、B 判は JIS) を取得します。自由な大きさでは Unknown。</summary>
		public System.Printing.PageMediaSizeName MediaSizeName
		{
			get
			{
				switch (this.StandardSize) {
					case StandardSheetSize.A0: return System.Printing.PageMediaSizeName.ISOA0;
					case StandardSheetSize.A1: return System.Printing.PageMediaSizeName.ISOA1;
					case StandardSheetSize.A2: return System.Printing.PageMediaSizeName.ISOA2;
					case StandardSheetSize.A3: return System.Printing.PageMediaSizeName.ISOA3;
					case StandardSheetSize.A4: return System.Printing.PageMediaSizeName.ISOA4;
					case StandardSheetSize.A5: return System.Printing.PageMediaSizeName.ISOA5;
					case StandardSheetSize.B0: return System.Printing.PageMediaSizeName.JISB0;
					case StandardSheetSize.B1: return System.Printing.PageMediaSizeName.JISB1;
					case StandardSheetSize.B2: return System.Printing.PageMediaSizeName.JISB2;
					case StandardSheetSize.B3: return System.Printing.PageMediaSizeName.JISB3;
					case StandardSheetSize.B4: return System.Printing.PageMediaSizeName.JISB4;
					case StandardSheetSize.B5: return System.Printing.PageMediaSizeName.JISB5;
					default: return System.Printing.PageMediaSizeName.Unknown;
				}
			}
		}

		/// <summary>用紙の大きさ (mm) を、プリンターが呼ぶ縦長の向きで取得します。</summary>
		public Vector2 MediaSize
		{
			get
			{
				Vector2 size = this.Size;
				return size.X <= size.Y ? size : new Vector2(size.Y, size.X);
			}
		}

		/// <summary>用紙の大きさ (mm) を、用紙の向きのまま取得します。</summary>
		public Vector2 MediaSheetSize
		{
			get { return this.Size; }
		}

		/// <summary>用紙の上で、余白を除いて印刷する範囲 (mm、用紙の左下が原点) を取得します。</summary>
		public Rect2D MediaPrintRect
		{
			get
			{
				Rect2D content = this.ContentPrintRect;
				return new Rect2D(content.Origin - this.Origin, content.Size);
			}
		}

		/// <summary>用紙の大きさを変えずに、用紙の中心が指定した範囲 (用紙の座標) の中心に来るように用紙を置きます。</summary>
		public void FitContent(Rect2D contentRect)
		{
			Vector2 size = this.Size;
			Vector2 center = contentRect.Origin + contentRect.Size / 2.0;
			this.Origin = new Vector2(center.X - size.X / 2.0, center.Y - size.Y / 2.0);
		}

		/// <summary>同じ設定の用紙を作ります。</summary>
		public Sheet Clone()
		{
			return (Sheet)this.MemberwiseClone();
		}

		/// <summary>用紙の設定を、セクションの XML 要素の "sheet" で始まる属性に保存します。既定の値は書きません。</summary>
		internal void Store(XmlElement element)
		{
			var initial = new Sheet();
			if (this.StandardSize != initial.StandardSize)
				element.SetAttribute("sheetSize", this.StandardSize.ToString());
			if (this.FreeSize != initial.FreeSize)
				element.SetAttribute("sheetFreeSize", this.FreeSize.ToString());
			if (this.Orientation != initial.Orientation)
				element.SetAttribute("sheetOrientation", this.Orientation.ToString());
			if (this.Origin != initial.Origin)
				element.SetAttribute("sheetOrigin", this.Origin.ToString());
			if (this.LeftMargin != 0 || this.BottomMargin != 0 || this.RightMargin != 0 || this.TopMargin != 0)
				element.SetAttribute("sheetMargins", DoubleCollectionType.ToString(new[] { this.LeftMargin, this.BottomMargin, this.RightMargin, this.TopMargin }));
			if (!this.IsVisible)
				element.SetAttribute("sheetVisible", "false");
			if (this.Clips)
				element.SetAttribute("sheetClips", "true");
		}

		/// <summary>用紙の設定を XML 要素の属性から読み込みます。属性のない値は初期の値です。</summary>
		internal void Load(XmlElement element)
		{
			StandardSheetSize standardSize;
			SheetOrientation orientation;
			Vector2 vector;
			double[] margins;
			if (Enum.TryParse(element.GetAttribute("sheetSize"), out standardSize))
				this.StandardSize = standardSize;
			if (Vector2.TryParse(element.GetAttribute("sheetFreeSize"), out vector))
				this.FreeSize = vector;
			if (Enum.TryParse(element.GetAttribute("sheetOrientation"), out orientation))
				this.Orientation = orientation;
			if (Vector2.TryParse(element.GetAttribute("sheetOrigin"), out vector))
				this.Origin = vector;
			if (DoubleCollectionType.TryParse(element.GetAttribute("sheetMargins"), null, 4, out margins)) {
				this.LeftMargin = margins[0];
				this.BottomMargin = margins[1];
				this.RightMargin = margins[2];
				this.TopMargin = margins[3];
			}
			this.IsVisible = element.GetAttribute("sheetVisible") != "false";
			this.Clips = element.GetAttribute("sheetClips") == "true";
		}

		/// <summary>
		/// 規格の大きさ (Free なら数値の大きさ) と向きから、用紙の幅と高さ (ミリメートル) を返します。
		/// 横向きでは長い辺が幅、縦向きでは高さです。
		/// </summary>
		public static Vector2 GetSheetSize(StandardSheetSize standardSize, Vector2 freeSize, SheetOrientation orientation)
		{
			Vector2 size;
			switch (standardSize) {
				case StandardSheetSize.Free:
					return freeSize;
				case StandardSheetSize.A0: size = new Vector2(841, 1189); break;
				case StandardSheetSize.A1: size = new Vector2(594, 841); break;
				case StandardSheetSize.A2: size = new Vector2(420, 594); break;
				case StandardSheetSize.A3: size = new Vector2(297, 420); break;
				case StandardSheetSize.A4: size = new Vector2(210, 297); break;
				case StandardSheetSize.A5: size = new Vector2(148, 210); break;
				case StandardSheetSize.B0: size = new Vector2(1030, 1456); break;
				case StandardSheetSize.B1: size = new Vector2(728, 1030); break;
				case StandardSheetSize.B2: size = new Vector2(515, 728); break;
				case StandardSheetSize.B3: size = new Vector2(364, 515); break;
				case StandardSheetSize.B4: size = new Vector2(257, 364); break;
				case StandardSheetSize.B5: size = new Vector2(182, 257); break;
				default:
					throw new ArgumentOutOfRangeException("standardSize");
			}
			return orientation == SheetOrientation.Landscape ? new Vector2(size.Y, size.X) : size;
		}
	}
}
