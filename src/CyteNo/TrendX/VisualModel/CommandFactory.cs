using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドを作ってコマンドマネージャで始める、UI のボタンなどから使える命令を表します。
	/// </summary>
	/// <remarks>
	/// コマンドマネージャは、実行先の要素（<see cref="ViewControl"/> かその中の要素）のコマンドマネージャ、
	/// 要素がない場合はキーボードのフォーカスを持つ要素の、それもなければ最後に使われたビューのコントロールのものです。
	/// </remarks>
	public abstract class CommandFactory : ICommand
	{
		/// <summary>コマンドを始められるかどうかが変わったかもしれないときに発生します。</summary>
		public event EventHandler CanExecuteChanged
		{
			add { System.Windows.Input.CommandManager.RequerySuggested += value; }
			remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
		}

		/// <summary>派生クラスで、コマンドマネージャで実行するコマンドを作成します。</summary>
		/// <param name="manager">コマンドを実行するコマンドマネージャ。</param>
		/// <param name="parameter">命令のパラメータ。</param>
		/// <returns>作成したコマンド。作れない場合は <see langword="null"/>。</returns>
		protected abstract Command CreateCommand(CommandManager manager, object parameter);

		/// <summary>命令を表すアイコンの画像を、表示する順に取得します。既定ではアイコンを持ちません。</summary>
		/// <param name="parameter">命令のパラメータ。</param>
		/// <returns>アイコンの画像。アイコンがない場合は <see langword="null"/>。</returns>
		public virtual ImageSource[] GetFullIconImages(object parameter)
		{
			return null;
		}

		static ViewControl FindControl(IInputElement target)
		{
			for (var element = target as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
			{
				var control = element as ViewControl;
				if (control != null)
					return control;
				if (!(element is Visual))
					break;
			}
			return ViewControl.LastActive;
		}

		/// <summary>コマンドを作り、実行先のコントロールのコマンドマネージャで始めます。</summary>
		/// <param name="parameter">命令のパラメータ。</param>
		/// <param name="target">実行先の要素。<see langword="null"/> ならキーボードのフォーカスを持つ要素。</param>
		/// <param name="behavior">始めるときの振る舞い。</param>
		/// <returns>始めたコマンド。実行先がないか、コマンドを作れない場合は <see langword="null"/>。</returns>
		public Command Execute(object parameter, IInputElement target, CommandBehavior behavior)
		{
			var control = FindControl(target ?? Keyboard.FocusedElement);
			var manager = control != null ? control.CommandManager : null;
			if (manager == null)
				return null;

			if (control.View != null)
				manager.ActiveView = control.View;

			var command = this.CreateCommand(manager, parameter);
			if (command == null)
				return null;

			command.Factory = this;
			command.FactoryParameter = parameter;
			if (behavior != CommandBehavior.NoRecent)
				manager.RecentCommandList.Add(this, parameter);
			manager.Start(command);
			return command;
		}

		bool ICommand.CanExecute(object parameter)
		{
			var control = FindControl(Keyboard.FocusedElement);
			return control != null && control.CommandManager != null;
		}

		void ICommand.Execute(object parameter)
		{
			this.Execute(parameter, null, CommandBehavior.Default);
		}
	}
}
