using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// コマンドの実行中に表示される UI（コマンド項目のまとまり）を表します。
	/// </summary>
	/// <remarks>
	/// コマンドを始めたプログラムが <see cref="Open"/> を呼び出すと、初めての場合は <see cref="OnCreated"/> と
	/// 各項目の <see cref="ICommandUIItem.OnCreated"/> が呼び出され、UI はコマンドマネージャの
	/// <see cref="CommandManager.UIOwner"/> に加えられます。<see cref="Close"/> で外され、<see cref="Destroy"/> で破棄されます。
	/// </remarks>
	[ContentProperty("Items")]
	public abstract class CommandUI
	{
		readonly CommandUIItemCollection items = new CommandUIItemCollection();
		Command command;
		ICommandUIOwner owner;

		/// <summary>UI の見出しを取得または設定します。</summary>
		public string Header { get; set; }

		/// <summary>UI を開くアクセス キーを取得または設定します。</summary>
		public string AccessKey { get; set; }

		/// <summary>UI を使うコマンドを取得します。作られる前は <see langword="null"/>。</summary>
		public Command Command
		{
			get { return this.command; }
		}

		/// <summary>コマンドを実行するコマンドマネージャを取得します。</summary>
		public CommandManager CommandManager
		{
			get { return this.command != null ? this.command.Manager : null; }
		}

		/// <summary>UI の項目を取得します。</summary>
		public CommandUIItemCollection Items
		{
			get { return this.items; }
		}

		/// <summary>表示されている項目を取得します。</summary>
		public IEnumerable<ICommandUIItem> VisibleItems
		{
			get { return this.items.Where(item => item.IsVisible).ToArray(); }
		}

		/// <summary>コマンドのために UI を開き、コマンドマネージャの UI の持ち主に加えます。初めて開くときに UI を作成します。</summary>
		/// <param name="command">UI を使うコマンド。</param>
		public void Open(Command command)
		{
			if (this.command == null)
			{
				this.command = command;
				this.OnCreated();
				foreach (var item in this.items.ToArray())
					item.OnCreated(command);
			}

			this.owner = this.command.Manager.UIOwner;
			if (this.owner != null)
				this.owner.Add(this);
			foreach (var item in this.items)
				item.OnOpen();
		}

		/// <summary>UI を閉じ、UI の持ち主から外します。</summary>
		public void Close()
		{
			foreach (var item in this.items)
				item.OnClosed();
			if (this.owner != null)
				this.owner.Remove(this);
			this.owner = null;
		}

		/// <summary>UI を破棄します。開いている場合は閉じます。</summary>
		public void Destroy()
		{
			if (this.owner != null)
				this.Close();
			if (this.command == null)
				return;

			foreach (var item in this.items)
				item.OnDestroyed();
			this.OnDestroyed();
			this.command = null;
		}

		/// <summary>UI がコマンドのために作られたときに、項目が作られる前に呼び出されます。</summary>
		protected virtual void OnCreated()
		{
		}

		/// <summary>UI が破棄されるときに、項目が破棄された後で呼び出されます。</summary>
		protected virtual void OnDestroyed()
		{
		}
	}
}
