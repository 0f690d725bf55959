namespace CyteNo.TrendX.Framework
{
	using System;

	/// <summary>
	/// 実行している Windows の版を調べる操作を提供します。Windows でなければ、どの版にも当たりません。
	/// </summary>
	public static class OperatingSystemUtility
	{
		/// <summary>Windows Vista（NT 6.0）以降かどうかを取得します。</summary>
		public static bool IsVistaOver
		{
			get { return IsWindowsAtLeast(new Version(6, 0)); }
		}

		/// <summary>Windows 7（NT 6.1）以降かどうかを取得します。</summary>
		public static bool IsWin7Over
		{
			get { return IsWindowsAtLeast(new Version(6, 1)); }
		}

		private static bool IsWindowsAtLeast(Version version)
		{
			OperatingSystem system = Environment.OSVersion;
			return system.Platform == PlatformID.Win32NT && system.Version >= version;
		}
	}
}
