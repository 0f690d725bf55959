namespace CyteNo.TrendX.Framework.Interop
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>アンマネージメモリーを操作するメソッドを提供します。</summary>
	public static class InteropMemoryUtility
	{
		/// <summary>source から destination へ size バイトをコピーします。</summary>
		public static void Copy(IntPtr source, IntPtr destination, uint size)
		{
			var buffer = new byte[size];
			Marshal.Copy(source, buffer, 0, (int)size);
			Marshal.Copy(buffer, 0, destination, (int)size);
		}
	}
}
