using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	/// <summary>
	/// GDI の描画先で使用される品質設定を表します。
	/// </summary>
	/// <remarks>
	/// 総合設定を変更すると、それに関連する個々の品質設定が変更されます。
	/// </remarks>
	public sealed class RenderQualityGdi2D
	{
		TotalRenderQualityGdi2D totalQuality;

		/// <summary><see cref="RenderQualityGdi2D"/> の新しいインスタンスを初期化します。</summary>
		internal RenderQualityGdi2D()
		{
			this.TotalQuality = TotalRenderQualityGdi2D.Normal;
		}

		/// <summary>線と塗りのアンチエイリアシングの種類を取得します。</summary>
		internal SmoothingMode SmoothingMode { get; private set; }

		/// <summary>文字のアンチエイリアシングの種類を取得します。</summary>
		internal TextRenderingHint TextRenderingHint { get; private set; }

		/// <summary>画像を拡大、縮小するときの補間の種類を取得します。</summary>
		public InterpolationMode InterpolationMode { get; private set; }

		/// <summary>線の端の形状を取得します。</summary>
		internal LineCap LineCap { get; private set; }

		/// <summary>線の角の形状を取得します。</summary>
		internal LineJoin LineJoin { get; private set; }

		/// <summary>画像を描画に使うときの、一辺の最大のピクセル数を取得します。</summary>
		public int TextureMaxSize { get; private set; }

		/// <summary>総合品質設定を取得または設定します。</summary>
		public TotalRenderQualityGdi2D TotalQuality
		{
			get { return this.totalQuality; }
			set
			{
				this.totalQuality = value;
				switch (value)
				{
					case TotalRenderQualityGdi2D.HighSpeed:
						this.SmoothingMode = SmoothingMode.HighSpeed;
						this.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
						this.InterpolationMode = InterpolationMode.NearestNeighbor;
						this.LineCap = LineCap.Flat;
						this.LineJoin = LineJoin.Bevel;
						this.TextureMaxSize = 1024;
						break;

					case TotalRenderQualityGdi2D.HighQuality:
						this.SmoothingMode = SmoothingMode.AntiAlias;
						this.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
						this.InterpolationMode = InterpolationMode.HighQualityBicubic;
						this.LineCap = LineCap.Round;
						this.LineJoin = LineJoin.Round;
						this.TextureMaxSize = 4096;
						break;

					// 名前のない値は標準の設定になります。
					default:
						this.SmoothingMode = SmoothingMode.AntiAlias;
						this.TextRenderingHint = TextRenderingHint.AntiAlias;
						this.InterpolationMode = InterpolationMode.NearestNeighbor;
						this.LineCap = LineCap.Triangle;
						this.LineJoin = LineJoin.Bevel;
						this.TextureMaxSize = 2048;
						break;
				}
			}
		}

		/// <summary>元の品質設定を写します。</summary>
		/// <param name="source">元の品質設定。</param>
		internal void CopyFrom(RenderQualityGdi2D source)
		{
			this.TotalQuality = source.TotalQuality;
		}

		/// <summary>アンチエイリアシングと補間の設定を <see cref="System.Drawing.Graphics"/> へ適用します。線の端と角はペンを作るときに使われます。</summary>
		/// <param name="graphics">設定を適用する描画面。</param>
		public void ApplyTo(System.Drawing.Graphics graphics)
		{
			graphics.SmoothingMode = this.SmoothingMode;
			graphics.TextRenderingHint = this.TextRenderingHint;
			graphics.InterpolationMode = this.InterpolationMode;
		}
	}
}
