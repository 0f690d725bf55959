/*
 * Base for ribbon buttons whose icon shows either a fixed image or a rendered preview of a
 * material, stacked in one 32-by-32 grid where one child is meant to be visible at a time. The
 * state framework drives it through IStateUI: UpdateContents stores the view control's command
 * manager and prepares the preview. UpdateState then runs the virtual hook, which subclasses
 * override to fetch a material with GetMaterial and pass it to UpdateImage. UpdateState does
 * nothing until a command manager has been stored. When ShowsPreview is false, the preview path is
 * skipped and the fixed image stays shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
    public abstract class MaterialButton : RibbonButton, IStateUI
    {
        /// <summary>
        /// Taken from the view control in IStateUI.UpdateContents; it is null until then, and null
        /// again if that call receives no view control.
        /// </summary>
        private CommandManager commandManager;

        private readonly System.Windows.Controls.Grid iconHolderGrid = new System.Windows.Controls.Grid();
        private readonly Image previewImage = new Image();
        private readonly MaterialPreview materialPreview = new MaterialPreview();
        private readonly SuperToolTip superToolTip = new SuperToolTip();
        private bool showsPreview = true;

        protected MaterialButton()
        {
            this.IsUseSmallIconOnlySize = false;
            this.IsUseSmallWithSize = false;

            // Both children start collapsed; UpdateImage or the Loaded handler decides which one
            // becomes visible.
            this.previewImage.Visibility = this.materialPreview.Visibility =
                Visibility.Collapsed;
            this.previewImage.Width = this.materialPreview.Width =
                this.previewImage.Height = this.materialPreview.Height = 32d;
            this.materialPreview.BackgroundMeshSize = 10d;
            this.materialPreview.Padding = 1d;
            this.materialPreview.FrameThickness = 1d;
            this.iconHolderGrid.Children.Add( this.previewImage );
            this.iconHolderGrid.Children.Add( this.materialPreview );

            // The grid, not either child, is the ribbon icon, so switching between the image and
            // the preview only toggles visibility.
            this.Icon = this.iconHolderGrid;
            this.ToolTip = this.superToolTip;
            this.Loaded += new RoutedEventHandler( this_Loaded );
        }
        /// <summary>
        /// Stored as the button's Description and mirrored into the tooltip title.
        /// </summary>
        protected string Label
        {
            get
            {
                return this.Description;
            }
            set
            {
                this.Description = value;
                superToolTip.Title = value.Replace( "", null );
            }
        }
        /// <summary>
        /// Mirrored into the tooltip image so the tooltip shows the same picture as the button.
        /// </summary>
        protected ImageSource IconImage
        {
            get
            {
                return this.previewImage.Source;
            }
            set
            {
                this.previewImage.Source = value;
                superToolTip.Image = value;
            }
        }
        public string ToolTipText
        {
            get
            {
                return (string)superToolTip.Content;
            }
            set
            {
                superToolTip.Content = value;
            }
        }
        /// <summary>
        /// Read only in UpdateImage and the Loaded handler; changing it after load does not refresh
        /// the icon by itself.
        /// </summary>
        public bool ShowsPreview
        {
            get
            {
                return this.showsPreview;
            }
            set
            {
                this.showsPreview = value;
            }
        }
        protected CommandManager CommandManager
        {
            get
            {
                return this.commandManager;
            }
        }
        /// <summary>
        /// Like Model below, this dereferences CommandManager, so it is usable only after
        /// IStateUI.UpdateContents has supplied a view control.
        /// </summary>
        protected CommandSupport CommandSupport
        {
            get
            {
                return this.CommandManager.GetSupport<CommandSupport>();
            }
        }
        protected Model Model
        {
            get
            {
                return this.CommandManager.Model;
            }
        }

        /// <summary>
        /// A null material falls back to the fixed image; any other material is rendered into the
        /// preview, which then replaces the image. For example, with ShowsPreview true and
        /// GetMaterial returning null, the image is shown and the preview hidden.
        /// </summary>
        protected internal void UpdateImage( Material material )
        {
            if( !this.ShowsPreview )
                return;
            if( material == null )
            {
                this.previewImage.Visibility = Visibility.Visible;
                this.materialPreview.Visibility = Visibility.Collapsed;
                return;
            }
            this.materialPreview.Update( material );
            this.previewImage.Visibility = Visibility.Collapsed;
            this.materialPreview.Visibility = Visibility.Visible;
        }

        protected internal virtual void UpdateContents()
        {
        }
        protected internal virtual void UpdateState()
        {
        }

        /// <summary>
        /// With previews off, UpdateImage returns early, so the fixed image must be revealed here.
        /// Contents are always registered, but state updates are hooked only for buttons that show
        /// a preview.
        /// </summary>
        private void this_Loaded( object sender, RoutedEventArgs e )
        {
            if( !this.ShowsPreview )
                this.previewImage.Visibility = Visibility.Visible;
            UIContentsManager.SetUIContents( this, ViewControl.UIContents );
            if( this.ShowsPreview )
                UIStateManager.SetUIState( this, ViewControl.UIState );
        }

        protected abstract Material GetMaterial();
        void IStateUI.UpdateContents( ViewControl viewControl )
        {
            this.commandManager = viewControl == null ? null : viewControl.CommandManager;
            this.materialPreview.Setup( this.CommandManager );
            this.UpdateContents();
        }
        /// <summary>
        /// Returns false without calling the hook while no command manager is set, so overrides of
        /// UpdateState can rely on CommandManager being non-null.
        /// </summary>
        bool IStateUI.UpdateState( ViewControl viewControl )
        {
            if( this.CommandManager == null )
                return false;
            this.UpdateState();
            return true;
        }
    }

    public abstract class EditMaterialButton : MaterialButton
    {
        protected internal override void UpdateState()
        {
            base.UpdateState();

            // Refreshes the icon from the current material on every state update.
            Material material = GetMaterial();
            this.UpdateImage( material );
        }
    }
    public abstract class InputMaterialButton : MaterialButton
    {
        protected internal override void UpdateState()
        {
            base.UpdateState();

            Material material = GetMaterial();
            this.UpdateImage( material );
        }
    }
}
