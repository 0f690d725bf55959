namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// Draws <see cref="Data"/> scaled uniformly to fit the element, as a <see cref="Viewbox"/> would.
	/// The data's box is its bounds, or <see cref="CustomDataSize"/> after moving the data by
	/// (<see cref="CustomDataOffsetX"/>, <see cref="CustomDataOffsetY"/>); with <see cref="IsReverseScaleY"/>
	/// the y axis points up, as in the model. The outline is one pixel wide whatever the scale.
	/// </summary>
	public class GeometryViewbox : FrameworkElement
	{
		/// <summary>Identifies the <see cref="Data"/> dependency property.</summary>
		public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
			"Data", typeof(Geometry), typeof(GeometryViewbox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>Identifies the <see cref="Fill"/> dependency property.</summary>
		public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
			"Fill", typeof(Brush), typeof(GeometryViewbox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>Identifies the <see cref="Stroke"/> dependency property.</summary>
		public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
			"Stroke", typeof(Brush), typeof(GeometryViewbox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>Identifies the <see cref="CustomDataSize"/> dependency property.</summary>
		public static readonly DependencyProperty CustomDataSizeProperty = DependencyProperty.Register(
			"CustomDataSize", typeof(Size), typeof(GeometryViewbox),
			new FrameworkPropertyMetadata(Size.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>Identifies the <see cref="CustomDataOffsetX"/> dependency property.</summary>
		public static readonly DependencyProperty CustomDataOffsetXProperty = DependencyProperty.Register(
			"CustomDataOffsetX", typeof(double), typeof(GeometryViewbox), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>Identifies the <see cref="CustomDataOffsetY"/> dependency property.</summary>
		public static readonly DependencyProperty CustomDataOffsetYProperty = DependencyProperty.Register(
			"CustomDataOffsetY", typeof(double), typeof(GeometryViewbox), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>Identifies the <see cref="IsReverseScaleY"/> dependency property.</summary>
		public static readonly DependencyProperty IsReverseScaleYProperty = DependencyProperty.Register(
			"IsReverseScaleY", typeof(bool), typeof(GeometryViewbox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>Gets or sets the geometry drawn.</summary>
		public Geometry Data
		{
			get { return (Geometry)this.GetValue(DataProperty); }
			set { this.SetValue(DataProperty, value); }
		}

		/// <summary>Gets or sets the brush that fills the geometry.</summary>
		public Brush Fill
		{
			get { return (Brush)this.GetValue(FillProperty); }
			set { this.SetValue(FillProperty, value); }
		}

		/// <summary>Gets or sets the brush of the outline.</summary>
		public Brush Stroke
		{
			get { return (Brush)this.GetValue(StrokeProperty); }
			set { this.SetValue(StrokeProperty, value); }
		}

		/// <summary>Gets or sets the size of the data's box (empty: the bounds of the data).</summary>
		public Size CustomDataSize
		{
			get { return (Size)this.GetValue(CustomDataSizeProperty); }
			set { this.SetValue(CustomDataSizeProperty, value); }
		}

		/// <summary>Gets or sets how far the data is moved right into its box.</summary>
		public double CustomDataOffsetX
		{
			get { return (double)this.GetValue(CustomDataOffsetXProperty); }
			set { this.SetValue(CustomDataOffsetXProperty, value); }
		}

		/// <summary>Gets or sets how far the data is moved into its box along its y axis.</summary>
		public double CustomDataOffsetY
		{
			get { return (double)this.GetValue(CustomDataOffsetYProperty); }
			set { this.SetValue(CustomDataOffsetYProperty, value); }
		}

		/// <summary>Gets or sets whether the data's y axis points up.</summary>
		public bool IsReverseScaleY
		{
			get { return (bool)this.GetValue(IsReverseScaleYProperty); }
			set { this.SetValue(IsReverseScaleYProperty, value); }
		}

		/// <summary>
		/// Gets the data's box: where it lies in data units.
		/// </summary>
		private Rect DataBox
		{
			get
			{
				var size = this.CustomDataSize;
				if (!size.IsEmpty)
				{
					return new Rect(-this.CustomDataOffsetX, -this.CustomDataOffsetY, size.Width, size.Height);
				}
				return this.Data == null ? Rect.Empty : this.Data.Bounds;
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			var box = this.DataBox;
			if (box.IsEmpty)
			{
				return new Size(0.0, 0.0);
			}
			var scale = LayoutUtility.ComputeScaleFactor(availableSize, box.Size, Stretch.Uniform, StretchDirection.Both);
			return new Size(box.Width * scale.Width, box.Height * scale.Height);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			var box = this.DataBox;
			var data = this.Data;
			if (data == null || box.IsEmpty || box.Width <= 0.0 || box.Height <= 0.0)
			{
				return;
			}
			var scale = LayoutUtility.ComputeScaleFactor(this.RenderSize, box.Size, Stretch.Uniform, StretchDirection.Both).Width;
			if (scale <= 0.0)
			{
				return;
			}
			var matrix = Matrix.Identity;
			matrix.Translate(-box.X, -box.Y);
			if (this.IsReverseScaleY)
			{
				matrix.Scale(1.0, -1.0);
				matrix.Translate(0.0, box.Height);
			}
			matrix.Scale(scale, scale);
			matrix.Translate((this.RenderSize.Width - box.Width * scale) / 2.0, (this.RenderSize.Height - box.Height * scale) / 2.0);
			var stroke = this.Stroke;
			var pen = stroke == null ? null : new Pen(stroke, 1.0 / scale);
			drawingContext.PushTransform(new MatrixTransform(matrix));
			drawingContext.DrawGeometry(this.Fill, pen, data);
			drawingContext.Pop();
		}
	}
}
