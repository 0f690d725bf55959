/*
 * Base ribbon bar that follows a ViewControl through IStateUI. UpdateContents stores the control
 * and runs the overridable UpdateContents. UpdateState runs its override only while a stored
 * control is still alive. Both keep IsChangingInternally true while the override runs and reset it
 * in finally, even if it throws. The control is held through a WeakReference, so View and Model
 * walk down from it and yield null when any link is missing.
 */
using System;
using System.Windows;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Data.NotationManager.UI;
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// ビューの状態に従って更新することができるリボンバーを定義します。
	/// </summary>
	public abstract class StateUIRibbonBar : RibbonBar, IStateUI
	{
	//--------
	// Fields

		private WeakReference viewControl;
		private Boolean isChangingInternally;

	//--------
	// Constructor

		protected StateUIRibbonBar()
		{
			this.Loaded += this_Loaded;
		}

	//--------
	// Protected properties

		protected ViewControl ViewControl
		{
			get
			{
				return viewControl != null ? (ViewControl) viewControl.Target : null;
			}
			private set
			{
				// A non-null value retargets the existing WeakReference instead of allocating a
				// new one, while null drops the reference entirely.
				if( value != null )
				{
					if( this.viewControl != null )
					{
						this.viewControl.Target = value;
					}
					else
					{
						this.viewControl = new WeakReference(value);
					}
				}
				else
				{
					this.viewControl = null;
				}
			}
		}

		protected View View
		{
			get
			{
				return this.ViewControl != null ? this.ViewControl.View : null;
			}
		}

		protected Model Model
		{
			get
			{
				return this.View != null ? this.View.Model : null;
			}
		}

		protected Section Section
		{
			get { return this.View.Section; }
		}

		protected Boolean IsChangingInternally
		{
			get { return this.isChangingInternally; }
		}

	//--------
	// Event handlers

		private void this_Loaded(Object sender, RoutedEventArgs e)
		{
			UIContentsManager.SetUIContents(this, ViewControl.UIContents);
			UIStateManager.SetUIState(this, ViewControl.UIState);
		}

	//--------
	// Protected methods

		protected virtual void UpdateContents()
		{
		}

		protected virtual void UpdateState()
		{
		}

		void IStateUI.UpdateContents(ViewControl viewControl)
		{
			this.ViewControl = viewControl;

			this.isChangingInternally = true;
			try
			{
				this.UpdateContents();
			}
			finally
			{
				this.isChangingInternally = false;
			}
		}

		Boolean IStateUI.UpdateState(ViewControl viewControl)
		{
			// Returns false without calling the override until UpdateContents has stored a
			// control, or once the stored control has been collected.
			if( this.ViewControl == null )
			{
				return false;
			}

			this.isChangingInternally = true;

			try
			{
				UpdateState();
			}
			finally
			{
				this.isChangingInternally = false;
			}

			return true;
		}
	}
}
