using System;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// <see cref="View.CameraChanged"/> イベントのデータを表します。
	/// </summary>
	public sealed class CameraChangedEventArgs : EventArgs
	{
		readonly UpdateRenderContent content;

		/// <summary>再描画する内容を指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="content">再描画する内容。<see langword="null"/> ならすべて。</param>
		public CameraChangedEventArgs(UpdateRenderContent content)
		{
			this.content = content ?? UpdateRenderContent.All;
		}

		/// <summary>カメラの変化で再描画する内容を取得します。</summary>
		public UpdateRenderContent Content
		{
			get { return this.content; }
		}
	}
}
