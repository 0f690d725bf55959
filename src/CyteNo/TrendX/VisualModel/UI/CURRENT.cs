namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// レイヤのリボンバーと画像のファイル ダイアログの文字列です。
	/// </summary>
	internal static class CURRENT
	{
		internal static class NATIVE
		{
			internal static class DISPLAY_VIS
			{
				internal static class REGION
				{
					public const string LAYER = "レイヤ";
				}

				internal static class DLG
				{
					internal static class IMAGEOPEN
					{
						public const string TITLE = "画像を開く";
						public const string FILTER = "画像ファイル|*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|すべてのファイル|*.*";
					}

					internal static class IMAGESAVE
					{
						public const string TITLE = "画像の保存";
						public const string FILTER = "PNG ファイル|*.png|ビットマップ ファイル|*.bmp|JPEG ファイル|*.jpg";
					}
				}
			}
		}
	}
}
