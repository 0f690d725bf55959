using System.Diagnostics;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// 一定の時間が過ぎるたびに知らせる時計を表します。描画を区切ってほかの処理に時間を譲るために使います。
	/// </summary>
	public sealed class IntervalTimeChecker
	{
		readonly long interval;
		readonly Stopwatch stopwatch = Stopwatch.StartNew();

		/// <summary>間隔を指定して、新しいインスタンスを初期化します。時間は初期化したときから数えます。</summary>
		/// <param name="interval">間隔（ミリ秒）。</param>
		public IntervalTimeChecker(int interval)
		{
			this.interval = interval;
		}

		/// <summary>間隔の時間が過ぎたかどうかを調べます。過ぎていれば、次の間隔をここから数えます。</summary>
		/// <returns>前に知らせたとき（または <see cref="Reset"/> のとき）から間隔の時間が過ぎていれば <see langword="true"/>。</returns>
		public bool Triggers()
		{
			if (this.stopwatch.ElapsedMilliseconds < this.interval)
				return false;

			this.stopwatch.Restart();
			return true;
		}

		/// <summary>時間を今から数え直します。</summary>
		public void Reset()
		{
			this.stopwatch.Restart();
		}
	}
}
