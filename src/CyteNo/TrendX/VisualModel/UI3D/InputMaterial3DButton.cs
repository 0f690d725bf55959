/*
 * Ribbon button for choosing the material of inserted 3D elements. The constructor sets its
 * tooltip, icon and label. The material comes from the command support's parameter, and a click
 * opens a modal material dialog.
 */
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI3D
{
	public sealed class InputMaterial3DButton : InputMaterialButton
	{
		public InputMaterial3DButton()
		{
			this.ToolTipText = "挿入する要素のマテリアルを選択します。";

			this.IconImage = Controls.ResourceAccessHelper
				.GetResourceImageSource(this.GetType(), "Material/Images/Material3D.png");

			this.Orientation = System.Windows.Controls.Orientation.Horizontal;

			this.Click += new System.Windows.RoutedEventHandler(this_Click);
		}

		public System.Windows.Controls.Orientation Orientation
		{
			set
			{
				// Any value other than the two listed leaves the label unchanged.
				switch (value)
				{
					default:
						{
							break;
						}
					case Orientation.Horizontal:
						{
							this.Label = "マテリ\\nアル";
							break;
						}
					case Orientation.Vertical:
						{
							this.Label = "マテリアル";
							break;
						}
				}
			}
		}

		protected override Material GetMaterial()
		{
			MaterialCommandParameter parameter = this.CommandSupport.GetParameter<MaterialCommandParameter>();
			// The shared parameter object supplies the 3D variant of its material.
			return parameter.GetMaterial3D();
		}

		private void this_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// マテリアル設定用ダイアログを作成する。
			InputMaterialDialog dialog = new InputMaterialDialog(
				MaterialUIType.IsoLineOfLevel, this.CommandManager);

			// Pages are added in this order: none, solid, texture.
			dialog.AddPage(new NoneMaterialDialogPage());
			dialog.AddPage(new SolidMaterialDialogPage());
            dialog.AddPage(new TextureMaterialDialogPage());

			// The dialog is owned by the window hosting this button, and its result is not read.
			dialog.Owner = Framework.WindowUtility.GetWindowFromVisual(this);
			dialog.ShowDialog();
		}
	}
}
