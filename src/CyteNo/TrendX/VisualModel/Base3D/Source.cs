namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// 027 (Animation3D) が文書の名前を隠す文字列の表です。表の文字列は隠されたもので、ここでは何も
	/// 解かず、空の文字列を返します。
	/// </summary>
	internal static class Source
	{
		/// <summary>表の位置と長さと鍵で隠された文字列を返します。何も解かないので空の文字列です。</summary>
		internal static string c(int offset, int length, int key)
		{
			return string.Empty;
		}
	}
}
