/*
 * Edits a collection item's name and description in a dialog. The constructor keeps the item, its
 * setting and the new/existing flag. On load, the text boxes are capped at the CollectionFile
 * length limits and filled from the item. OK writes both texts back.
 */
using System;
using System.Windows;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel.CollectionFiles;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// プロジェクトアイテムのプロパティダイアログを表します。
	/// </summary>
	sealed partial class CollectionItemDialog : WindowEx
	{
	//--------
	// Fields

		private readonly CollectionFile.ItemInformation info;
		private readonly CollectionFileSetting setting;
		private readonly bool isNew;

	//--------
	// Constructor

		public CollectionItemDialog(CollectionFile.ItemInformation info, CollectionFileSetting setting, Boolean isNew)
		{
			this.InitializeComponent();
			this.info = info;
			this.setting = setting;
			this.isNew = isNew;
			this.Loaded += this_Loaded;
		}

	//--------
	// Event handlers

		void this_Loaded(object sender, RoutedEventArgs e)
		{
			// The suffix depends on isNew: with label "X" the title is "X の新規設定" for a new item
			// and "X の設定" otherwise, because "{0} {1}" puts a space between them.
			this.Title = string.Format("{0} {1}", this.setting.Label, this.isNew ? "の新規設定" : "の設定");

			this.nameTextBox.MaxLength = CollectionFile.ItemNameMaxLength;
			this.descTextBox.MaxLength = CollectionFile.ItemDescriptionMaxLength;

			this.nameTextBox.Text = this.info.Name;
			this.descTextBox.Text = this.info.Description;

			this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
		}

		void okButton_Click(object sender, RoutedEventArgs e)
		{
			// This handler is the only code here that writes the text boxes back into info.
			this.info.Name = this.nameTextBox.Text;
			this.info.Description = this.descTextBox.Text;
			this.DialogResult = true;
		}
	}
}
