/*
 * Base control for one page of a material dialog. Setup hands over the owning dialog, UI type and
 * command manager, and Model and CommandSupport read through that manager. Subclasses supply the
 * material, fill themselves from a get operation and build set-operation content. UpdatePreview
 * runs a subclass hook, then asks the dialog to refresh.
 */
using System;
using System.Windows.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.UI
{
	public abstract class MaterialDialogPage : UserControl
	{
		#region initialize
		private MaterialUIType uiType;
		private MaterialDialog dialog = null;
		private CommandManager commandManager = null;
		private string header;

		protected MaterialUIType UIType
		{
			get
			{
				return this.uiType;
			}
		}

		protected CommandManager CommandManager
		{
			get
			{
				return this.commandManager;
			}
		}
		protected Model Model
		{
			get
			{
				// Throws if Setup has not run yet, since the command manager starts null.
				return this.CommandManager.Model;
			}
		}

		protected CommandSupport CommandSupport
		{
			get
			{
				return this.CommandManager.GetSupport<CommandSupport>();
			}
		}

		protected internal string Header
		{
			get
			{
				return this.header;
			}
			set
			{
				this.header = value;
			}
		}
		
		protected internal abstract Type MaterialType { get; }
		protected internal abstract Material Material { get; set; }

		private MaterialFeel feel = null;
		protected MaterialFeel InitialMaterialFeel
		{
			get
			{
				// Built lazily, so assigning null makes the next read create a fresh default.
				if (this.feel == null)
					this.feel = new MaterialFeel();
				return this.feel;

			}
			set
			{
				this.feel = value;
			}
		}

		protected internal void Setup(MaterialDialog dialog , MaterialUIType uiType , CommandManager commandManager )
		{
			this.dialog = dialog;
			this.uiType = uiType;
			this.commandManager = commandManager;
		}

		protected internal abstract void Update(GetMaterialElementOperation operation , bool updatesAll);
		protected internal abstract SetMaterialElementOperationContent CreateSetElementOperationContent();
		
		protected void UpdatePreview()
		{
			if (this.Material == null)
				return;

			this.PreUpdatePreview();

			// The hook still runs without a dialog; only the dialog refresh is skipped.
			if (this.dialog == null)
				return;
			this.dialog.UpdatePreview();
		}

		protected virtual void PreUpdatePreview()
		{
		}
		#endregion
	}
}
