using System;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドマネージャの上で実行される、利用者の 1 つの操作（コマンド）を表します。
	/// </summary>
	/// <remarks>
	/// コマンドマネージャは、コマンドを始めるときと表示や設定が変わったときに <see cref="OnUpdateState"/> を、
	/// 入力位置が変わったときに <see cref="OnUpdatePosition"/> を、メッセージを受けたときに <see cref="OnProcessMessage"/> を呼び出します。
	/// 派生クラスは基底クラスの処理の後で <see cref="CommandState.MustReturn"/> を調べ、真なら処理を打ち切ります。
	/// コマンドはモデルへの変更を <see cref="Effect"/> を通して行います。
	/// </remarks>
	public abstract class Command
	{
		readonly CommandManager manager;
		readonly CommandState state;
		CommandEffect effect;

		/// <summary>コマンドマネージャと状態を指定して、新しいコマンドを初期化します。</summary>
		/// <param name="manager">コマンドを実行するコマンドマネージャ。</param>
		/// <param name="state">コマンドの状態。</param>
		protected Command(CommandManager manager, CommandState state)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");
			if (state == null)
				throw new ArgumentNullException("state");

			this.manager = manager;
			this.state = state;
		}

		/// <summary>コマンドを実行するコマンドマネージャを取得します。</summary>
		public CommandManager Manager
		{
			get { return this.manager; }
		}

		/// <summary>コマンドの状態を取得します。</summary>
		public CommandState State
		{
			get { return this.state; }
		}

		/// <summary>コマンドが操作するモデルを取得します。</summary>
		public Model Model
		{
			get { return this.manager.Model; }
		}

		/// <summary>入力を受けているビューを取得します。</summary>
		public View View
		{
			get { return this.manager.ActiveView; }
		}

		/// <summary>標準のコマンド補助機能を取得します。</summary>
		public CommandSupport Support
		{
			get { return this.manager.GetSupport<CommandSupport>(); }
		}

		/// <summary>コマンド補助機能を取得します。</summary>
		/// <typeparam name="T">補助機能の型。</typeparam>
		public T GetSupport<T>() where T : CommandSupportBase
		{
			return this.manager.GetSupport<T>();
		}

		/// <summary>コマンドを作った命令を取得します。命令から作られていない場合は <see langword="null"/>。</summary>
		public CommandFactory Factory { get; internal set; }

		/// <summary>コマンドを作った命令のパラメータを取得します。</summary>
		public object FactoryParameter { get; internal set; }

		/// <summary>コマンドがモデルへ変更を加えるための効果を取得します。</summary>
		public CommandEffect Effect
		{
			get
			{
				if (this.effect == null)
				{
					this.effect = this.CreateEffect();
					if (this.effect != null)
						this.effect.Attach(this);
				}
				return this.effect;
			}
		}

		/// <summary>派生クラスで、コマンドの効果を作成します。既定では効果を持ちません。</summary>
		protected virtual CommandEffect CreateEffect()
		{
			return null;
		}

		internal void UpdateState()
		{
			this.state.MustReturn = false;
			this.OnUpdateState();
		}

		internal void UpdatePosition()
		{
			this.state.MustReturn = false;
			this.OnUpdatePosition();
		}

		internal void ProcessMessage(CommandMessage message)
		{
			this.state.MustReturn = false;
			this.state.Message = message;
			try
			{
				this.OnProcessMessage();
			}
			finally
			{
				this.state.Message = CommandMessage.None;
			}
		}

		/// <summary>
		/// 表示や設定に合わせてコマンドの状態を更新します。既定では、入力を受ける断面を入力ビューの断面にします。
		/// </summary>
		protected virtual void OnUpdateState()
		{
			var view = this.View;
			this.state.InputSection = view != null ? view.SectionKey : null;
		}

		/// <summary>入力位置の変化を処理します。</summary>
		protected virtual void OnUpdatePosition()
		{
		}

		/// <summary>
		/// メッセージを処理します。既定では、取り消しとやり直しのメッセージで結果を取り消しにし、派生クラスの処理を打ち切らせます。
		/// </summary>
		protected virtual void OnProcessMessage()
		{
			switch (this.state.Message)
			{
				case CommandMessage.Cancel:
				case CommandMessage.Restart:
					this.state.Result = CommandResult.Cancel;
					this.state.MustReturn = true;
					break;
			}
		}
	}
}
