namespace CyteNo.TrendX.VisualModel
{
	using System.Diagnostics;

	/// <summary>
	/// 処理にかかった時間を測り、止めたときにデバッグ出力へ名前とともに書きます。
	/// </summary>
	public sealed class TimeLogger
	{
		private readonly string name;
		private readonly Stopwatch stopwatch = new Stopwatch();

		/// <summary>測る処理の名前を指定して初期化します。</summary>
		public TimeLogger(string name)
		{
			this.name = name;
		}

		/// <summary>測り始めます。</summary>
		public void Start()
		{
			this.stopwatch.Start();
		}

		/// <summary>測るのを止め、測った時間を書きます。</summary>
		public void Stop()
		{
			this.stopwatch.Stop();
			Debug.WriteLine(string.Format("{0}: {1} ms", this.name, this.stopwatch.Elapsed.TotalMilliseconds));
		}
	}
}
