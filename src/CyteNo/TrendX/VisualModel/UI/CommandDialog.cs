using System;
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// コマンドの実行中に、コマンドへの入力を受けるダイアログを表します。
	/// </summary>
	public class CommandDialog : WindowEx
	{
		readonly CommandManager manager;

		/// <summary>XAML のためにダイアログを初期化します。</summary>
		protected CommandDialog()
		{
		}

		/// <summary>コマンドマネージャを指定して、ダイアログを初期化します。</summary>
		/// <param name="manager">入力を受けるコマンドを実行しているコマンドマネージャ。</param>
		public CommandDialog(CommandManager manager)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");

			this.manager = manager;
			this.WindowStartupLocation = WindowStartupLocation.Manual;
		}

		/// <summary>入力を受けるコマンドを実行しているコマンドマネージャを取得します。</summary>
		public CommandManager Manager
		{
			get { return this.manager; }
		}

		/// <summary>
		/// ダイアログを既定の位置（入力を受けているビューの左上の角）に置きます。ビューが表示されていない場合は所有するウィンドウの中央に置きます。
		/// </summary>
		public void LocateAtHomePosition()
		{
			var view = this.manager != null ? this.manager.ActiveView : null;
			var control = view != null ? view.Control : null;
			var source = control != null ? PresentationSource.FromVisual(control) : null;
			if (source == null || source.CompositionTarget == null)
			{
				if (this.Owner != null)
				{
					this.Left = this.Owner.Left + (this.Owner.ActualWidth - this.ActualWidth) / 2;
					this.Top = this.Owner.Top + (this.Owner.ActualHeight - this.ActualHeight) / 2;
				}
				return;
			}

			Point device = control.PointToScreen(new Point(0, 0));
			Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
			Point position = fromDevice.Transform(device);
			this.Left = position.X;
			this.Top = position.Y;
		}
	}
}
