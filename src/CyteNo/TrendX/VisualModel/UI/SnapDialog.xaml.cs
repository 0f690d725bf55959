/*
 * Lets the user edit three snap-type flag sets held by the command manager's CommandSupport. The
 * constructor wraps each current value in a SnapView. Radio buttons choose which view is bound as
 * the snap panel's DataContext, so checkbox edits change only that view's SnapType. The OK handler
 * copies the three edited values back to CommandSupport and closes with a true result, and it does
 * this only after validation passes.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// Interaction logic for SnapDialog.xaml
	/// </summary>
	internal sealed partial class SnapDialog : Window
	{
		private readonly CommandManager commandManager;
		/// <summary>
		/// Index 0 holds SnapType, 1 holds MasterSnapType0 and 2 holds MasterSnapType2. The radio
		/// buttons' Tag values select among these.
		/// </summary>
		private readonly SnapView[] snapViews = new SnapView[4];
		private int snapTypeIndex;

		public SnapDialog(CommandManager commandManager)
		{
			InitializeComponent();

			this.commandManager = commandManager;

			CommandSupport support = commandManager.GetSupport<CommandSupport>();
			snapViews[0] = new SnapView(support.SnapType);
			snapViews[1] = new SnapView(support.MasterSnapType0);
			snapViews[2] = new SnapView(support.MasterSnapType2);

			// snapTypeIndex is still 0 here, and setting IsChecked does not raise Click, so the
			// panel is bound explicitly on the next line.
			snapTypeIndexButton.IsChecked = true;
			UpdateSnapControls();
			snapTypeIndexButton.Focus();
		}

		private void UpdateSnapControls()
		{
			SnapView snapView = snapViews[snapTypeIndex];
			// Replacing the DataContext makes every bound checkbox reread its property from the
			// newly chosen view.
			snapTypePanel.DataContext = snapView;
		}

		private void snapTypeIndexButton_Click(object sender, RoutedEventArgs e)
		{
			RadioButton button = (RadioButton)sender;
			// Each radio button's Tag holds its index as a string; for example, "2" selects the
			// MasterSnapType2 view.
			snapTypeIndex = int.Parse((string)button.Tag);
			UpdateSnapControls();
		}

		internal sealed class SnapView : INotifyPropertyChanged
		{
			public SnapView(SnapType snapType)
			{
				SnapType = snapType;
			}

			public SnapType SnapType
			{
				get;
				private set;
			}

			private bool HasSnapType(SnapType snapType)
			{
				return (SnapType & snapType) != SnapType.None;
			}

			/// <summary>
			/// Sets or clears every bit of the given mask. When notifies is true, a PropertyChanged
			/// with a null name tells WPF bindings that all properties changed, so a group box and
			/// its sub-flag boxes refresh together.
			/// </summary>
			private void SetSnapType(SnapType snapType, bool value, bool notifies)
			{
				if (value)
				{
					SnapType |= snapType;
				}
				else
				{
					SnapType &= ~snapType;
				}

				if (notifies)
				{
					PropertyChangedEventHandler handler = PropertyChanged;
					if (handler != null)
					{
						PropertyChangedEventArgs e = new PropertyChangedEventArgs(null);
						handler(this, e);
					}
				}
			}

			/// <summary>
			/// Used by the standalone flags, whose change alters no other displayed property, so no
			/// notification is raised.
			/// </summary>
			private void SetSnapType(SnapType snapType, bool value)
			{
				SetSnapType(snapType, value, false);
			}

			#region Free

			public bool HasFree
			{
				get { return HasSnapType(SnapType.Free); }
				set { SetSnapType(SnapType.Free, value); }
			}

			#endregion

			#region Ruler

			public bool? HasRuler
			{
				get
				{
					// Ruler is treated as a group mask. No bits set gives false, all bits set
					// gives true, and a partial set gives null, which a three-state checkbox shows
					// as indeterminate.
					switch (SnapType & SnapType.Ruler)
					{
						case SnapType.None:
							return false;
						case SnapType.Ruler:
							return true;
						default:
							return null;
					}
				}
				set
				{
					// A null value leaves the flags unchanged. True or false sets or clears every
					// bit in the Ruler mask at once.
					if (!value.HasValue)
					{
						return;
					}
					SetSnapType(SnapType.Ruler, value.Value, true);
				}
			}

			public bool HasRulerGrid
			{
				get { return HasSnapType(SnapType.RulerGrid); }
				// Notifies so that HasRuler can switch between true, false and null after a
				// sub-flag changes.
				set { SetSnapType(SnapType.RulerGrid, value, true); }
			}

			public bool HasRulerAngle
			{
				get { return HasSnapType(SnapType.RulerAngle); }
				set { SetSnapType(SnapType.RulerAngle, value, true); }
			}

			#endregion

			#region Element

			public bool? HasElement
			{
				get
				{
					// Same three-state rule as HasRuler, applied to the Element mask.
					switch (SnapType & SnapType.Element)
					{
						case SnapType.None:
							return false;
						case SnapType.Element:
							return true;
						default:
							return null;
					}
				}
				set
				{
					if (!value.HasValue)
					{
						return;
					}
					SetSnapType(SnapType.Element, value.Value, true);
				}
			}

			public bool HasElementIntersection
			{
				get { return HasSnapType(SnapType.ElementIntersection); }
				// Each Element sub-flag notifies so that HasElement is reread.
				set { SetSnapType(SnapType.ElementIntersection, value, true); }
			}

			public bool HasElementTerminal
			{
				get { return HasSnapType(SnapType.ElementTerminal); }
				set { SetSnapType(SnapType.ElementTerminal, value, true); }
			}

			public bool HasElementDivision
			{
				get { return HasSnapType(SnapType.ElementDivision); }
				set { SetSnapType(SnapType.ElementDivision, value, true); }
			}

			public bool HasElementCenter
			{
				get { return HasSnapType(SnapType.ElementCenter); }
				set { SetSnapType(SnapType.ElementCenter, value, true); }
			}

			public bool HasElementEdge
			{
				get { return HasSnapType(SnapType.ElementEdge); }
				set { SetSnapType(SnapType.ElementEdge, value, true); }
			}

			public bool HasElementFace
			{
				get { return HasSnapType(SnapType.ElementFace); }
				set { SetSnapType(SnapType.ElementFace, value, true); }
			}

			#endregion

			#region GridBase

			public bool HasGridBase
			{
				get { return HasSnapType(SnapType.GridBase); }
				set { SetSnapType(SnapType.GridBase, value); }
			}

			#endregion

			#region Correction

			public bool HasCorrection
			{
				get { return HasSnapType(SnapType.Correction); }
				set { SetSnapType(SnapType.Correction, value); }
			}

			#endregion

			#region Restriction

			public bool HasRestriction
			{
				get { return HasSnapType(SnapType.Restriction); }
				set { SetSnapType(SnapType.Restriction, value); }
			}

			#endregion

			public event PropertyChangedEventHandler PropertyChanged;
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			// If validation fails, nothing is written back and the dialog stays open.
			if (!ValidationCheckHelper.Validate(this, true))
			{
				return;
			}

			CommandSupport support = commandManager.GetSupport<CommandSupport>();
			// The first view's value is written to both SnapType and MasterSnapType.
			support.SnapType = support.MasterSnapType = snapViews[0].SnapType;
			support.MasterSnapType0 = snapViews[1].SnapType;
			support.MasterSnapType2 = snapViews[2].SnapType;

			// Setting DialogResult closes a window that was shown with ShowDialog.
			DialogResult = true;
		}
	}
}
