using System.Windows;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// ウィンドウを扱う補助機能を提供します。
	/// </summary>
	public static class WindowUtility
	{
		/// <summary>ビジュアルを表示しているウィンドウを取得します。ダイアログの持ち主に使います。</summary>
		/// <param name="visual">ウィンドウの中のビジュアル。</param>
		/// <returns>ウィンドウ。ビジュアルがウィンドウの中にない場合は <see langword="null"/>。</returns>
		public static Window GetWindowFromVisual(DependencyObject visual)
		{
			return visual != null ? Window.GetWindow(visual) : null;
		}
	}
}
