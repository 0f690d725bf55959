/*
 * Edits a solid material in a dialog page. Update loads the held material, plus optional
 * multi-element content, into the controls while color-change handling is suppressed. The control
 * handlers write edits back into the material and refresh the preview.
 * CreateSetElementOperationContent then packages the current control and material state into a set
 * operation. The shared m_updatesAll flag comes from Update, is raised by feel changes and is
 * passed into that content.
 */
using System;
using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed partial class SolidMaterialDialogPage
		: MaterialDialogPage
	{
		//==============================
		// construction and destruction

		public SolidMaterialDialogPage()
		{
			InitializeComponent();
		}

		//==============================
		// internals

		protected internal override Type MaterialType
		{
			get {return typeof(SolidMaterial);}
		}

		protected internal override Material Material
		{
			get {return m_material;}
			set {m_material = (SolidMaterial) value;}
		}

		protected internal override void Update(
			GetMaterialElementOperation operation,
			bool updatesAll)
		{
			m_suppressesEvents = true;

			InitialMaterialFeel = m_material.Feel;

			switch(UIType)
			{
				case MaterialUIType.Detailed:
					frameStackPanel.Visibility = Visibility.Visible;
					feelStackPanel.Visibility = Visibility.Collapsed;
					break;
				case MaterialUIType.Simple:
					frameStackPanel.Visibility = Visibility.Collapsed;
					feelStackPanel.Visibility = Visibility.Visible;
					break;
			}

			GetSolidMaterialElementOperationContent content = operation != null ?
				operation.Content as GetSolidMaterialElementOperationContent : null;

			Color color = ColorType.FromArgb(m_material.Color);
			// With no content, or when every selected element shares one color, the color becomes
			// the selection; otherwise it is only the default, so the box shows no chosen color.
			if(content == null
				|| ((UniformValue<uint>) content.Color).IsSingular)
				standardColorComboBox.SelectedColor = color;
			else
				standardColorComboBox.DefaultColor = color;

			frameIsVisibleCheckBox.IsChecked = m_material.FrameIsVisible;

			if(content != null)
			{
				// Content values replace the ones just read from the material.
				frameIsVisibleCheckBox.IsChecked = content.FrameIsVisible.Value;
				m_material.FrameIsVisible = ((UniformValue<bool>) content.FrameIsVisible).SingularValue;
			}

			feelCheckBox.IsChecked = m_material.Feel != null ?
				new bool? (true) : new bool? (false);

			if(content != null)
			{
				feelCheckBox.IsChecked = content.HasFeel.Value;
				m_material.Feel = ((UniformValue<MaterialFeel>) content.Feel).SingularValue;
			}

			// Called directly so the material feel and feel button match the checkbox state; it
			// also sets m_updatesAll to true, which the next line overwrites with the caller's
			// value, so this order matters.
			feelCheckBox_Click(this, new RoutedEventArgs());

			m_updatesAll = updatesAll;
			m_suppressesEvents = false;
		}

		protected internal override SetMaterialElementOperationContent CreateSetElementOperationContent()
		{
			bool? frameIsVisible = null;
			MaterialFeel feel = null;
			uint? color = null;

			frameIsVisible = frameIsVisibleCheckBox.IsChecked;

			feel = m_material.Feel;

			Color? internalSelectedColor = standardColorComboBox.InternalSelectedColor;
			// Color is sent only when the box holds its own selection; otherwise color stays null.
			if(internalSelectedColor.HasValue)
				color = ColorType.ToArgb(standardColorComboBox.SelectedColor);

			return new SetSolidMaterialElementOperationContent(
				frameIsVisible,
				m_updatesAll,
				feel,
				color);
		}

		//==============================
		// fields

		SolidMaterial m_material;

		bool m_updatesAll;
		bool m_suppressesEvents = false;

		//==============================
		// via

		void colorComboBox_SelectedColorChanged(object sender, ColorChangedEventArgs e)
		{
			// Set while Update assigns SelectedColor, so loading neither changes the material nor
			// refreshes the preview.
			if(m_suppressesEvents)
				return;

			m_material.Color = ColorType.ToArgb(e.NewColor);

			UpdatePreview();
		}

		void frameIsVisibleCheckBox_Click(
			object sender,
			RoutedEventArgs e)
		{
			m_material.FrameIsVisible = frameIsVisibleCheckBox.IsChecked == true;

			UpdatePreview();
		}

		void feelCheckBox_Click(
			object sender,
			RoutedEventArgs e)
		{
			bool? hasFeel = feelCheckBox.IsChecked;

			if(hasFeel == true)
			{
				// Re-checking keeps an existing feel, or else restores the feel captured at the
				// last Update.
				if(m_material.Feel == null)
					m_material.Feel = InitialMaterialFeel;
				feelButton.IsEnabled = true;
			}
			else
			{
				m_material.Feel = null;
				feelButton.IsEnabled = false;
			}

			m_updatesAll = true;
		}

		void feelButton_Click(
			object sender,
			RoutedEventArgs e)
		{
			bool? result;

			MaterialFeelDialog dialog = new MaterialFeelDialog(Model, m_material.Feel);
			dialog.Owner = WindowUtility.GetWindowFromVisual(this);
			result = dialog.ShowDialog();

			// Only an accepted dialog marks everything for update.
			if(result == true)
				m_updatesAll = true;
		}

		//==============================
	}
}
