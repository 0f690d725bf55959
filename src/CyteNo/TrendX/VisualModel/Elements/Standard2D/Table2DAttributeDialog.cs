using System.Windows;
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using Grid = System.Windows.Controls.Grid;

	/// <summary>
	/// 表要素のセルの文字列を編集するダイアログです。セルごとに一つの入力欄を、表と同じ行と列に並べます。
	/// OK で閉じると、入力した文字列が表要素のセルに書き込まれます。
	/// </summary>
	public class Table2DAttributeDialog : Window
	{
		private readonly Table2DElement element;
		private readonly TextBox[,] textBoxes;

		/// <summary>
		/// 編集する表要素とそのモデルを指定して初期化します。
		/// </summary>
		/// <param name="element">編集する表要素。OK で閉じたときにセルの文字列が書き換えられます。</param>
		/// <param name="model">表要素のモデル。</param>
		public Table2DAttributeDialog(Table2DElement element, Model model)
		{
			this.element = element;
			this.Title = "表";
			this.SizeToContent = SizeToContent.WidthAndHeight;
			this.ResizeMode = ResizeMode.NoResize;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			var cells = element.Cells;
			int columns = cells != null ? cells.GetLength(0) : 0;
			int rows = cells != null ? cells.GetLength(1) : 0;
			this.textBoxes = new TextBox[columns, rows];

			var grid = new Grid { Margin = new Thickness(8) };
			for (int x = 0; x < columns; x++)
				grid.ColumnDefinitions.Add(new ColumnDefinition());
			for (int y = 0; y <= rows; y++)
				grid.RowDefinitions.Add(new RowDefinition());
			for (int x = 0; x < columns; x++) {
				for (int y = 0; y < rows; y++) {
					var cell = cells[x, y];
					var textBox = new TextBox { Text = cell != null ? cell.Text : null, MinWidth = 60, Margin = new Thickness(2), AcceptsReturn = true };
					Grid.SetColumn(textBox, x);
					Grid.SetRow(textBox, y);
					grid.Children.Add(textBox);
					this.textBoxes[x, y] = textBox;
				}
			}

			var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
			var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(4, 0, 0, 0) };
			ok.Click += this.OkButton_Click;
			var cancel = new Button { Content = "キャンセル", IsCancel = true, MinWidth = 75, Margin = new Thickness(4, 0, 0, 0) };
			buttons.Children.Add(ok);
			buttons.Children.Add(cancel);
			Grid.SetRow(buttons, rows);
			Grid.SetColumnSpan(buttons, System.Math.Max(columns, 1));
			grid.Children.Add(buttons);
			this.Content = grid;
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			var cells = this.element.Cells;
			for (int x = 0; x < this.textBoxes.GetLength(0); x++) {
				for (int y = 0; y < this.textBoxes.GetLength(1); y++) {
					string text = this.textBoxes[x, y].Text;
					if (cells[x, y] == null)
						cells[x, y] = new Table2DCell();
					cells[x, y].Text = string.IsNullOrEmpty(text) ? null : text;
				}
			}
			this.element.DisposeResource(null, false);
			this.DialogResult = true;
		}
	}
}
