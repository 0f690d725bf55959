/*
 * Base ribbon bar for layer and figure management. The constructor sets the header and collapsed
 * image from notation strings, then adds two launcher menu items. Each item opens a modal settings
 * dialog on the command manager's model, owned by the bar's window. Icons are looked up by display
 * name plus a shared extension string, always against this base type, so derived bars get the same
 * images.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>
    /// レイヤと形状を管理するためのリボンバーの基礎となる抽象クラス
    /// </summary>
    public abstract class Layer2DRibbonBar : CommandRibbonBar
    {
        protected Layer2DRibbonBar()
        {
            {
                string name = NotationExpressions.Layer2DRibbonBarExpressions.PropName00;
                string extension = NotationExpressions.Layer2DRibbonBarExpressions.PropName01;

                this.Header = name;

                // The image is resolved with typeof(Layer2DRibbonBar) rather than GetType(), so
                // every derived bar resolves the same resource.
                this.CollapsedImage = new Image()
                {
                    Source = ResourceAccessHelper.GetResourceImageSource(
                        typeof(Layer2DRibbonBar), name + extension),
                };
            }
            this.InitializeMenuItems();
        }

        /// <summary>
        /// The layer item is added before the figure item, which fixes their order in the launcher
        /// menu. Both items are 22 high and use an icon named after their header text.
        /// </summary>
        private void InitializeMenuItems()
        {
            {
                string name = NotationExpressions.Layer2DRibbonBarExpressions.PropName03;
                string extension = NotationExpressions.Layer2DRibbonBarExpressions.PropName01;
                MenuItem item = new MenuItem()
                {
                    Header = name,
                    Height = 22,
                    Icon = new Image()
                    {
                        Source = ResourceAccessHelper.GetResourceImageSource(
                            typeof(Layer2DRibbonBar), name + extension),
                    },
                };
                item.Click += new RoutedEventHandler(this.layerMenuItem_Click);
                this.MenuLauncherItems.Add(item);
            }
            {
                string name = NotationExpressions.Layer2DRibbonBarExpressions.PropName04;
                string extension = NotationExpressions.Layer2DRibbonBarExpressions.PropName01;
                MenuItem item = new MenuItem()
                {
                    Header = name,
                    Height = 22,
                    Icon = new Image()
                    {
                        Source = ResourceAccessHelper.GetResourceImageSource(
                            typeof(Layer2DRibbonBar), name + extension),
                    },
                };
                item.Click += new RoutedEventHandler(this.figureMenuItem_Click);
                this.MenuLauncherItems.Add(item);
            }
        }

        /// <summary>
        /// The dialog edits the command manager's model, and its owner is found from this bar's
        /// visual tree.
        /// </summary>
        private void layerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new LayerSettingDialog(this.CommandManager.Model)
            {
                Owner = CyteNo.TrendX.Framework.WindowUtility.GetWindowFromVisual(this),
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Opens the same dialog as FigureSettingButton, but takes the model from the command
        /// manager instead of a view control.
        /// </summary>
        private void figureMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new FigureSettingDialog(this.CommandManager.Model)
            {
                Owner = CyteNo.TrendX.Framework.WindowUtility.GetWindowFromVisual(this),
            };
            dialog.ShowDialog();
        }
    }
}
