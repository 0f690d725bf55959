/*
 * Keeps the ribbon's snap-type check boxes, master check boxes and correction buttons in step with
 * the snap state held by CommandSupport, and writes user clicks back to it. Controls are sorted by
 * the type of their Tag: a SnapType tag, a string tag or a CorrectionType tag. UpdateState pulls
 * the current state into the controls, while the click handlers push changes into SnapType and
 * MasterSnapType or run a direct action on ViewControl. For a vertical bar, OnCreated moves the
 * items of hj into hi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed partial class SnapRibbonBar : CommandRibbonBar
	{
		#region Constructor

		/// <summary>
		/// インスタンスの初期化
		/// </summary>
		public SnapRibbonBar()
		{
			InitializeComponent();

			Loaded += this_Loaded;
			DialogLauncherClick += this_DialogLauncherClick;
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// すべてのボタンを繰り返し列挙するシーケンスを取得します。
		/// </summary>
		IEnumerable<ButtonBase> ButtonBases
		{
			get
			{
				// The sequence is rebuilt on each enumeration, so items moved from hj into hi are
				// still seen, and only once. Every item must be a ButtonBase or Cast throws.
				return new RibbonButtonGroup[]
				{
					hi,
					hj,
					hk
				}
					.SelectMany(panel => panel.Items.Cast<ButtonBase>());
			}
		}

		/// <summary>
		/// すべてのスナップタイプのチェックボックスを繰り返し列挙するシーケンスを取得します。
		/// </summary>
		IEnumerable<CheckBox> SnapTypeCheckBoxes
		{
			get { return ButtonBases.OfType<CheckBox>().Where(button => (button.Tag is SnapType)); }
		}

		/// <summary>
		/// すべてのマスター チェックボックスを繰り返し列挙するシーケンスを取得します。
		/// </summary>
		IEnumerable<CheckBox> MasterCheckBoxes
		{
			get { return ButtonBases.OfType<CheckBox>().Where(button => (button.Tag) is String); }
		}

		/// <summary>
		/// すべての修正タイプのボタンを繰り返し列挙するシーケンスを取得します。
		/// </summary>
		IEnumerable<Button> CorrectionTypeButtons
		{
			get { return ButtonBases.OfType<Button>().Where(button => (button.Tag) is CorrectionType); }
		}

		/// <summary>
		/// <see cref="CheckBox"/> にバインドされたスナップタイプを取得します。
		/// </summary>
		SnapType ToSnapType(CheckBox checkBox)
		{
			return (SnapType) checkBox.Tag;
		}

		/// <summary>
		/// <see cref="CheckBox"/> にバインドされた拡張されたスナップタイプを取得します。
		/// </summary>
		SnapType ToSnapType(CheckBox checkBox, CommandSupport commandSupport)
		{
			// The Tag string must parse as an integer or int.Parse throws. "1" gives
			// MasterSnapType0, "2" gives MasterSnapType2, and any other number gives 0.
			switch (int.Parse((string) checkBox.Tag))
			{
				case 1:
					return commandSupport.MasterSnapType0;

				case 2:
					return commandSupport.MasterSnapType2;

				default:
					return 0;
			}
		}

		/// <summary>
		/// <see cref="Button"/> にバインドされた修正タイプを取得します。
		/// </summary>
		CorrectionType ToCorrectionType(Button button)
		{
			return (CorrectionType) button.Tag;
		}

		/// <summary>
		/// 要素および関連する要素の状態を更新します。
		/// </summary>
		protected override void UpdateState()
		{
			var commandSupport = CommandSupport;

			if (commandSupport == null)
			{
				return;
			}

			foreach (var checkBox in SnapTypeCheckBoxes)
			{
				// A control that holds keyboard focus is skipped so the refresh does not overwrite
				// a value the user is changing.
				if (checkBox.IsKeyboardFocusWithin)
				{
					continue;
				}

				var snapType = ToSnapType(checkBox);
				// A box is checked when any of its bits overlaps the current SnapType, so a group
				// box shows checked while at least one member bit is on.
				checkBox.IsChecked = (snapType & commandSupport.SnapType) != 0;
			}

			foreach (var checkBox in MasterCheckBoxes)
			{
				if (checkBox.IsKeyboardFocusWithin)
				{
					continue;
				}

				var snapType = ToSnapType(checkBox, commandSupport);
				// A master box is checked only on exact equality, so a box whose tag maps to 0
				// shows checked when SnapType is 0.
				checkBox.IsChecked = (commandSupport.SnapType == snapType);
			}

			foreach (var button in CorrectionTypeButtons)
			{
				if (button.IsKeyboardFocusWithin)
				{
					continue;
				}

				var correctionType = ToCorrectionType(button);
				button.IsEnabled = ViewControl.CanInvokeDirectAction(correctionType);
			}
		}

		/// <summary>
		/// インスタンスが生成された後に呼び出されます。
		/// </summary>
		protected internal override void OnCreated()
		{
			base.OnCreated();

			switch (Orientation)
			{
				case Orientation.Vertical:
				{
					hj.Visibility = Visibility.Collapsed;

					// The items are copied to an array before Clear, because Items cannot be
					// enumerated while it changes and each element is detached from hj before it
					// is added to hi.
					var items = hj.Items.Cast<object>().ToArray();
					hj.Items.Clear();

					foreach (var item in items)
					{
						hi.Items.Add(item);
					}

					break;
				}
			}
		}

		#endregion

		#region イベント ハンドラー

		/// <summary>
		/// 要素がロードされた時の処理を行います。
		/// </summary>
		void this_Loaded(object sender, RoutedEventArgs e)
		{
			var commandFactory = CommandManager.InsertSnapAssistantCommandFactory;

			if (commandFactory != null)
			{
				hl.Command = commandFactory;

				// The tooltip must be a SuperCommandToolTip or this cast throws.
				var toolTip = (SuperCommandToolTip) hl.ToolTip;
				toolTip.Command = commandFactory;
			}
			else
			{
				hl.IsEnabled = false;
			}
		}

		/// <summary>
		/// スナップ タイプ チェック ボックスがクリックされた時の処理を行います。
		/// </summary>
		void snapTypeCheckBox_Click(object sender, RoutedEventArgs args)
		{
			var commandSupport = CommandSupport;
			var checkBox = (CheckBox) sender;

			var snapType = ToSnapType(checkBox);

			bool isGroup = (snapType == SnapType.PointGroup || snapType == SnapType.ElementGroup);

			if (isGroup)
			{
				// For a group box, only the group bits remembered in MasterSnapType are restored,
				// or the whole group if none are remembered. For example, if MasterSnapType holds
				// two of the PointGroup bits, all PointGroup bits are cleared first, and then only
				// those two are set again when the box is checked.
				var snapTypeMaster = commandSupport.MasterSnapType & snapType;

				if (snapTypeMaster == 0)
				{
					snapTypeMaster = snapType;
				}

				commandSupport.SnapType &= ~snapType;

				if (checkBox.IsChecked == true)
				{
					commandSupport.SnapType |= snapTypeMaster;
				}
			}
			else if (checkBox.IsChecked == true)
			{
				commandSupport.SnapType |= snapType;
			}
			else
			{
				commandSupport.SnapType &= ~snapType;
			}
		}

		/// <summary>
		/// マスター チェック ボックスがクリックされた時の処理を行います。
		/// </summary>
		void masterCheckBox_Click(object sender, RoutedEventArgs args)
		{
			var commandSupport = CommandSupport;
			var checkBox = (CheckBox) sender;

			var snapType = ToSnapType(checkBox, commandSupport);

			// Both properties get the same value, so this choice also becomes the remembered
			// subset used by snapTypeCheckBox_Click.
			commandSupport.SnapType = commandSupport.MasterSnapType = snapType;
		}

		/// <summary>
		/// 修正ボタンがクリックされた時の処理を行います。
		/// </summary>
		void correctionTypeButton_Click(object sender, RoutedEventArgs e)
		{
			var button = (Button) sender;
			var correctionType = ToCorrectionType(button);

			ViewControl.InvokeDirectAction(correctionType);
		}

		/// <summary>
		/// ダイアログ ランチャーがクリックされた時の処理を行います。
		/// </summary>
		void this_DialogLauncherClick(object sender, EventArgs e)
		{
			var dialog = new SnapDialog(CommandManager)
			{
				Owner = WindowUtility.GetWindowFromVisual(this)
			};

			// ShowDialog blocks until the dialog closes, and Owner keeps it over the window that
			// contains this bar.
			dialog.ShowDialog();
		}

		#endregion
	}
}
