namespace CyteNo.TrendX.Framework
{
	using System;
	using System.Threading;

	/// <summary>
	/// <see cref="SpinLock"/>による排他処理を提供します。
	/// </summary>
	public static class LockUtility
	{
		/// <summary>
		/// ロックを取得して処理を実行し、終わればロックを解放します。
		/// </summary>
		public static void Lock(ref SpinLock spinLock, Action action)
		{
			bool taken = false;
			try
			{
				spinLock.Enter(ref taken);
				action();
			}
			finally
			{
				if (taken)
				{
					spinLock.Exit();
				}
			}
		}

		/// <summary>
		/// ロックを取得して処理を実行し、終わればロックを解放してその結果を返します。
		/// </summary>
		public static T Lock<T>(ref SpinLock spinLock, Func<T> function)
		{
			bool taken = false;
			try
			{
				spinLock.Enter(ref taken);
				return function();
			}
			finally
			{
				if (taken)
				{
					spinLock.Exit();
				}
			}
		}
	}
}
