/*
 * A ribbon bar that shows five display settings of the current 2D master view in combo boxes and
 * writes user choices back to the views. UpdateState refreshes each combo box from the master
 * view. A combo box is disabled and cleared when no 2D master view exists. Each selection handler
 * ignores changes made while the base class reports IsChangingInternally. Otherwise it applies the
 * chosen value to every 2D view among the master view's combined views, not only to the master
 * view.
 */
namespace CyteNo.TrendX.VisualModel.UI2D
{
    using CyteNo.TrendX.VisualModel;
    using CyteNo.TrendX.VisualModel.Base2D;
    using CyteNo.TrendX.VisualModel.UI;
    using System;
    using System.Linq;
    using System.Windows.Controls;

    public partial class ViewRepresentationRibbonBar : StateUIRibbonBar
    {
        public ViewRepresentationRibbonBar()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null both when the base class has no view and when its MasterView is not a View2D,
        /// because the as-cast yields null. Every Update method depends on this null case to
        /// disable its combo box.
        /// </summary>
        private View2D View
        {
            get
            {
                if (base.View == null)
                {
                    return null;
                }
                return (base.View.MasterView as View2D);
            }
        }

        /// <summary>
        /// Shows the master view's current value, or disables and clears the combo box when there
        /// is no 2D view. The four Update methods that follow use the same pattern for their own
        /// setting.
        /// </summary>
        private void UpdateColorRepresentationKeyComboBox()
        {
            if (this.View != null)
            {
                this.colorRepresentationKeyComboBox.IsEnabled = true;
                this.colorRepresentationKeyComboBox.SelectedValue = this.View.ColorRepresentationKey;
            }
            else
            {
                this.colorRepresentationKeyComboBox.IsEnabled = false;
                this.colorRepresentationKeyComboBox.SelectedValue = null;
            }
        }

        private void UpdateElementRenderOrderComboBox()
        {
            if (this.View != null)
            {
                this.elementRenderOrderComboBox.IsEnabled = true;
                this.elementRenderOrderComboBox.SelectedValue = this.View.ElementRenderOrder;
            }
            else
            {
                this.elementRenderOrderComboBox.IsEnabled = false;
                this.elementRenderOrderComboBox.SelectedValue = null;
            }
        }

        private void UpdatePenThicknessComboBox()
        {
            if (this.View != null)
            {
                this.penThicknessComboBox.IsEnabled = true;
                this.penThicknessComboBox.SelectedValue = this.View.PenThicknessRepresentation;
            }
            else
            {
                this.penThicknessComboBox.IsEnabled = false;
                this.penThicknessComboBox.SelectedValue = null;
            }
        }

        private void UpdatePenDashStyleComboBox()
        {
            if (this.View != null)
            {
                this.penDashStyleComboBox.IsEnabled = true;
                this.penDashStyleComboBox.SelectedValue = this.View.PenDashStyleRepresentation;
            }
            else
            {
                this.penDashStyleComboBox.IsEnabled = false;
                this.penDashStyleComboBox.SelectedValue = null;
            }
        }

        private void UpdateMaterialComboBox()
        {
            if (this.View != null)
            {
                this.materialComboBox.IsEnabled = true;
                this.materialComboBox.SelectedValue = this.View.MaterialRepresentation;
            }
            else
            {
                this.materialComboBox.IsEnabled = false;
                this.materialComboBox.SelectedValue = null;
            }
        }

        /// <summary>
        /// The five refreshes are independent, so their order does not matter. Each one reads the
        /// master view afresh through the View property.
        /// </summary>
        protected override void UpdateState()
        {
            this.UpdateColorRepresentationKeyComboBox();
            this.UpdateElementRenderOrderComboBox();
            this.UpdatePenThicknessComboBox();
            this.UpdatePenDashStyleComboBox();
            this.UpdateMaterialComboBox();
        }

        /// <summary>
        /// Reads this.View without a null check, so it needs a 2D master view. The handlers that
        /// call it belong to combo boxes that are disabled when there is none. OfType skips
        /// combined views that are not View2D. The master view is changed only if it appears in
        /// CombinedViews.
        /// </summary>
        private void ForEachSubviewCall(Action<View2D> action)
        {
            foreach (View2D eview in this.View.CombinedViews.OfType<View2D>())
            {
                action(eview);
            }
        }

        private void colorRepresentationKeyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            // While the flag is set, the selection comes from UpdateState rather than from the
            // user, so it is not written back to the views.
            if (!base.IsChangingInternally)
            {
                // The selection is read and cast once before the loop. The delegate captures that
                // value, so every subview receives the same setting.
                ColorRepresentationKey selectedValue = (ColorRepresentationKey) this.colorRepresentationKeyComboBox.SelectedValue;
                this.ForEachSubviewCall(delegate (View2D view) {
                    view.ColorRepresentationKey = selectedValue;
                });
            }
        }

        private void elementRenderOrderComboBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (!base.IsChangingInternally)
            {
                // Same pattern as the color key handler: one cast, then the same value is set on
                // each 2D combined view.
                ElementRenderOrder selectedValue = (ElementRenderOrder) this.elementRenderOrderComboBox.SelectedValue;
                this.ForEachSubviewCall(delegate (View2D view) {
                    view.ElementRenderOrder = selectedValue;
                });
            }
        }

        private void penThicknessComboBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (!base.IsChangingInternally)
            {
                // The selected pen thickness is applied to every 2D combined view.
                PenThicknessRepresentation selectedValue = (PenThicknessRepresentation) this.penThicknessComboBox.SelectedValue;
                this.ForEachSubviewCall(delegate (View2D view) {
                    view.PenThicknessRepresentation = selectedValue;
                });
            }
        }

        private void penDashStyleComboBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (!base.IsChangingInternally)
            {
                // The selected dash style is applied to every 2D combined view.
                PenDashStyleRepresentation selectedValue = (PenDashStyleRepresentation) this.penDashStyleComboBox.SelectedValue;
                this.ForEachSubviewCall(delegate (View2D view) {
                    view.PenDashStyleRepresentation = selectedValue;
                });
            }
        }

        private void materialComboBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (!base.IsChangingInternally)
            {
                // The selected material is applied to every 2D combined view.
                MaterialRepresentation selectedValue = (MaterialRepresentation) this.materialComboBox.SelectedValue;
                this.ForEachSubviewCall(delegate (View2D view) {
                    view.MaterialRepresentation = selectedValue;
                });
            }
        }
    }
}
