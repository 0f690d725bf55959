using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CyteNo.TrendX.VisualModel.TopologyObject;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// 線の端部の形状（<see cref="Base2D.TerminalType"/>）を図で選ぶコンボボックスです。
	/// </summary>
	/// <remarks>
	/// 選ばれた形状は <see cref="Selector.SelectedValue"/> です。終点の形状を選ぶコンボボックスには
	/// <see cref="IsEndTerminalProperty"/> を <see langword="true"/> にすると、図が終点の向きで描かれます（子の要素へ受け継がれます）。
	/// </remarks>
	public class TerminalTypeComboBox : ComboBox
	{
		/// <summary>終点の形状を選ぶかどうかを示す添付プロパティです。子の要素へ受け継がれます。</summary>
		public static readonly DependencyProperty IsEndTerminalProperty = DependencyProperty.RegisterAttached(
			"IsEndTerminal", typeof(bool), typeof(TerminalTypeComboBox),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>形状を並べたコンボボックスを初期化します。</summary>
		public TerminalTypeComboBox()
		{
			foreach (var type in TerminalTypePair.TerminalTypes)
				this.Items.Add(type);

			var image = new FrameworkElementFactory(typeof(TerminalTypeImage));
			image.SetBinding(TerminalTypeImage.TerminalTypeProperty, new Binding());
			image.SetValue(FrameworkElement.WidthProperty, 48.0);
			image.SetValue(FrameworkElement.HeightProperty, 16.0);
			image.SetBinding(BothTerminalTypeImage.ForegroundProperty, new Binding("Foreground") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ComboBox), 1) });
			this.ItemTemplate = new DataTemplate { VisualTree = image };
		}

		/// <summary>要素が終点の形状を選ぶかどうかを取得します。</summary>
		public static bool GetIsEndTerminal(DependencyObject element)
		{
			return (bool)element.GetValue(IsEndTerminalProperty);
		}

		/// <summary>要素が終点の形状を選ぶかどうかを設定します。</summary>
		public static void SetIsEndTerminal(DependencyObject element, bool value)
		{
			element.SetValue(IsEndTerminalProperty, value);
		}
	}
}
