using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// モデルに対するコマンドを実行し、コマンドへビューの入力とメッセージを送ります。
	/// </summary>
	/// <remarks>
	/// 一度に実行されるコマンドは 1 つ（<see cref="ActiveCommand"/>）です。コマンドの設定（<see cref="CommandParameter"/>）と
	/// 補助機能（<see cref="CommandSupportBase"/>）はマネージャごとに 1 つずつあり、コマンドと UI が共有します。
	/// </remarks>
	public class CommandManager
	{
		readonly Model model;
		readonly List<View> views = new List<View>();
		readonly List<CommandSupportBase> supports = new List<CommandSupportBase>();
		readonly Dictionary<Type, CommandParameter> parameters = new Dictionary<Type, CommandParameter>();
		View activeView;
		Command activeCommand;
		StandardCommandErrorMessage standardErrorMessage;
		bool cancelsOnResume;

		/// <summary>モデルを指定して、標準の補助機能を持つコマンドマネージャを初期化します。</summary>
		/// <param name="model">コマンドが操作するモデル。</param>
		public CommandManager(Model model)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			this.model = model;
			this.AddSupport(new CommandSupport());
		}

		#region イベント

		/// <summary>実行中のコマンドが変わったときに発生します。</summary>
		public event EventHandler ActiveCommandChanged;

		#endregion

		#region UI

		readonly Dictionary<string, CommandSet> commandSets = new Dictionary<string, CommandSet>();
		readonly RecentCommandList recentCommandList = new RecentCommandList(10);

		/// <summary>コマンドの UI を表示する場所を取得または設定します。<see langword="null"/> なら UI を表示しません。</summary>
		public ICommandUIOwner UIOwner { get; set; }

		/// <summary>名前で引けるコマンドの組を取得します。プログラムが組を登録します。</summary>
		public IDictionary<string, CommandSet> CommandSets
		{
			get { return this.commandSets; }
		}

		/// <summary>名前のコマンドの組を取得します。</summary>
		/// <param name="name">組の名前。</param>
		/// <returns>コマンドの組。ない場合は <see langword="null"/>。</returns>
		public CommandSet GetCommandSet(string name)
		{
			CommandSet set;
			return name != null && this.commandSets.TryGetValue(name, out set) ? set : null;
		}

		/// <summary>最近使った命令の一覧を取得します。</summary>
		public RecentCommandList RecentCommandList
		{
			get { return this.recentCommandList; }
		}

		/// <summary>要素からレイヤーを取る命令を取得または設定します。ない場合は <see langword="null"/>。</summary>
		public CommandFactory GetLayerFromElementCommandFactory { get; set; }

		/// <summary>要素から図形を取る命令を取得または設定します。ない場合は <see langword="null"/>。</summary>
		public CommandFactory GetFigureFromElementCommandFactory { get; set; }

		/// <summary>スナップの補助要素を挿入する命令を取得または設定します。ない場合は <see langword="null"/>。</summary>
		public CommandFactory InsertSnapAssistantCommandFactory { get; set; }

		/// <summary>入力位置を補正する補正器を取得または設定します。ない場合は <see langword="null"/>。</summary>
		public Corrector Corrector { get; set; }

		#endregion

		#region プロパティ

		/// <summary>コマンドが操作するモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>モデルの要素ブロック（コマンドのカーソルを描くブロックを含みます）を取得します。</summary>
		public ElementBlockCollection ElementBlocks
		{
			get { return this.model.ElementBlocks; }
		}

		/// <summary>このマネージャへ入力を送るビューを取得します。</summary>
		public IList<View> Views
		{
			get { return this.views.AsReadOnly(); }
		}

		/// <summary>入力を受けているビューを取得または設定します。</summary>
		public View ActiveView
		{
			get { return this.activeView; }
			set
			{
				if (this.activeView == value)
					return;
				if (value != null && !this.views.Contains(value))
					throw new ArgumentException("value");

				this.activeView = value;
				if (this.activeCommand != null)
					this.activeCommand.UpdateState();
			}
		}

		/// <summary>実行中のコマンドを取得します。</summary>
		public Command ActiveCommand
		{
			get { return this.activeCommand; }
		}

		/// <summary>利用者に知らせる標準のメッセージを取得または設定します。</summary>
		public StandardCommandErrorMessage StandardErrorMessage
		{
			get { return this.standardErrorMessage; }
			set
			{
				this.standardErrorMessage = value;
			}
		}

		#endregion

		#region ビュー

		internal void AttachView(View view)
		{
			if (view.Model != null && view.Model != this.model)
				throw new InvalidOperationException();
			if (!this.views.Contains(view))
				this.views.Add(view);
			if (this.activeView == null)
				this.activeView = view;
		}

		internal void DetachView(View view)
		{
			this.views.Remove(view);
			if (this.activeView == view)
				this.ActiveView = this.views.FirstOrDefault();
		}

		#endregion

		#region 補助機能と設定

		/// <summary>補助機能を加えます。</summary>
		/// <param name="support">加える補助機能。</param>
		public void AddSupport(CommandSupportBase support)
		{
			if (support == null)
				throw new ArgumentNullException("support");
			if (support.Manager != null)
				throw new InvalidOperationException();

			this.supports.Add(support);
			support.Attach(this);
		}

		/// <summary>補助機能を取得します。</summary>
		/// <typeparam name="T">補助機能の型。</typeparam>
		/// <returns>補助機能。加えられていない場合は <see langword="null"/>。</returns>
		public T GetSupport<T>() where T : CommandSupportBase
		{
			return this.supports.OfType<T>().FirstOrDefault();
		}

		/// <summary>型を指定して補助機能を取得します。</summary>
		/// <param name="type">補助機能の型（その型か派生した型の補助機能が見つかります）。</param>
		/// <returns>補助機能。加えられていない場合は <see langword="null"/>。</returns>
		public CommandSupportBase GetSupport(Type type)
		{
			if (type == null)
				return null;
			return this.supports.FirstOrDefault(support => type.IsInstanceOfType(support));
		}

		/// <summary>コマンドの設定を取得します。初めて求められたときに作成されます。</summary>
		/// <typeparam name="T">設定の型。</typeparam>
		public T GetParameter<T>() where T : CommandParameter
		{
			return (T)this.GetParameter(typeof(T));
		}

		/// <summary>コマンドの設定を型で取得します。初めて求められたときに作成されます。</summary>
		/// <param name="type">設定の型（<see cref="CommandParameter"/> の派生クラス）。</param>
		public CommandParameter GetParameter(Type type)
		{
			if (!typeof(CommandParameter).IsAssignableFrom(type))
				throw new ArgumentException("type");

			CommandParameter parameter;
			if (!this.parameters.TryGetValue(type, out parameter))
			{
				parameter = (CommandParameter)Activator.CreateInstance(type, new object[] { this });
				parameter.Manager = this;
				this.parameters.Add(type, parameter);
			}
			return parameter;
		}

		/// <summary>補助機能が示す、入力に使う 2D 座標系を求めます。</summary>
		/// <param name="usesCursorPosition">入力補正のカーソルの位置での座標系を求める場合は <see langword="true"/>、位置によらない座標系なら <see langword="false"/>。</param>
		/// <returns>座標系。どの補助機能も座標系を示さない場合は <see langword="null"/>。</returns>
		public CoordinateSystem2D? GetActiveCoordinateSystem2D(bool usesCursorPosition)
		{
			Vector2? point = null;
			if (usesCursorPosition && this.Corrector != null)
			{
				var cursor = this.Corrector.CursorPosition;
				if (cursor.HasValue)
					point = (Vector2)cursor.Value;
			}
			return this.GetActiveCoordinateSystem2D(point);
		}

		/// <summary>補助機能が示す、入力に使う 2D 座標系を求めます。</summary>
		/// <param name="point">入力位置（断面座標系）。分からない場合は <see langword="null"/>。</param>
		/// <returns>座標系。どの補助機能も座標系を示さない場合は <see langword="null"/>。</returns>
		public CoordinateSystem2D? GetActiveCoordinateSystem2D(Vector2? point)
		{
			foreach (var support in this.supports)
			{
				var result = support.QueryActiveCoordinateSystem2D(point);
				if (result.HasValue)
					return result;
			}
			return null;
		}

		#endregion

		#region コマンドの実行

		/// <summary>コマンドを始めます。実行中のコマンドは取り消されます。</summary>
		/// <param name="command">始めるコマンド。</param>
		public void Start(Command command)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			if (command.Manager != this)
				throw new ArgumentException("command");

			if (this.activeCommand != null)
			{
				this.activeCommand.ProcessMessage(CommandMessage.Cancel);
				this.activeCommand.State.Result = CommandResult.Cancel;
			}

			this.cancelsOnResume = false;
			this.standardErrorMessage = StandardCommandErrorMessage.None;
			this.SetActiveCommand(command);
			Reset(command.State);
			command.UpdateState();
			this.EndIfFinished(command);
		}

		/// <summary>実行中のコマンドへメッセージを送ります。</summary>
		/// <remarks>
		/// <see cref="SetCancelsOnResume"/> の後では、コマンドの途中の操作を取り消して初めから再開してからメッセージを送ります。
		/// <see cref="CommandMessage.Restart"/> で取り消されたコマンドは初めからやり直し、その他のメッセージで結果の決まったコマンドは終わります。
		/// </remarks>
		/// <param name="message">送るメッセージ。</param>
		public void InvokeMessage(CommandMessage message)
		{
			var command = this.activeCommand;
			if (command == null)
				return;

			if (this.cancelsOnResume)
			{
				this.cancelsOnResume = false;
				Reset(command.State);
				command.UpdateState();
			}

			command.ProcessMessage(message);

			if (message == CommandMessage.Restart && command.State.Result == CommandResult.Cancel && this.activeCommand == command)
			{
				Reset(command.State);
				command.UpdateState();
			}

			this.EndIfFinished(command);
		}

		/// <summary>次にコマンドへメッセージを送るとき、コマンドの途中の操作を取り消して初めから再開させます。</summary>
		public void SetCancelsOnResume()
		{
			this.cancelsOnResume = true;
		}

		/// <summary>設定や表示の変化に合わせて、実行中のコマンドの状態を更新します。</summary>
		public void RefreshCommand()
		{
			var command = this.activeCommand;
			if (command == null)
				return;

			command.UpdateState();
			this.EndIfFinished(command);
			if (this.activeView != null)
				this.activeView.UpdateRender(UpdateRenderContent.Command);
		}

		/// <summary>入力位置が変わったことを実行中のコマンドへ知らせます。</summary>
		public void UpdatePosition()
		{
			var command = this.activeCommand;
			if (command == null)
				return;

			command.UpdatePosition();
			this.EndIfFinished(command);
		}

		static void Reset(CommandState state)
		{
			state.Result = CommandResult.None;
			state.MustReturn = false;
			state.IsFirstAction = true;
		}

		void EndIfFinished(Command command)
		{
			if (this.activeCommand != command || !command.State.IsFinished)
				return;

			this.ClearCursor();
			this.SetActiveCommand(null);
		}

		void SetActiveCommand(Command command)
		{
			this.activeCommand = command;
			this.ActiveCommandChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region カーソル

		/// <summary>要素をコマンドのカーソルとして描きます。前に描いたカーソルは消えます。</summary>
		/// <param name="element">カーソルとして描く要素。</param>
		/// <param name="figureMatrix">要素の座標系（図形）から断面への変換。ない場合は <see langword="null"/>。</param>
		public void DrawCursor(Element element, MatrixPair2D? figureMatrix)
		{
			this.DrawCursors(new[] { element }, figureMatrix);
		}

		/// <summary>要素の並びをコマンドのカーソルとして描きます。前に描いたカーソルは消えます。</summary>
		/// <param name="elements">カーソルとして描く要素の並び。</param>
		/// <param name="figureMatrix">要素の座標系（図形）から断面への変換。ない場合は <see langword="null"/>。</param>
		public void DrawCursors(IEnumerable<Element> elements, MatrixPair2D? figureMatrix)
		{
			var block = this.model.ElementBlocks.Cursor;
			block.Clear();

			var iterator = new ElementIterator(block);
			var relationship = ElementRelationship.Children;
			foreach (var element in elements)
			{
				iterator.Insert(element, relationship);
				if (figureMatrix.HasValue)
					iterator.Operate(new Transform2DElementOperation(figureMatrix.Value.LocalToWorld, true));
				relationship = ElementRelationship.Next;
			}

			this.UpdateCursorRender();
		}

		void ClearCursor()
		{
			var block = this.model.ElementBlocks.Cursor;
			if (block == null)
				return;

			block.Clear();
			this.UpdateCursorRender();
		}

		void UpdateCursorRender()
		{
			foreach (var view in this.views)
				view.UpdateRender(UpdateRenderContent.Command);
		}

		#endregion
	}
}
