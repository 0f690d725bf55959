using System.Windows;
using System.Windows.Markup;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI3D
{
	/// <summary>
	/// 3次元に共通の汎用ユーザーインタフェースの実装を公開します。
	/// </summary>
	public static class Standard3DGeneralUIs
	{
		#region GeneralElementの取得

		/// <summary>
		/// [書式]の汎用ユーザーインタフェースを表します。
		/// </summary>
        public static readonly GeneralElementUI Material = new GeneralElementUI("書式");
		
		#endregion
}
}
