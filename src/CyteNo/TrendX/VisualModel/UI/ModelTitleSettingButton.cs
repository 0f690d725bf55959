/*
 * Ribbon button that opens a modal dialog for editing the model's title block, together with that
 * dialog. The button keeps the view control it receives through IStateUI.UpdateContents and uses
 * that control's model and window when clicked. On load, the dialog copies the title's fields into
 * its inputs. On OK, it writes them back inside one BeginEdit/EndEdit pair, first creating a title
 * if the model has none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
    public sealed partial class ModelTitleSettingButton : RibbonButton, IStateUI
    {
        /// <summary>
        /// Supplied by IStateUI.UpdateContents and read by the click handler for the model and the
        /// owner window.
        /// </summary>
        private ViewControl viewControl;

        public ModelTitleSettingButton()
        {
            InitializeComponent();
            this.Click += new RoutedEventHandler( this_Click );
        }
        private void this_Click( object sender, RoutedEventArgs e )
        {
            ModelTitleSettingDialog dialog = new ModelTitleSettingDialog( this.viewControl.Model );
            // Making the hosting window the owner keeps the dialog in front of it.
            dialog.Owner = WindowUtility.GetWindowFromVisual( this.viewControl );
            dialog.ShowDialog();
        }

        void IStateUI.UpdateContents( ViewControl viewControl )
        {
            this.viewControl = viewControl;
        }
        /// <summary>
        /// Reports true only when the model already has a title; unlike UpdateContents, it reads
        /// the model from the argument rather than from the stored field.
        /// </summary>
        bool IStateUI.UpdateState( ViewControl viewControl )
        {
            Model model = viewControl.Model;
            ModelTitle modelName = model.Title;

            return modelName != null;
        }
    }

    public sealed partial class ModelTitleSettingDialog : Window
    {
        private readonly Model model;

        public ModelTitleSettingDialog( Model model )
        {
            InitializeComponent();
            this.model = model;
            this.Loaded += new RoutedEventHandler( this_Loaded );
        }

        private Model Model
        {
            get
            {
                return this.model;
            }
        }

        private void this_Loaded( object sender, RoutedEventArgs e )
        {
            // A model without a title is shown as a blank new title, which is not attached to the
            // model here.
            ModelTitle title = this.Model.Title;
            if( title == null )
                title = new ModelTitle();

            // The DateTime constructor throws for an impossible date, such as February 30 or the
            // year 0, month 0, day 0 that OK stores when no day is picked. The empty catch then
            // leaves the picker empty.
            DateTime? dateTime = null;
            try
            {
                dateTime = new DateTime( title.DrawingYear, title.DrawingMonth, title.DrawingDay );
            }
            catch
            {
            }

            projectNameTextBox.Text = title.ProjectName;
            constructionNameTextBox.Text = title.ConstructionName;
            contractTypeTextBox.Text = title.ContractType;
            drawingTitleTextBox.Text = title.DrawingTitle;
            drawingNumberTextBox.Text = title.DrawingNumber;
            drawingTypeTextBox.Text = title.DrawingType;
            drawingScaleTextBox.Text = title.DrawingScale;
            drawingDayPicker.SelectedDay = dateTime;
            contractorNameTextBox.Text = title.ContractorName;
            contractOwnerNameTextBox.Text = title.ContractOwnerName;
            // Moves keyboard focus forward in tab order so that an input field starts out focused.
            this.MoveFocus( new TraversalRequest( FocusNavigationDirection.Next ) );
        }
        private void okButton_Click( object sender, RoutedEventArgs e )
        {
            // If validation fails, the dialog stays open and the model is not touched.
            if( !ValidationCheckHelper.Validate( this, true ) )
                return;

            ModelTitle title = null;
            // Every change below, including attaching a new title, falls inside one edit named
            // EditModelTitle.
            this.Model.BeginEdit( CommandNames.EditModelTitle );

            title = model.Title;
            if( title == null )
            {
                title = new ModelTitle();
                this.Model.Title = title;
            }

            title.ProjectName = projectNameTextBox.Text;
            title.ConstructionName = constructionNameTextBox.Text;
            title.ContractType = contractTypeTextBox.Text;
            title.DrawingTitle = drawingTitleTextBox.Text;
            title.DrawingNumber = drawingNumberTextBox.Text;
            title.DrawingType = drawingTypeTextBox.Text;
            title.DrawingScale = drawingScaleTextBox.Text;

            DateTime? dateTime = drawingDayPicker.SelectedDay;
            if( dateTime.HasValue )
            {
                title.DrawingYear = dateTime.Value.Year;
                title.DrawingMonth = dateTime.Value.Month;
                title.DrawingDay = dateTime.Value.Day;
            }
            else
            {
                // A cleared day stores zero in all three parts, which the load path then reads
                // back as no date.
                title.DrawingDay = title.DrawingMonth = title.DrawingYear = 0;
            }

            title.ContractorName = contractorNameTextBox.Text;
            title.ContractOwnerName = contractOwnerNameTextBox.Text;
            this.Model.EndEdit();

            // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
