/*
 * Edits a Symbol2DMaterial through the page's controls. Update copies the material's values into
 * the controls, and CreateSetElementOperationContent later reads those controls back into a
 * SetSymbol2DMaterialElementOperationContent. When a GetSymbol2DMaterialElementOperationContent is
 * supplied, each property whose entry is not singular is shown blank (null) instead of the
 * material's value. The click and value-changed handlers write the user's edits straight into the
 * material and refresh the preview. The Material setter must be called before Update, which reads
 * symbol2DMaterial throughout, and isIUCallbackLocked keeps the value-changed handlers idle while
 * Update fills the boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Collections.Extended;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// Symbol2DMaterialDialogPage.xaml の相互作用ロジック
	/// </summary>
	public sealed partial class Symbol2DMaterialDialogPage : MaterialDialogPage
	{
		#region Type

		protected internal override Type MaterialType
		{
			get
			{
				return typeof(Symbol2DMaterial);
			}
		}

		#endregion
		#region Material

		protected internal override Material Material
		{
			get
			{
				return this.symbol2DMaterial;
			}
			set
			{
				// The cast throws InvalidCastException for any material that is not a
				// Symbol2DMaterial, so callers must pass the type reported by MaterialType.
				symbol2DMaterial = (Symbol2DMaterial)value;
			}
		}

		#endregion
		#region Update

		protected internal override void Update(GetMaterialElementOperation operation, bool updatesAll)
		{
			// The `as` cast gives null both when operation is null and when its content is another
			// type; null makes every block below take the material's own values.
			var getOperationContent = operation?.Content as GetSymbol2DMaterialElementOperationContent;

			// Setting the boxes' values below raises ValueChanged, and this flag makes those
			// handlers return instead of writing back into the material; it is cleared at the end
			// of Update.
			this.isIUCallbackLocked = true;

			// This is captured before the Feel block can overwrite the material's Feel, so
			// feelCheckBox_Click can restore it when the feel check box is turned back on.
			this.InitialMaterialFeel = this.symbol2DMaterial.Feel;



			// Only the World and Sheet UI types change panel visibility; any other value leaves
			// both panels as they were.
			if (this.UIType == MaterialUIType.World)
			{
				this.framePanel.Visibility = Visibility.Visible;
				this.feelPanel.Visibility = Visibility.Collapsed;
			}
			else if (this.UIType == MaterialUIType.Sheet)
			{
				this.framePanel.Visibility = Visibility.Collapsed;
				this.feelPanel.Visibility = Visibility.Visible;
			}



			if (getOperationContent != null)
			{
				// When the key differs across elements, symbol2DKeyValue keeps its earlier value
				// (null on a fresh page) rather than taking this material's key.
				if (getOperationContent.SymbolKey.IsSingular)
				{
					this.symbol2DKeyValue = this.symbol2DMaterial.SymbolKey;
				}
			}
			else
			{
				this.symbol2DKeyValue = this.symbol2DMaterial.SymbolKey;
			}



			#region Scale


			// The notation situation comes from the material's current IsWorldScale and is set
			// before the boxes receive their values.
			this.UpdateNotationSituation();



			// With mixed scale settings neither radio button is checked here.
			if (getOperationContent == null || getOperationContent.IsWorldScale.IsSingular)
			{
				if (this.symbol2DMaterial.IsWorldScale)
				{
					this.worldScaleRadioButton.IsChecked = true;
				}
				else
				{
					this.paperScaleRadioButton.IsChecked = true;
				}
			}


			#endregion
			#region Size


			#region 設定


			// The same three-way pattern repeats for each numeric box: singular content or no
			// content shows the material's value, and non-singular content shows null so the box
			// is empty.
			if (getOperationContent != null)
			{
				if (getOperationContent.SymbolSize.IsSingular)
				{
					this.symbolSizeNvtBox.Value = this.symbol2DMaterial.SymbolSize;
				}
				else
				{
					this.symbolSizeNvtBox.Value = null;
				}
			}
			else
			{
				this.symbolSizeNvtBox.Value = this.symbol2DMaterial.SymbolSize;
			}



			#endregion


			#endregion
			#region Pitch


			#region 設定


			if (getOperationContent != null)
			{
				if (getOperationContent.PitchX.IsSingular)
				{
					this.pitchXNvtBox.Value = this.symbol2DMaterial.Pitch.X;
				}
				else
				{
					this.pitchXNvtBox.Value = null;
				}
			}
			else
			{
				this.pitchXNvtBox.Value = this.symbol2DMaterial.Pitch.X;
			}



			if (getOperationContent != null)
			{
				if (getOperationContent.PitchY.IsSingular)
				{
					this.pitchYNvtBox.Value = this.symbol2DMaterial.Pitch.Y;
				}
				else
				{
					this.pitchYNvtBox.Value = null;
				}
			}
			else
			{
				this.pitchYNvtBox.Value = this.symbol2DMaterial.Pitch.Y;
			}



			#endregion


			#endregion
			#region Shift Ratio


			#region 設定


			if (getOperationContent != null)
			{
				if (getOperationContent.ShiftRatio.IsSingular)
				{
					this.shiftRatioNvtBox.Value = this.symbol2DMaterial.ShiftRatio;
				}
				else
				{
					this.shiftRatioNvtBox.Value = null;
				}
			}
			else
			{
				this.shiftRatioNvtBox.Value = this.symbol2DMaterial.ShiftRatio;
			}


			#endregion


			#endregion
			#region Direction


			#region 設定


			if (getOperationContent != null)
			{
				if (getOperationContent.Direction.IsSingular)
				{
					this.directionNvtBox.Value = this.symbol2DMaterial.Direction;
				}
				else
				{
					this.directionNvtBox.Value = null;
				}
			}
			else
			{
				this.directionNvtBox.Value = this.symbol2DMaterial.Direction;
			}


			#endregion


			#endregion
			#region Origin


			#region 単位


			// No content counts as singular, the same as in the other blocks.
			var originUnitsIsSingular = getOperationContent == null || getOperationContent.OriginUnits.IsSingular;



			if (originUnitsIsSingular)
			{
				this.isOriginUnitsSingular = true;

				// Each child is cast to RadioButton and its Tag to MaterialUnits, so radioPanel
				// must hold only radio buttons tagged that way; if no tag matches, no button is
				// checked.
				foreach (RadioButton radioButton in this.radioPanel.Children)
				{
					var origin = (MaterialUnits)radioButton.Tag;

					if (origin == this.symbol2DMaterial.OriginUnits)
					{
						radioButton.IsChecked = true;



						break;
					}
				}
			}
			else
			{
				this.isOriginUnitsSingular = false;
			}


			#endregion


			#region 設定


			// Origin coordinates only make sense with a known unit, so mixed units disable and
			// blank both origin boxes until originUnits_Click picks a unit.
			if (originUnitsIsSingular)
			{
				this.originXNvtBox.IsEnabled =
					this.originYNvtBox.IsEnabled = true;

				this.UpdateOriginNotationPurpose();



				if (getOperationContent != null)
				{
					if (getOperationContent.OriginX.IsSingular)
					{
						this.originXNvtBox.Value = this.symbol2DMaterial.Origin.X;
					}
					else
					{
						this.originXNvtBox.Value = null;
					}
				}
				else
				{
					this.originXNvtBox.Value = this.symbol2DMaterial.Origin.X;
				}



				if (getOperationContent != null)
				{
					if (getOperationContent.OriginY.IsSingular)
					{
						this.originYNvtBox.Value = this.symbol2DMaterial.Origin.Y;
					}
					else
					{
						this.originYNvtBox.Value = null;
					}
				}
				else
				{
					this.originYNvtBox.Value = this.symbol2DMaterial.Origin.Y;
				}
			}
			else
			{
				this.originXNvtBox.IsEnabled =
					this.originYNvtBox.IsEnabled = false;

				this.originXNvtBox.Value =
					this.originYNvtBox.Value = null;
			}


			#endregion


			#endregion
			#region Frame


			if (getOperationContent != null)
			{
				// The check box shows the content's combined value, while the material takes the
				// content's singular value.
				this.frameIsVisibleCheckBox.IsChecked = getOperationContent.FrameIsVisible.Value;
				this.symbol2DMaterial.FrameIsVisible = getOperationContent.FrameIsVisible.SingularValue;
			}
			else
			{
				this.frameIsVisibleCheckBox.IsChecked = this.symbol2DMaterial.FrameIsVisible;
			}


			#endregion
			#region Feel


			if (getOperationContent != null)
			{
				this.feelCheckBox.IsChecked = getOperationContent.HasFeel.Value;
				// The material's Feel is replaced by the content's singular feel, after
				// InitialMaterialFeel was already captured from the old one.
				this.symbol2DMaterial.Feel = getOperationContent.Feel.SingularValue;
			}
			else
			{
				this.feelCheckBox.IsChecked = this.symbol2DMaterial.Feel != null;
			}



			// Running the click handler makes the material's Feel and feelButton's enabled state
			// match the check box; it also sets updatesAll to true, which the next assignment
			// overwrites with the caller's value.
			this.feelCheckBox_Click(this, new RoutedEventArgs());


			#endregion



			this.updatesAll = updatesAll;



			this.UpdateSymbolNameTextBox();


			
			this.isIUCallbackLocked = false;
		}

		#endregion
		#region Create SetElementOperationContent

		/// <summary>
		/// Blank boxes and unset choices reach the content as null, next to the values the user
		/// set.
		/// </summary>
		protected internal override SetMaterialElementOperationContent CreateSetElementOperationContent()
		{
			#region 表示


			var isVisible = this.frameIsVisibleCheckBox.IsChecked;
			var feel = this.symbol2DMaterial.Feel;



			// The result is true for world scale, false for paper scale, and null when neither
			// button is checked (mixed scale left untouched).
			var isWorldScale = (this.worldScaleRadioButton.IsChecked == true) ? true
				: (this.paperScaleRadioButton.IsChecked == true) ? false : (bool?)null;



			#endregion
			#region 記号用


			// This is null when no singular key was loaded and no symbol was browsed.
			var symbolKeyValue = this.symbol2DKeyValue;

			var symbolSize = this.symbolSizeNvtBox.Value;

			var pitchX = this.pitchXNvtBox.Value;
			var pitchY = this.pitchYNvtBox.Value;

			var shiftRatio = this.shiftRatioNvtBox.Value;

			var direction = this.directionNvtBox.Value;



			#endregion
			#region 共用


			MaterialUnits? originUnit = null;

			// A child that is not a RadioButton becomes null and would throw on IsChecked;
			// originUnit stays null when no button is checked.
			foreach (var obj in this.radioPanel.Children)
			{
				var radioButton = obj as RadioButton;

				var isChecked = radioButton.IsChecked;



				if (isChecked == true)
				{
					originUnit = (MaterialUnits)radioButton.Tag;



					break;
				}
			}



			var originX = this.originXNvtBox.Value;
			var originY = this.originYNvtBox.Value;



			#endregion

			return
				new SetSymbol2DMaterialElementOperationContent(
					isVisible,
					this.updatesAll,
					feel,
					isWorldScale,
					symbolKeyValue,
					symbolSize,
					pitchX,
					pitchY,
					shiftRatio,
					direction,
					originUnit,
					originX,
					originY
					);
		}

		#endregion

		#region NotationSituation

		/// <summary>
		/// 記号寸法や距離 UI の表示単位を更新します。
		/// </summary>
		private void UpdateNotationSituation()
		{
			var symbolSizeNvtBox = this.symbolSizeNvtBox;
			var pitchXNvtBox = this.pitchXNvtBox;
			var pitchYNvtBox = this.pitchYNvtBox;
			var shiftRatioNvtBox = this.shiftRatioNvtBox;
			var directionNvtBox = this.directionNvtBox;
			var originXNvtBox = this.originXNvtBox;
			var originYNvtBox = this.originYNvtBox;



			// World scale gives Normal notation and paper scale gives Sheet notation, for every
			// size, pitch, shift, direction and origin box alike.
			var notationSituation = this.symbol2DMaterial.IsWorldScale ? NotationSituations.Normal : NotationSituations.Sheet;



			symbolSizeNvtBox.NotationSituation =
				pitchXNvtBox.NotationSituation =
				pitchYNvtBox.NotationSituation =
				shiftRatioNvtBox.NotationSituation =
				directionNvtBox.NotationSituation =
				originXNvtBox.NotationSituation =
				originYNvtBox.NotationSituation =
				notationSituation;
		}

		#endregion
		#region NotationPurpose

		/// <summary>
		/// 原点 UI の単位を更新します。
		/// </summary>
		private void UpdateOriginNotationPurpose()
		{
			// Only World units show origins with Normal notation; every other unit shows plain
			// numbers.
			var value = NotationPurpose.Number;
			var originUnit = this.symbol2DMaterial.OriginUnits;



			if (originUnit == MaterialUnits.World)
			{
				value = NotationPurpose.Normal;
			}



			var originXNvtBox = this.originXNvtBox;
			var originYNvtBox = this.originYNvtBox;

			originXNvtBox.NotationPurpose =
				originYNvtBox.NotationPurpose = value; 
		}

		#endregion
		#region Symbol

		/// <summary>
		/// 記号名表示 <see cref="TextBoxEx"/> を更新します。
		/// </summary>
		private void UpdateSymbolNameTextBox()
		{
			// When the key is not in the map, symbol stays unset and the text box gets no name
			// through the null-conditional below.
			this.Model.SymbolMap.TryGetValue(this.symbol2DMaterial.SymbolKey, out SymbolItem symbol);



			var symbolKeyTextBox = this.symbolKeyTextBox;



			symbolKeyTextBox.Text = symbol?.Name;
		}

		#endregion
		#region E.G.

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void scaleRadioButton_Click(object sender, RoutedEventArgs e)
		{
			// Only a checked world button counts as world scale; unchecked or indeterminate counts
			// as paper scale.
			var checks = this.worldScaleRadioButton.IsChecked;



			var isWorldScale = checks == true;



			// Clicking the already-selected scale does nothing; a real change updates only the
			// notation, without a preview refresh.
			if (isWorldScale == this.symbol2DMaterial.IsWorldScale)
			{
				return;
			}



			this.symbol2DMaterial.IsWorldScale = isWorldScale;



			this.UpdateNotationSituation();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void symbolBrowseButton_Click(object sender, RoutedEventArgs e)
		{
			var symbolMapDialog = new SymbolMapDialog(this.Model, true)
			{
				SelectedKey = this.symbol2DMaterial.SymbolKey,

				Owner = WindowUtility.GetWindowFromVisual(this)
			};



			var showsDialog = symbolMapDialog.ShowDialog();



			if (showsDialog != true)
			{
				return;
			}



			this.symbol2DKeyValue = symbolMapDialog.SelectedKey;

			// Clearing the selection leaves symbol2DKeyValue null for the set content, while the
			// material stores uint.MaxValue because its key is not nullable.
			this.symbol2DMaterial.SymbolKey = this.symbol2DKeyValue ?? uint.MaxValue;



			this.UpdateSymbolNameTextBox();



			this.UpdatePreview();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void symbolSizeTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
		{
			// This returns while Update is filling the controls.
			if (this.isIUCallbackLocked)
			{
				return;
			}



			var symbolSizeValue = this.symbolSizeNvtBox.Value;

			// A cleared box leaves the material's size unchanged; the same holds for pitch, shift
			// ratio, direction and origin.
			if (symbolSizeValue == null)
			{
				return;
			}



			this.symbol2DMaterial.SymbolSize = (double)symbolSizeValue;

			this.UpdatePreview();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pitchTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
		{
			if (this.isIUCallbackLocked)
			{
				return;
			}



			var value = e.NewValue;

			if (value == null)
			{
				return;
			}



			// The pitch is read, the component chosen by sender is changed, and the result is
			// written back through the Pitch setter.
			var pitch = this.symbol2DMaterial.Pitch;



			if (sender == this.pitchXNvtBox)
			{
				pitch.X = (double)value;
			}
			else if (sender == this.pitchYNvtBox)
			{
				pitch.Y = (double)value;
			}



			this.symbol2DMaterial.Pitch = pitch;

			this.UpdatePreview();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void shiftRatioTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
		{
			if (this.isIUCallbackLocked)
			{
				return;
			}



			var shiftRatioValue = this.shiftRatioNvtBox.Value;

			if (shiftRatioValue == null)
			{
				return;
			}



			this.symbol2DMaterial.ShiftRatio = (double)shiftRatioValue;

			this.UpdatePreview();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void directionTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
		{
			if (this.isIUCallbackLocked)
			{
				return;
			}



			var directionValue = this.directionNvtBox.Value;

			if (directionValue == null)
			{
				return;
			}



			this.symbol2DMaterial.Direction = (double)directionValue;

			this.UpdatePreview();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void originUnits_Click(object sender, RoutedEventArgs e)
		{
			var radioButton = (RadioButton)sender;
			var origin = (MaterialUnits)radioButton.Tag;



			var oldOrigin = this.symbol2DMaterial.OriginUnits;

			// When units were mixed, clicking the button for the material's current unit still
			// applies, so the user can confirm one unit for all elements and enable the origin
			// boxes.
			if (this.isOriginUnitsSingular && origin == oldOrigin)
			{
				return;
			}



			this.symbol2DMaterial.OriginUnits = origin;

			this.isOriginUnitsSingular = true;

			this.originXNvtBox.IsEnabled =
				this.originYNvtBox.IsEnabled = true;

			this.UpdateOriginNotationPurpose();

			this.UpdatePreview();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void originTextBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
		{
			if (this.isIUCallbackLocked)
			{
				return;
			}



			var value = e.NewValue;

			if (value == null)
			{
				return;
			}



			var origin = this.symbol2DMaterial.Origin;

			if (sender == this.originXNvtBox)
			{
				origin.X = (double)value;
			}
			else if (sender == this.originYNvtBox)
			{
				origin.Y = (double)value;
			}



			this.symbol2DMaterial.Origin = origin;

			this.UpdatePreview();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frameIsVisibleCheckBox_Click(object sender, RoutedEventArgs e)
		{
			// An indeterminate check box counts as hidden.
			this.symbol2DMaterial.FrameIsVisible = this.frameIsVisibleCheckBox.IsChecked ?? false;

			this.UpdatePreview();
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void feelCheckBox_Click(object sender, RoutedEventArgs e)
		{
			// This is also called from Update; it sets updatesAll each time, which Update then
			// overwrites with its own argument.
			var isFeelEnabled = this.feelCheckBox.IsChecked ?? false;



			var symbol2DMaterial = this.symbol2DMaterial;

			if (isFeelEnabled)
			{
				// An existing feel is kept, and only a missing one is replaced by the feel
				// captured at the last Update.
				if (symbol2DMaterial.Feel == null)
				{
					symbol2DMaterial.Feel = this.InitialMaterialFeel;
				}



				this.feelButton.IsEnabled = true;
			}
			else
			{
				symbol2DMaterial.Feel = null;



				this.feelButton.IsEnabled = false;
			}



			this.updatesAll = true;
		}

		/// <summary>
		/// Callback Method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void feelButton_Click(object sender, RoutedEventArgs e)
		{
			// The dialog is given the material's current Feel, and the page reacts only by setting
			// updatesAll on OK.
			var perspectiveDialog =
				new MaterialFeelDialog(
					this.Model,
					this.symbol2DMaterial.Feel
					)
				{
					Owner = WindowUtility.GetWindowFromVisual(this)
				};



			var showsDialog = perspectiveDialog.ShowDialog();
			


			if (showsDialog != true)
			{
				return;
			}
			
			// Cancelling leaves updatesAll as it was.
			this.updatesAll = true;
		}
		#endregion
	}
}
