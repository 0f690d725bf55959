/*
 * Shows a material as stacked rectangles over a checkerboard that follows the active view's
 * background colour. Setup must run before Update, since the command manager it stores is the only
 * route to the model and view that Update reads. Setup paints the checkerboard once, using a brush
 * tiled from the current grid size. Update rebuilds the contents on each call: it adds one
 * rectangle per brush the material supplies, then puts a frame on the top rectangle unless the
 * material hides its frame.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// A control which displays a material's appearance
	/// </summary>
	public sealed partial class MaterialPreview
		: System.Windows.Controls.Grid
	{
		/// <summary>
		/// Stays null until Setup runs; the CommandManager, Model and View properties all read
		/// through this field.
		/// </summary>
		private CommandManager commandManager;

		#region Construction

		/// <summary>
		/// Instantiates a new MaterialPreview
		/// </summary>
		public MaterialPreview()
		{
			this.InitializeComponent();
		}

		#endregion // Construction

		#region Properties

		/// <see cref="BackgroundMeshSize" />
		public static readonly DependencyProperty BackgroundMeshSizeProperty =
		    DependencyProperty.Register("BackgroundMeshSize", typeof(double), typeof(MaterialPreview), new PropertyMetadata(25.0));

		/// <summary>
		/// Gets/sets the size of the squares of the background mesh
		/// </summary>
		public double BackgroundMeshSize
		{
			get { return (double)this.GetValue(BackgroundMeshSizeProperty); }
			set { this.SetValue(BackgroundMeshSizeProperty, value); }
		}

		/// <see cref="Padding" />
		public static readonly DependencyProperty PaddingProperty =
		    DependencyProperty.Register("Padding", typeof(double), typeof(MaterialPreview), new PropertyMetadata(5.0));

		/// <summary>
		/// Gets/sets the padding around the material's rectangular graphic
		/// </summary>
		public double Padding
		{
			get { return (double)this.GetValue(PaddingProperty); }
			set { this.SetValue(PaddingProperty, value); }
		}

		/// <see cref="FrameThickness" />
		public static readonly DependencyProperty FrameThicknessProperty =
		    DependencyProperty.Register("FrameThickness", typeof(double), typeof(MaterialPreview), new PropertyMetadata(2.0));

		/// <summary>
		/// Gets/sets the thickness of the frame around the rectangular graphic
		/// </summary>
		public double FrameThickness
		{
			get { return (double)this.GetValue(FrameThicknessProperty); }
			set { this.SetValue(FrameThicknessProperty, value); }
		}

		/// <see cref="MaterialScale" />
		public static readonly DependencyProperty MaterialScaleProperty =
			DependencyProperty.Register("MaterialScale", typeof(double), typeof(MaterialPreview), new PropertyMetadata(1.0));
		
		/// <summary>
		/// Gets/sets the scale factor of renders of materials
		/// </summary>
		public double MaterialScale
		{
			get { return (double)this.GetValue(MaterialScaleProperty); }
			set { this.SetValue(MaterialScaleProperty, value); }
		}
		
		#endregion // Properties

		#region Methods

		/// <summary>
		/// Initializes the surrounding of the preview
		/// </summary>
		public void Setup(CommandManager commandManager)
		{
			this.commandManager = commandManager;

			Background background = this.View.EnabledBackground;
			System.Windows.Media.Color color = background.Color;
			// Shifts brightness away from the base colour so the two checker colours differ: a V
			// of 0.2 becomes 0.5, and a V of 0.8 becomes 0.7.
			var hsvColor = HsvColor.FromColor(color);
			if (hsvColor.V < 0.5f)
				hsvColor.V += 0.3f;
			else
			{
				hsvColor.V -= 0.1f;
			}
			System.Windows.Media.Color alternateColor = hsvColor.ToColor();
			SolidColorBrush solidBrush = new SolidColorBrush(color);
			SolidColorBrush alternateBrush = new SolidColorBrush(alternateColor);

			double size = this.BackgroundMeshSize;
			// The first rectangle fills the whole tile, and the two quarters drawn over it make a
			// 2×2 checker; with the default size of 25, each quarter is 12.5 square.
			Rect first = new Rect(0, 0, size, size);
			Rect second = new Rect(0, 0, size / 2, size / 2);
			Rect third = new Rect(size / 2, size / 2, size / 2, size / 2);

			RectangleGeometry firstRectangle = new RectangleGeometry(first);
			RectangleGeometry secondRectangle = new RectangleGeometry(second);
			RectangleGeometry thirdRectangle = new RectangleGeometry(third);
			GeometryGroup secondAndThirdGroup = new GeometryGroup();
			secondAndThirdGroup.Children = new GeometryCollection(new RectangleGeometry[] { secondRectangle, thirdRectangle });

			GeometryDrawing firstDrawing = new GeometryDrawing(solidBrush, null, firstRectangle);
			GeometryDrawing secondDrawing = new GeometryDrawing(alternateBrush, null, secondAndThirdGroup);

			DrawingGroup drawingGroup = new DrawingGroup();
			drawingGroup.Children = new DrawingCollection(new GeometryDrawing[] { firstDrawing, secondDrawing });

			DrawingBrush checkerBrush = new DrawingBrush(drawingGroup);
			checkerBrush.TileMode = TileMode.Tile;
			checkerBrush.ViewboxUnits = BrushMappingMode.Absolute;
			checkerBrush.Viewbox = first;
			checkerBrush.ViewportUnits = BrushMappingMode.Absolute;
			// Offsets the tiling origin from the grid's centre; this uses the grid's size at the
			// moment Setup runs, so a grid that has not been laid out yet (size 0) puts the origin
			// at -size/4.
			checkerBrush.Viewport = new Rect(this.grid.ActualWidth / 2 - size / 4, this.grid.ActualHeight / 2 - size / 4, size, size);

			this.grid.Background = checkerBrush;
		}

		private CommandManager CommandManager
		{
			get { return this.commandManager; }
		}

		private Model Model
		{
			get { return this.CommandManager.Model; }
		}

		private View View
		{
			get { return this.CommandManager.ActiveView; }
		}

		/// <summary>
		/// Clears the preview
		/// </summary>
		public void Clear()
		{
			this.contents.Children.Clear();
		}

		private static System.Windows.Shapes.Rectangle CreateRectangle(Size size)
		{
			// Mirrors the shape vertically about the centre of the given size, so it is flipped in
			// place rather than moved.
			Transform rectTransform = new ScaleTransform(1, -1, size.Width / 2, size.Height / 2);

			System.Windows.Shapes.Rectangle shape = new System.Windows.Shapes.Rectangle();
			shape.RenderTransform = rectTransform;

			return shape;
		}

		/// <summary>
		/// Updates the preview to render the specified material
		/// </summary>
		/// <param name="material">The material to preview; this can be null</param>
		public void Update(Material material)
		{
			this.Clear();

			// A zero width or height means the panel has not been laid out, so there is nothing to
			// size the brushes against and the preview is left empty.
			System.Windows.Size size = new System.Windows.Size(this.contents.ActualWidth, this.contents.ActualHeight);
			if (size.Width == 0)
				return;
			if (size.Height == 0)
				return;

			System.Windows.Shapes.Rectangle previewRectangle = null;

			// A null material yields no brushes; it still reaches the frame step below, because
			// the frame-visibility check applies only to a non-null material.
			ElementPreviewBrush elementBrush = (material == null) ? null : material.CreatePreviewBrush(this.Model, size);
			if (elementBrush != null)
			{
				using (IEnumerator<System.Windows.Media.Brush> enumerator = elementBrush.Brushes.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Windows.Media.Brush brush = enumerator.Current;

						System.Windows.Shapes.Rectangle shape = CreateRectangle(size);
						shape.Fill = brush;
						this.contents.Children.Add(shape);

						// Each new shape goes on top of the earlier ones, so after the loop this
						// holds the topmost rectangle, which is the one that gets the frame.
						previewRectangle = shape;
					}
				}
			}

			// When the frame is hidden, only the brush layers stay; if the material gave no
			// brushes, the preview ends up empty.
			if (material != null && !material.FrameIsVisible)
				return;

			// With no brush layers, for example when the material is null, a bare rectangle is
			// added just to carry the frame.
			if (previewRectangle == null)
			{
				previewRectangle = CreateRectangle(size);
				this.contents.Children.Add(previewRectangle);
			}

			previewRectangle.StrokeThickness = this.FrameThickness;

			Background background = this.View.EnabledBackground;
			// Derives the frame colour from the view's current background, read again at each
			// update rather than at Setup.
			System.Windows.Media.Color color = background.RepelColor(background.Color);
			SolidColorBrush frameBrush = new SolidColorBrush(color);
			previewRectangle.Stroke = frameBrush;
		}

		#endregion // Methods
	}
}
