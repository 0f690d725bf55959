using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Data.NotationManager.UI;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// コマンド項目UIを表します。
	/// </summary>
	public class CommandRibbonBar : StateUIRibbonBar, ICommandUIItem
	{
	//--------
	// Fields

		private Orientation orientation;
		private ItemsPanelTemplate horizontalItemsPanel;
		private ItemsPanelTemplate verticalItemsPanel;

		private Command command = null;

	//--------
	// ICommandUIItem

		Boolean ICommandUIItem.IsVisible
		{
			get { return this.Visibility == Visibility.Visible; }
		}

		void ICommandUIItem.OnCreated(Command command)
		{
			// プロパティ設定
			this.Command = command;

			if( command == null || command.Model == null )
			{
				NotationUIService.SetNotationManager(this, null);
			}
			else
			{
				NotationUIService.SetNotationManager(this, command.Model.NotationManager);
			}

			if( this.CommandManager != null && this.CommandManager.UIOwner != null )
			{
				this.Orientation = this.CommandManager.UIOwner.Orientation;
			}
			ItemsPanelTemplate itemsPanel = null;
			Orientation ui_orientation = this.Orientation;
			switch( ui_orientation )
			{
				case Orientation.Vertical:
				{
					itemsPanel = this.VerticalItemsPanel;
					break;
				}
				case Orientation.Horizontal:
				{
					itemsPanel = this.HorizontalItemsPanel;
					break;
				}
			}
			
			if( itemsPanel != null )
			{
				this.ItemsPanel = itemsPanel;
			}

			// OnCreated
			this.OnCreated();
		}

		void ICommandUIItem.OnDestroyed()
		{
			// OnDestroyed
			this.OnDestroyed();
		}

		void ICommandUIItem.OnOpen()
		{
			// OnOpen
			this.OnOpen();
		}

		void ICommandUIItem.OnClosed()
		{
			// OnClosed
			this.OnClosed();
		}

	//--------
	// ICommandUIItem specifics

			/// <summary>
			/// アイテムの表示方向を取得または設定します。
			/// </summary>
			/// <value>
			/// アイテムの表示方向を示す <see cref="System.Windows.Controls.Orientation"/> 値。
			/// 既定値は <see cref="Orientation.Horizontal"/>。
			/// </value>
		public Orientation Orientation
		{
			get { return this.orientation; }
			set { this.orientation = value; }
		}

		/// <summary>
		/// 横長のアイテム パネルを取得または設定します。
		/// </summary>
		/// <value>
		/// 横長のアイテム パネルを表す <see cref="System.Windows.Controls.ItemsPanelTemplate"/> 値。
		/// 既定値は <see lang="null"/>。
		/// </value>
		public ItemsPanelTemplate HorizontalItemsPanel
		{
			get { return this.horizontalItemsPanel; }
			set { this.horizontalItemsPanel = value; }
		}

		/// <summary>
		/// 縦長のアイテム パネルを取得または設定します。
		/// </summary>
		/// <value>
		/// 縦長のアイテム パネルを表す <see cref="System.Windows.Controls.ItemsPanelTemplate"/> 値。
		/// 既定値は <see lang="null"/>。
		/// </value>
		public ItemsPanelTemplate VerticalItemsPanel
		{
			get { return this.verticalItemsPanel; }
			set { this.verticalItemsPanel = value; }
		}

		/// <summary>
		/// コマンド ビジュアル モデルを取得します。
		/// </summary>
		/// <value>
		/// <see lang="ICommandVisualModel"/> 値。
		/// </value>
		protected Command Command
		{
			get { return this.command; }
			private set { this.command = value; }
		}

		/// <summary>
		/// コマンド ビジュアル モデルに登録されている、コマンド 管理オブジェクトを取得します。
		/// </summary>
		/// <value>
		/// コマンド 管理オブジェクトを表す <see cref="CommandManager"/> 値。
		/// </value>
		protected CommandManager CommandManager
		{
			get { return this.Command != null ? this.Command.Manager : null; }
		}

		/// <summary>
		/// コマンド ビジュアル モデルに登録されている、コマンド 管理オブジェクトに登録されている、コマンド サポートを取得します。
		/// </summary>
		/// <value>
		/// コマンド 管理オブジェクトを表す <see cref="CommandSupport"/> 値。
		/// </value>
		protected CommandSupport CommandSupport
		{
			get { return this.CommandManager.GetSupport<CommandSupport>(); }
		}

		/// <summary>
		/// リボンバーの見出しを、リボンバーが行う編集の名前として取得します。
		/// </summary>
		protected string CommandDescription
		{
			get { return System.Convert.ToString(this.Header); }
		}

		/// <summary>
		/// コマンド項目が初期化した後に呼び出されます。
		/// </summary>
		protected internal virtual void OnCreated()
		{
		}

		/// <summary>
		/// コマンド項目が破棄される前に呼び出されます。
		/// </summary>
		protected internal virtual void OnDestroyed()
		{
		}

		/// <summary>
		/// コマンド項目が開かれた時のときに呼び出されるメソッド
		/// </summary>
		protected internal virtual void OnOpen()
		{
		}

		/// <summary>
		/// コマンド項目が閉じられた時に呼び出されるメソッド
		/// </summary>
		protected internal virtual void OnClosed()
		{
		}
	}
}
