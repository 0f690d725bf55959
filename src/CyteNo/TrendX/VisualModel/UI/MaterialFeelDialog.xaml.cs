/*
 * Dialog that edits an existing material feel in place. On load it copies the six values (ambient,
 * diffuse, emissive and specular ratios, specular power and reflective) into text boxes. On OK it
 * validates the whole window and, only if that passes, writes each value back as a float and
 * closes with a true result. The object is never changed unless OK succeeds.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Data.UndoManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    ///     Interaction logic for MaterialFeelDialog.xaml
    /// </summary>
    public sealed partial class MaterialFeelDialog : Window
    {
        #region Fields

        /// <summary>
        /// The caller's own object, which the OK handler writes into directly, so the caller sees
        /// the new values after the dialog returns.
        /// </summary>
        private readonly MaterialFeel __materialFeel;

        #endregion

        #region Constructor

        public MaterialFeelDialog(Model model, MaterialFeel materialFeel)
        {
            // Required to initialize variables
            InitializeComponent();

            // Initial values
            __materialFeel = materialFeel;
            // Attaches the model's notation manager to this window through the notation service.
            NotationUIService.SetNotationManager(this, model.NotationManager);
        }

        #endregion

        #region Event handlers

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            ambientRatioTextBox.Value = __materialFeel.AmbientRatio;
            diffuseRatioTextBox.Value = __materialFeel.DiffuseRatio;
            emissiveRatioTextBox.Value = __materialFeel.EmissiveRatio;
            specularRatioTextBox.Value = __materialFeel.SpecularRatio;
            specularPowerTextBox.Value = __materialFeel.SpecularPower;
            reflectiveTextBox.Value = __materialFeel.Reflective;
            // Puts focus on the ambient slider first so keyboard input starts there.
            ambientRatioSlider.Focus();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // If any input is invalid the handler returns early, leaving the dialog open and the
            // material untouched.
            if (!(ValidationCheckHelper.Validate(this, true)))
            {
                return;
            }

            // Each text box value is cast down to float before it is stored.
            __materialFeel.AmbientRatio = (float) ambientRatioTextBox.Value;
            __materialFeel.DiffuseRatio = (float) diffuseRatioTextBox.Value;
            __materialFeel.EmissiveRatio = (float) emissiveRatioTextBox.Value;
            __materialFeel.SpecularRatio = (float) specularRatioTextBox.Value;
            __materialFeel.SpecularPower = (float) specularPowerTextBox.Value;
            __materialFeel.Reflective = (float) reflectiveTextBox.Value;

            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        #endregion
    }
}
