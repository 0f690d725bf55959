using System;
using System.Xml;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 挿入する要素の共通の設定（レイヤーとペン）を表します。
	/// </summary>
	public sealed class ElementCommandParameter : CommandParameter
	{
		private uint layer;
		private LayerPurpose layerPurpose;
		private uint penColor;
		private uint penThickness;
		private uint penDashStyle;

		/// <summary>コマンドマネージャを指定して、新しい設定を初期化します。</summary>
		public ElementCommandParameter(CommandManager manager)
			: base(manager)
		{
		}

		/// <summary>新しい設定を初期化します。</summary>
		public ElementCommandParameter()
			: this(null)
		{
		}

		/// <summary>要素を挿入するレイヤーのキーを取得または設定します。</summary>
		public uint Layer
		{
			get { return this.layer; }
			set
			{
				if (this.layer == value) { return; }
				this.layer = value;
				this.RaiseChanged(nameof(Layer));
			}
		}

		/// <summary>レイヤーを選ぶときの用途を取得または設定します。</summary>
		public LayerPurpose LayerPurpose
		{
			get { return this.layerPurpose; }
			set
			{
				if (this.layerPurpose == value) { return; }
				this.layerPurpose = value;
				this.RaiseChanged(nameof(LayerPurpose));
			}
		}

		/// <summary>ペンの色の番号を取得または設定します。</summary>
		public uint PenColor
		{
			get { return this.penColor; }
			set
			{
				if (this.penColor == value) { return; }
				this.penColor = value;
				this.RaiseChanged(nameof(PenColor));
			}
		}

		/// <summary>ペンの太さの番号を取得または設定します。</summary>
		public uint PenThickness
		{
			get { return this.penThickness; }
			set
			{
				if (this.penThickness == value) { return; }
				this.penThickness = value;
				this.RaiseChanged(nameof(PenThickness));
			}
		}

		/// <summary>ペンの線種の番号を取得または設定します。</summary>
		public uint PenDashStyle
		{
			get { return this.penDashStyle; }
			set
			{
				if (this.penDashStyle == value) { return; }
				this.penDashStyle = value;
				this.RaiseChanged(nameof(PenDashStyle));
			}
		}

		/// <summary>
		/// この設定で要素を挿入できるかどうかを、利用者に知らせるメッセージで取得します。レイヤーがないか、表示されていないレイヤーには挿入できません。
		/// </summary>
		public StandardCommandErrorMessage ErrorMessage
		{
			get
			{
				var model = this.Manager != null ? this.Manager.Model : null;
				if (model == null)
					return StandardCommandErrorMessage.Success;

				var item = model.LayerMap[this.layer];
				if (item == null || !item.IsVisible)
					return StandardCommandErrorMessage.Restriction;
				return StandardCommandErrorMessage.Success;
			}
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			element.SetAttribute("layer", this.layer.ToString());
			element.SetAttribute("purpose", this.layerPurpose.ToString());
			element.SetAttribute("color", this.penColor.ToString());
			element.SetAttribute("thickness", this.penThickness.ToString());
			element.SetAttribute("dashstyle", this.penDashStyle.ToString());
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			var layerName = loader.GetAtomizedName("layer");
			var purposeName = loader.GetAtomizedName("purpose");
			var colorName = loader.GetAtomizedName("color");
			var thicknessName = loader.GetAtomizedName("thickness");
			var dashStyleName = loader.GetAtomizedName("dashstyle");
			foreach (XmlAttribute attribute in element.Attributes)
			{
				object name = attribute.Name;
				uint number;
				LayerPurpose purpose;
				if (name == purposeName && Enum.TryParse(attribute.Value, out purpose)) { this.LayerPurpose = purpose; }
				else if (!UInt32.TryParse(attribute.Value, out number)) { continue; }
				else if (name == layerName) { this.Layer = number; }
				else if (name == colorName) { this.PenColor = number; }
				else if (name == thicknessName) { this.PenThickness = number; }
				else if (name == dashStyleName) { this.PenDashStyle = number; }
			}
		}

		protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("Layer: {0} ({1})", this.layer, this.layerPurpose);
			documentator.AddParagraph("Pen: {0} {1} {2}", this.penColor, this.penThickness, this.penDashStyle);
		}
	}
}
