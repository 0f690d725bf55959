/*
 * WPF element that draws the shape of a MarkerType as its one GeometryViewbox child, stroked with
 * the element's Foreground. The viewbox is created in OnInitialized, and each later MarkerType
 * change resets its geometry, data size, offsets and fill through UpdateMarkerViewBox. Measure and
 * arrange pass through to the viewbox, so the element takes the viewbox's desired size and gives
 * it the whole final area.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// マーカーの種類を表示するイメージです。
	/// </summary>
	internal class MarkerTypeImage : FrameworkElement
	{
		/// <summary>
		/// Null until OnInitialized runs; every member that touches it checks for null first.
		/// </summary>
		private GeometryViewbox viewBox;

		#region コンストラクタ public MarkerTypeImage()
		/// <summary>
		/// 新しいインスタンスを生成します。
		/// </summary>
		public MarkerTypeImage()
		{
		}
		#endregion

		#region プロパティ public MarkerType MarkerType { get; set; }
		/// <summary>
		/// DependencyProperty として、マーカーの種類を取得または設定します。
		/// </summary>
		public MarkerType MarkerType
		{
			get { return (MarkerType)this.GetValue(MarkerTypeProperty); }
			set { this.SetValue(MarkerTypeProperty, value); }
		}

		/// <summary>
		/// DependencyProperty としての、マーカーの種類を扱う <see cref="DependencyProperty"/>
		/// です。
		/// </summary>
		public static readonly DependencyProperty MarkerTypeProperty
			= DependencyProperty.Register("MarkerType",
				typeof(MarkerType),
				typeof(MarkerTypeImage),
				new UIPropertyMetadata(MarkerType.Dot, MarkerTypePropertyChanged));

		/// <summary>
		/// <see cref="MarkerType"/> プロパティ値が変更された時の処理を行います。
		/// </summary>
		private static void MarkerTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MarkerTypeImage _this = (MarkerTypeImage)d;
			_this.UpdateMarkerViewBox();
		}

		/// <summary>
		/// マーカー表示用の ViewBox の描画データを設定します。
		/// </summary>
		private void UpdateMarkerViewBox()
		{
			// MarkerType may be set before the viewbox exists. That value is applied by the call
			// at the end of OnInitialized.
			if (this.viewBox == null) return;
			this.viewBox.Data = MarkerUtility.GetGeometry(this.MarkerType);
			if (this.MarkerType != MarkerType.Dot)
			{
				// Non-dot markers get a 1 by 1 data size with offsets of 0.5. Any fill binding
				// left from the dot case is cleared, so the fill returns to its default value.
				this.viewBox.CustomDataSize = new Size(1, 1);
				this.viewBox.CustomDataOffsetX = 0.5;
				this.viewBox.CustomDataOffsetY = 0.5;
				this.viewBox.ClearValue(GeometryViewbox.FillProperty);
			}
			else
			{
				// A dot gets a 4 by 4 data size with offsets of 2.5. Its Fill is bound to the
				// viewbox's own Stroke, which follows Foreground, so the dot is filled in the
				// marker colour.
				this.viewBox.CustomDataSize = new Size(4, 4);
				this.viewBox.CustomDataOffsetX = 2.5;
				this.viewBox.CustomDataOffsetY = 2.5;
				Binding b = new Binding();
				b.Path = new PropertyPath(GeometryViewbox.StrokeProperty);
				b.Source = this.viewBox;
				this.viewBox.SetBinding(GeometryViewbox.FillProperty, b);
			}
		}
		#endregion

		#region プロパティ public Brush Foreground { get; set; }
		/// <summary>
		/// DependencyProperty として、マーカーの色を取得または設定します。
		/// </summary>
		public Brush Foreground
		{
			get { return (Brush)this.GetValue(ForegroundProperty); }
			set { this.SetValue(ForegroundProperty, value); }
		}
		/// <summary>
		/// DependencyProperty としての、マーカーの色を扱う <see cref="DependencyProperty"/>
		/// です。
		/// </summary>
		public static readonly DependencyProperty ForegroundProperty
			= Control.ForegroundProperty.AddOwner(typeof(MarkerTypeImage));
		#endregion


		#region メソッド protected override void OnInitialized(EventArgs e)
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			this.viewBox = new GeometryViewbox();
			this.viewBox.IsReverseScaleY = true;

			Binding b = new Binding();
			b.Source = this;
			b.Path = new PropertyPath(MarkerTypeImage.ForegroundProperty);
			// Stroke follows Foreground here, so a Foreground change recolours the outline, and a
			// dot's fill as well.
			this.viewBox.SetBinding(GeometryViewbox.StrokeProperty, b);

			// Registering it as a visual child, together with the VisualChildrenCount and
			// GetVisualChild overrides, makes WPF render it. The following update applies any
			// MarkerType set before initialization.
			this.AddVisualChild(this.viewBox);
			this.UpdateMarkerViewBox();
		}
		protected override int VisualChildrenCount
		{
			get { return (this.viewBox != null) ? 1 : 0; }
		}
		protected override Visual GetVisualChild(int index)
		{
			if (index == 0 && this.viewBox != null) return this.viewBox;
			// Thrown for any index other than 0, and for every index before the viewbox exists.
			throw new ArgumentOutOfRangeException();
		}
		#endregion

		#region # protected override Size MeasureOverride(Size availableSize)
		/// <summary>
		/// マーカーアイコンの表示領域を計算します。
		/// </summary>
		/// <param name="availableSize">レイアウトで使用可能なサイズ。</param>
		/// <returns>このオブジェクトの推奨サイズ。</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (this.viewBox != null)
			{
				// The viewbox gets the full available size, and its desired size becomes this
				// element's own.
				viewBox.Measure(availableSize);
				return this.viewBox.DesiredSize;
			}
			return base.MeasureOverride(availableSize);
		}
		#endregion

		#region # protected override Size ArrangeOverride(Size finalSize)
		/// <summary>
		/// マーカーアイコンの表示領域をレイアウトします。
		/// </summary>
		/// <param name="finalSize">親オブジェクト内にこのオブジェクトを配置するために使用する領域のサイズ。</param>
		/// <returns>オブジェクトをレイアウトする際に使用した実際のサイズ。</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (this.viewBox != null)
			{
				this.viewBox.Arrange(new Rect(new Point(0, 0), finalSize));
				return finalSize;
			}
			return base.ArrangeOverride(finalSize);
		}
		#endregion
	}
}
