using System;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドの入力位置を、利用者が数値で修正する機能の基本クラスを表します。
	/// </summary>
	/// <remarks>
	/// <see cref="Act"/> が修正を始め、派生クラスの <see cref="OnAct"/> が利用者から値を受け取ります。
	/// 修正の途中では <see cref="UpdateCursor"/> が <see cref="Position"/> をカーソル位置（<see cref="CursorPosition"/>）にして
	/// コマンドへ入力位置の変化を知らせ、<see cref="ClearCursor"/> がカーソル位置を外します。
	/// </remarks>
	public abstract class Corrector
	{
		CommandManager manager;
		bool showsCursor;

		/// <summary>修正しているコマンドのコマンドマネージャを取得します。</summary>
		public CommandManager CommandManager
		{
			get { return this.manager; }
		}

		/// <summary>入力を受けているビューを取得します。</summary>
		public View View
		{
			get { return this.manager != null ? this.manager.ActiveView : null; }
		}

		/// <summary>コマンドが操作するモデルを取得します。</summary>
		public Model Model
		{
			get { return this.manager != null ? this.manager.Model : null; }
		}

		/// <summary>修正の方法を取得します。</summary>
		public CorrectionType Type { get; private set; }

		/// <summary>修正する入力位置が何のためのものかを取得または設定します。</summary>
		public CorrectionMode Mode { get; set; }

		/// <summary>相対位置の修正で入力できる値を取得または設定します。</summary>
		public CorrectionRelativeStyle RelativeStyle { get; set; }

		/// <summary>相対位置の基点（ワールド座標）を取得または設定します。</summary>
		public Vector3 BasePosition { get; set; }

		/// <summary>修正した入力位置（ワールド座標）を取得または設定します。</summary>
		public Vector3 Position { get; set; }

		/// <summary>前回入力された値（方法による座標か相対位置）を取得または設定します。ない場合は <see langword="null"/>。</summary>
		public Vector3? DefaultValue { get; set; }

		/// <summary>修正の途中でカーソルを置く位置を取得します。カーソルを置いていない場合は <see langword="null"/>。</summary>
		public Vector3? CursorPosition
		{
			get { return this.showsCursor ? this.Position : (Vector3?)null; }
		}

		/// <summary>コマンドの入力位置の修正を始めます。</summary>
		/// <param name="manager">修正するコマンドのコマンドマネージャ。</param>
		/// <param name="type">修正の方法。</param>
		/// <returns>修正の結果。</returns>
		public CorrectionResult Act(CommandManager manager, CorrectionType type)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");

			this.manager = manager;
			this.Type = type;
			try
			{
				return this.OnAct();
			}
			finally
			{
				this.showsCursor = false;
			}
		}

		/// <summary>カーソルを <see cref="Position"/> に置き、コマンドへ入力位置の変化を知らせます。</summary>
		public void UpdateCursor()
		{
			this.showsCursor = true;
			this.manager.UpdatePosition();
		}

		/// <summary>カーソルを外し、コマンドへ入力位置の変化を知らせます。</summary>
		public void ClearCursor()
		{
			this.showsCursor = false;
			this.manager.UpdatePosition();
		}

		/// <summary>派生クラスで、利用者から値を受け取って <see cref="Position"/> を修正します。</summary>
		/// <returns>修正の結果。</returns>
		protected abstract CorrectionResult OnAct();
	}
}
