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

        private void this_Click(object sender, System.Windows.RoutedEventArgs e)
        {
			var result = new PartMapDialog(Model, isFullEdit: false)
			{
				Owner = WindowUtility.GetWindowFromVisual(ViewControl)

			}.ShowDialog();

            if(result.GetValueOrDefault() == false)
                return;

            Model.RefreshCommand();
        }

        #endregion
    }
}
