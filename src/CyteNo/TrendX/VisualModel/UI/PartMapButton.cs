/*
 * Ribbon button that opens the part map dialog over its host window and refreshes the model only
 * when the dialog returns true.
 */
#pragma warning disable 1591

using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.UI
{
    /// <summary>
    /// インスタンス
    /// </summary>
    public sealed class PartMapButton :
        ReferenceMapButton
    {
        #region

        public PartMapButton()
            : base("部品", "Part")
        {
            this.Click += this.this_Click;
        }

        private void this_Click(object sender, System.Windows.RoutedEventArgs e)
        {
			var result = new PartMapDialog(Model, enablesResult: false)
			{
				Owner = WindowUtility.GetWindowFromVisual(ViewControl)

			}.ShowDialog();

            // A null result, from a dialog closed without one, counts as false, so nothing is
            // refreshed.
            if(result.GetValueOrDefault() == false)
                return;

            Model.RefreshCommand();
        }

        #endregion
    }
}
