using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI.View2D;
using CyteNo.TrendX.VisualModel.Elements2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Materials.Composes;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// DimensionReferencePenControl.xaml の相互作用ロジック
	/// </summary>
	public partial class DimensionReferencePenControl : UserControl
	{
		#region 依存関係プロパティ

		/// <summary>
		/// モデル<br/>
		/// Model
		/// </summary>
		public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
			"Model",
			typeof(Model),
			typeof(DimensionReferencePenControl),
			new UIPropertyMetadata(null, ModelPropertyChanged));
		/// <summary>
		/// 基準点ペン太さ<br/>
		/// Reference pen thickness
		/// </summary>
		public static readonly DependencyProperty ReferencePenThicknessProperty = DependencyProperty.Register(
			"ReferencePenThickness",
			typeof(uint?),
			typeof(DimensionReferencePenControl),
			new FrameworkPropertyMetadata(
				null,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		/// <summary>
		/// 基準点ペン線種<br/>
		/// Reference pen dash style
		/// </summary>
		public static readonly DependencyProperty ReferencePenDashStyleProperty = DependencyProperty.Register(
			"ReferencePenDashStyle",
			typeof(uint?),
			typeof(DimensionReferencePenControl),
			new FrameworkPropertyMetadata(
				null,
				FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		#endregion
		#region 依存関係プロパティ用イベントハンドラ

		/// <summary>
		/// モデルプロパティの変更時処理<br/>
		/// Perform on model attribute changed
		/// </summary>
		/// <param name="d">依存関係オブジェクト<br/>Dependency object</param>
		/// <param name="e">依存関係プロパティ変更時イベントハンドラデータ<br/>Dependency property changed event args</param>
		private static void ModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DimensionReferencePenControl self = (DimensionReferencePenControl)d;
			self.OnModelChanged((Model)e.NewValue, (Model)e.OldValue);
		}

		#endregion


		#region コンストラクタ

		/// <summary>
		/// コンストラクタ<br/>
		/// Constructor
		/// </summary>
		public DimensionReferencePenControl()
		{
			InitializeComponent();
		}

		#endregion

		#region モデルプロパティ

		/// <summary>
		/// モデル<br/>
		/// Model
		/// </summary>
		public Model Model
		{
			get { return (Model)GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}

		#region モデルプロパティ用処理

		/// <summary>
		/// モデル変更処理<br/>
		/// Processes on model changed
		/// </summary>
		/// <param name="newValue">新しい値<br/>New value</param>
		/// <param name="oldValue">古い値<br/>Old value</param>
		private void OnModelChanged(Model newValue, Model oldValue)
		{
			PenThicknessComboBox.UpdateContents(newValue);
			PenDashStyleComboBox.UpdateContents(newValue);
		}

		#endregion

		#endregion

		#region 基準点ペン太さプロパティ

		/// <summary>
		/// 基準点ペン太さ<br/>
		/// Reference pen thickness
		/// </summary>
		public uint? ReferencePenThickness
		{
			get { return (uint?)GetValue(ReferencePenThicknessProperty); }
			set { SetValue(ReferencePenThicknessProperty, value); }
		}

		#endregion

		#region 基準点ペン線種プロパティ

		/// <summary>
		/// 基準点ペン線種<br/>
		/// Reference pen dash style
		/// </summary>
		public uint? ReferencePenDashStyle
		{
			get { return (uint?)GetValue(ReferencePenDashStyleProperty); }
			set { SetValue(ReferencePenDashStyleProperty, value); }
		}

		#endregion
	}
}
