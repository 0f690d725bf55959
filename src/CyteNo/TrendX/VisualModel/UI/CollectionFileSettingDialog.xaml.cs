/*
 * Shows a dialog for editing the lists of collection files for up to four kinds: 2D material, 3D
 * material, symbol and part. The constructor creates and loads a setting object only for the kinds
 * offered, and collectionFileType picks which one Setting, CreateCollectionFile and the list view
 * work on. Every list edit goes through that setting and then rebuilds the list from it with
 * UpdateFilesList, wrapping each entry in a FileView so the name and path boxes write straight
 * into the entries. isLoading mutes the selection and text handlers during the Loaded setup, and
 * only okButton_Click writes the loaded settings back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.CollectionFiles;
using Key = System.Windows.Input.Key;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	///   コレクションファイルの設定を行うダイアログです。
	/// </summary>
	public sealed partial class CollectionFileSettingDialog : Window
	{
		/// <summary>
		/// Each of these four stays null unless its kind was offered to the constructor;
		/// okButton_Click saves every one that is not null.
		/// </summary>
		private readonly Material2DCollectionFileSetting? material2DSetting;
		private readonly Material3DCollectionFileSetting? material3DSetting;
		private readonly SymbolCollectionFileSetting? symbolSetting;
		private readonly PartCollectionFileSetting? partSetting;
		/// <summary>
		/// The kind now shown; it decides which setting Setting returns and which file class
		/// CreateCollectionFile builds.
		/// </summary>
		private CollectionFileType collectionFileType;
		/// <summary>
		/// True only inside this_Loaded, so that the selection and text-change handlers do not
		/// react to the initial setup.
		/// </summary>
		private bool isLoading;

		/// <summary>
		/// The loop variable shadows the field of the same name, so the field is set only after the
		/// loop, from initialCollectionFileType.
		/// </summary>
		private CollectionFileSettingDialog(CollectionFileType[] availableCollectionFileTypes, CollectionFileType initialCollectionFileType)
		{
			this.InitializeComponent();           

			if (availableCollectionFileTypes.Length == 0)
			{
				// An empty array means every kind is offered, and the first of them, Material2D,
				// is shown first, whatever initial type was passed.
				availableCollectionFileTypes = [CollectionFileType.Material2D, CollectionFileType.Material3D, CollectionFileType.Symbol, CollectionFileType.Part];
				initialCollectionFileType    = availableCollectionFileTypes[0];
			}
			// With a single kind there is nothing to choose, so the type grid is hidden and the
			// kind's label is prefixed to the title instead of showing a radio button.
			Boolean isOnlyOne = availableCollectionFileTypes.Length == 1;
			foreach (CollectionFileType collectionFileType in availableCollectionFileTypes)
			{
				CollectionFileSetting? collectionFileSetting = null;
				RadioButton?           radioButton           = null;
				switch (collectionFileType)
				{
					case CollectionFileType.Material3D:
						this.material3DSetting = new Material3DCollectionFileSetting();
						this.material3DSetting.Load();
						collectionFileSetting = this.material3DSetting;
						radioButton           = this.material3DRadioButton;
						break;
					case CollectionFileType.Material2D:
						this.material2DSetting = new Material2DCollectionFileSetting();
						this.material2DSetting.Load();
						collectionFileSetting = this.material2DSetting;
						radioButton           = this.material2DRadioButton;
						break;

					case CollectionFileType.Symbol:
						this.symbolSetting = new SymbolCollectionFileSetting();
						this.symbolSetting.Load();
						collectionFileSetting = this.symbolSetting;
						radioButton           = this.symbolRadioButton;
						break;

					case CollectionFileType.Part:
						this.partSetting = new PartCollectionFileSetting();
						this.partSetting.Load();
						collectionFileSetting = this.partSetting;
						radioButton           = this.partRadioButton;
						break;
				}
				if (isOnlyOne)
				{
					if (collectionFileSetting != null)
					{
						this.Title = collectionFileSetting.Label + this.Title;
					}
					this.typeGrid.Visibility = Visibility.Collapsed;
				}
				else if (radioButton != null)
				{
					radioButton.Visibility = Visibility.Visible;
				}
			}
			// The matching radio button cannot be checked yet; this_Loaded finds it by its Tag.
			this.collectionFileType = initialCollectionFileType;


			this.Loaded += new RoutedEventHandler(this_Loaded);
		}
		/// <summary>
		///   Collectionファイルの設定を行うダイアログのインスタンスを初期化します。
		/// </summary>
		/// <param name="collectionFileTypes">
		///   利用可能なコレクションファイルの種類です。
		/// </param>
		public CollectionFileSettingDialog(params CollectionFileType[] collectionFileTypes)
			: this(collectionFileTypes, collectionFileTypes.Length != 0 ? collectionFileTypes[0] : default(CollectionFileType))
		{}

		/// <summary>
		///   Collectionファイルの設定を行うダイアログのインスタンスを初期化します。
		/// </summary>
		/// <param name="initialCollectionFileType">
		///   最初に表示するコレクションファイルの種類です。
		/// </param>
		public CollectionFileSettingDialog(CollectionFileType initialCollectionFileType)
			: this([initialCollectionFileType], initialCollectionFileType)
		{}
		/// <summary>
		/// Returns null for a kind whose setting was never loaded; callers dereference it with !,
		/// so collectionFileType must always name a kind loaded in the constructor.
		/// </summary>
		private CollectionFileSetting? Setting
		{
			get
			{
				return this.collectionFileType switch
				{
				   CollectionFileType.Material2D => this.material2DSetting,
				   CollectionFileType.Material3D => this.material3DSetting,
				   CollectionFileType.Symbol     => this.symbolSetting,
				   CollectionFileType.Part       => this.partSetting,
				   _                             => null,
				};
			}
		}
		private IEnumerable<FileView> SelectedFiles
		{
			get { return this.fileListView.SelectedItems.Cast<FileView>(); }
		}
		/// <summary>
		/// Both material kinds share MaterialCollectionFile; only the setting objects differ.
		/// </summary>
		private CollectionFile? CreateCollectionFile(String fileName)
		{
			return this.collectionFileType switch
			{
				CollectionFileType.Material2D => new MaterialCollectionFile(fileName),
				CollectionFileType.Material3D => new MaterialCollectionFile(fileName),
				CollectionFileType.Symbol     => new SymbolCollectionFile(fileName),
				CollectionFileType.Part       => new PartCollectionFile(fileName),
				_                             => null,
			};
		}

		/// <summary>
		/// Each call wraps the entries in new FileView objects, so any earlier selection no longer
		/// matches; the selection is cleared, and callers select again by index.
		/// </summary>
		private void UpdateFilesList()
		{
			var setting = this.Setting;
			this.fileListView.ItemsSource = setting!.Files.Select(file => new FileView(file)).ToArray();
			this.fileListView.UnselectAll();
		}
		/// <summary>
		/// Up is enabled unless the first item is selected, Down unless the last is, Delete when
		/// anything is selected, and Browse only for exactly one; the text boxes show the
		/// UniformString values built from all selected names and paths.
		/// </summary>
		private void UpdateFileEditor()
		{
			var values      = new UniformString();
			var paths       = new UniformString();
			var selectedIndices = this.fileListView.SelectedItems;
			var files         = this.fileListView.Items.Cast<FileView>().ToArray();
			if (files.Length > 0)
			{
				this.upButton.IsEnabled                     = !selectedIndices.Contains(files[0]);
				this.downButton.IsEnabled                   = !selectedIndices.Contains(files[files.Length - 1]);
				this.deleteButton.IsEnabled                 = selectedIndices.Count != 0;
				this.pathBrowseButton.IsEnabled             = selectedIndices.Count == 1;
				foreach (FileView fileView in this.SelectedFiles)
				{
					values.Add(fileView.Name);
					paths.Add(fileView.Path);
				}
				this.nameTextBox.Text = values.Value;
				this.pathTextBox.Text = paths.Value;
			}
			else
			{
				// An empty list disables all four buttons and clears both text boxes.
				this.deleteButton.IsEnabled     = this.downButton.IsEnabled       = this.upButton.IsEnabled        = this.pathBrowseButton.IsEnabled    = false;
				this.nameTextBox.Text = this.pathTextBox.Text = null;
			}
		}
		/// <summary>
		/// Indices are positions in the current Items; they are added to the selection without
		/// clearing it, so this is called right after UpdateFilesList.
		/// </summary>
		private void SelectFiles(IEnumerable<Int32> indices)
		{
			var files = this.fileListView.Items.Cast<FileView>().ToArray();
			foreach (var index in indices)
			{
				var file = files[index];
				this.fileListView.SelectedItems.Add(file);
			}
		}
		/// <summary>
		/// Every child of typeButtonPanel is cast to a RadioButton whose Tag holds a
		/// CollectionFileType.
		/// </summary>
		private void this_Loaded(Object sender, RoutedEventArgs e)
		{
			this.isLoading = true;
			foreach (var child in this.typeButtonPanel.Children)
			{
				RadioButton radioButton = (RadioButton)child;
				CollectionFileType       collectionFileType = (CollectionFileType)radioButton.Tag;
				if (collectionFileType == this.collectionFileType)
				{
					radioButton.IsChecked = true;
					break;
				}
			}
			this.UpdateFilesList();
			this.fileListView.SelectedIndex = 0;
			// Called directly because the selection change just above is ignored while isLoading
			// is set; the text boxes it fills are likewise not written back to the files.
			this.UpdateFileEditor();
			this.isLoading = false;
			this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		private void fileListView_SelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
			if (this.isLoading)
			{
				return;
			}
			this.UpdateFileEditor();
		}
		private void fileListView_KeyDown(Object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				// Delete in the list behaves like the Delete button, and marking the key handled
				// stops further processing of it.
				case Key.Delete:
					this.deleteButton_Click(sender, e);
					e.Handled = true;
					break;
			}
		}
		private void nameTextBox_TextChanged(Object sender, TextChangedEventArgs e)
		{
			if (this.isLoading)
			{
				return;
			}
			var name = this.nameTextBox.Text;
			// Empty text is ignored, so clearing the box, or the null that UpdateFileEditor sets
			// for an empty list, never blanks a name.
			if (String.IsNullOrEmpty(name))
			{
				return;
			}
			var selectedFiles = this.SelectedFiles;
			// With several files selected, each gets the same typed name.
			foreach (var fileView in selectedFiles)
			{
				fileView.Name = name;
			}
		}
		private void pathTextBox_TextChanged(Object sender, TextChangedEventArgs e)
		{
			if (this.isLoading)
			{
				return;
			}
			var path = this.pathTextBox.Text;
			// Same rule as for the name: empty text changes no path.
			if (String.IsNullOrEmpty(path))
			{
				return;
			}
			var selectedFiles = this.SelectedFiles;
			foreach (var fileView in selectedFiles)
			{
				fileView.Path = path;
			}
		}

		/// <summary>
		/// Takes the kind from the checked radio button, then shows that kind's list with its first
		/// entry selected.
		/// </summary>
		private void typeButton_Click(Object sender, RoutedEventArgs e)
		{
			foreach (var child in this.typeButtonPanel.Children)
			{
				RadioButton radioButton = (RadioButton)child;
				if (radioButton.IsChecked != true)
				{
					continue;
				}
				this.collectionFileType = (CollectionFileType)radioButton.Tag;
				break;
			}
			this.UpdateFilesList();
			this.fileListView.SelectedIndex = 0;
		}

		/// <summary>
		/// Serves both save and open dialogs through IFileDialog: it starts in the given file's
		/// folder, or in the setting's default folder when no name is given, and a folder that does
		/// not exist is left out.
		/// </summary>
		private void InitializeSaveFileDialog(IFileDialog dialog, String? fileName)
		{
			var setting = this.Setting;
			String? initialDirectory;
			if (!String.IsNullOrEmpty(fileName))
			{
				initialDirectory = Path.GetDirectoryName(fileName);
			}
			else
			{
				initialDirectory = setting!.GetActualDefaultFolder();
			}

			if (Directory.Exists(initialDirectory))
			{
				dialog.InitialDirectory = initialDirectory;
			}

			dialog.Filter = $"{setting!.Label}|{setting.FileExtension}";

			dialog.DereferenceLinks  = true;
			dialog.RestoreDirectory  = true;
		}
		/// <summary>
		/// Asks for a new file name, replaces any file already at that path with a freshly created
		/// collection file, and inserts it into the list.
		/// </summary>
		private void newButton_Click(Object sender, RoutedEventArgs e)
		{
			var dialog = new SaveFileDialog();
			this.InitializeSaveFileDialog(dialog, null);
			dialog.Title = AppResources.CollectionFileNewDialogTitle;
			var dialogResult = dialog.ShowDialog(this);
			if (dialogResult != true)
			{
				return;
			}
			var   filePath       = dialog.FileName;
			String fileName       = Path.GetFileNameWithoutExtension(filePath);
			try
			{
				using (var collectionFile = this.CreateCollectionFile(filePath))
				{
					if (File.Exists(filePath))
					{
						File.Delete(filePath);
					}
					collectionFile!.Create();
				}
			}
			catch
			{
				var message = String.Format(AppResources.CollectionFileCreationMessage, filePath);
				TrendXApplication.MessageBox(this, message, MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			var setting = this.Setting;
			var index   = this.fileListView.SelectedIndex;
			// With nothing selected the new file is appended; otherwise it goes before the
			// selected item, e.g. with three items and index 1 selected, the new file takes index
			// 1 and the old one moves to 2.
			if (index == -1)
			{
				index = this.fileListView.Items.Count;
			}
			setting!.InsertFile(index, fileName, filePath);

			this.UpdateFilesList();
			this.fileListView.SelectedIndex = index;
			this.fileListView.ScrollIntoView(this.fileListView.SelectedItem);
		}
		/// <summary>
		/// Adds existing files chosen in an open dialog, skipping any that fail CheckDatabase; the
		/// rest are inserted one after another from the selected index, e.g. selected 2 with A, B
		/// (bad), C gives A at 2, C at 3 and indices [2, 3].
		/// </summary>
		private void addButton_Click(Object sender, RoutedEventArgs e)
		{
			var dialog = new OpenFileDialog();
			this.InitializeSaveFileDialog(dialog, null);
			dialog.Title           = AppResources.CollectionFileAddDialogTitle;
			dialog.Multiselect     = true;
			var dialogResult = dialog.ShowDialog(this);
			if (dialogResult != true)
			{
				return;
			}
			var filePaths          = dialog.FileNames;
			var setting            = this.Setting;
			var hasError           = false;
			var indices            = new List<Int32>();
			var index              = this.fileListView.SelectedIndex;
			if (index == -1)
			{
				index = this.fileListView.Items.Count;
			}
			foreach (var filePath in filePaths)
			{
				var collectionFile = this.CreateCollectionFile(filePath);
				if (!collectionFile!.CheckDatabase())
				{
					hasError = true;
					continue;
				}

				var fileName = Path.GetFileNameWithoutExtension(filePath);
				setting!.InsertFile(index, fileName, filePath);
				indices.Add(index);
				index++;
			}
			if (hasError)
			{
				var message = String.Format(AppResources.CollectionFileAdditionMessage, setting!.Label);
				// A single file is named in the message; for several, a general prefix is used, as
				// the bad ones are not tracked.
				if (filePaths.Length == 1)
				{
					message = filePaths[0] + message;
				}
				else
				{
					message = AppResources.CollectionFileAdditionFilesMessage + message;
				}
				TrendXApplication.MessageBox(this, message, MessageBoxButton.OK, MessageBoxImage.Hand);
				// If every file failed there is nothing new to show or select.
				if (indices.Count == 0)
				{
					return;
				}
			}
			this.UpdateFilesList();
			this.SelectFiles(indices);
			this.fileListView.ScrollIntoView(this.fileListView.Items[indices[0]]);
		}
		/// <summary>
		/// Removes all selected entries, then selects the item that followed the last one removed.
		/// </summary>
		private void deleteButton_Click(Object sender, RoutedEventArgs e)
		{
			var setting           = this.Setting;
			var lastSelectedIndex = -1;
			var selectedFiles     = this.SelectedFiles;
			foreach (var selectedFile in selectedFiles)
			{
				var index = setting!.RemoveFile(selectedFile.Source);
				// RemoveFile returns the index the entry had at removal; e.g. removing items 1 and
				// 3 of five gives 1, then 2 (item 3 has shifted up), so index 2, the old item 4,
				// is selected; in the order 3 then 1 the count drops from 3 to 2, with the same
				// result.
				if (index >= lastSelectedIndex)
				{
					lastSelectedIndex = index;
				}
				else
				{
					lastSelectedIndex--;
				}
			}
			this.UpdateFilesList();
			// Past the end, or with nothing found, the last item is selected; an empty list leaves
			// nothing selected.
			if (lastSelectedIndex == -1 || lastSelectedIndex >= this.fileListView.Items.Count)
			{
				lastSelectedIndex =  this.fileListView.Items.Count - 1;
			}
			if (lastSelectedIndex != -1)
			{
				this.fileListView.SelectedIndex = lastSelectedIndex;
				this.fileListView.ScrollIntoView(this.fileListView.SelectedItem);
			}
		}
		/// <summary>
		/// Scanning top-down, each selected item swaps with the one above, so adjacent selections
		/// move as a block: A,B,C,D with B and C selected becomes B,A,C,D, then B,C,A,D, with
		/// indices [0, 1]. The button is disabled while the first item is selected, so index - 1 is
		/// never negative.
		/// </summary>
		private void upButton_Click(Object sender, RoutedEventArgs e)
		{
			var setting           = this.Setting;
			var selectedFiles_       = new HashSet<FileView>(this.SelectedFiles);
			var selectedFiles        = this.fileListView.ItemsSource.Cast< FileView>().ToArray();
			var selectedIndices      = new List<Int32>();
			for (Int32 index = 0; index < selectedFiles.Length; index++)
			{
				var selectedFile = selectedFiles[index];
				if (!selectedFiles_.Contains(selectedFile))
				{
					continue;
				}
				selectedFiles[index] = selectedFiles[index - 1];
				selectedFiles[index - 1] = selectedFile;
				selectedIndices.Add(index -1);
			}
			// The new order is written into the setting and the list rebuilt from it.
			setting!.SetFiles(selectedFiles.Select((@file) => @file.Source));
			this.UpdateFilesList();
			if (selectedIndices.Count > 0)
			{
				this.SelectFiles(selectedIndices);
				this.fileListView.ScrollIntoView(this.fileListView.Items[selectedIndices[0]]);
			}
		}
		/// <summary>
		/// The mirror of upButton_Click, scanning bottom-up: A,B,C,D with B and C selected becomes
		/// A,B,D,C, then A,D,B,C, with indices [3, 2]. The button is disabled while the last item
		/// is selected, so index + 1 stays in range.
		/// </summary>
		private void downButton_Click(Object sender, RoutedEventArgs e)
		{
			var setting           = this.Setting;
			var selectedFiles     = new HashSet<FileView>(this.SelectedFiles);
			var selectedFiles_       = this.fileListView.ItemsSource.Cast<FileView>().ToArray();
			var selectedIndices   = new List<Int32>();
			var index             = selectedFiles_.Length - 1;
			while (index >= 0)
			{
				var selectedFile = selectedFiles_[index];
				if (selectedFiles.Contains(selectedFile))
				{
					selectedFiles_[index] = selectedFiles_[index + 1];
					selectedFiles_[index + 1] = selectedFile;
					selectedIndices.Add(index + 1);
				}
				index--;
			}
			setting!.SetFiles(selectedFiles_.Select((@file) => @file.Source));
			this.UpdateFilesList();
			if (selectedIndices.Count > 0)
			{
				this.SelectFiles(selectedIndices);
				this.fileListView.ScrollIntoView(this.fileListView.Items[selectedIndices[0]]);
			}
		}
		/// <summary>
		/// Picks a replacement file for the single selected entry, starting from the folder of its
		/// current path.
		/// </summary>
		private void pathBrowseButton_Click(Object sender, RoutedEventArgs e)
		{
			var dialog = new OpenFileDialog();
			this.InitializeSaveFileDialog(dialog, this.pathTextBox.Text);
			dialog.Title = AppResources.CollectionFileAdditionDialogTitle;
			var dialogResult = dialog.ShowDialog(this);
			if (dialogResult != true)
			{
				return;
			}
			var   filePath       = dialog.FileName;
			var setting = this.Setting;
			var collectionFile = this.CreateCollectionFile(filePath);
			if (!collectionFile!.CheckDatabase())
			{
				var message = String.Format(AppResources.CollectionFileAdditionMessage2, filePath, setting!.Label);
				TrendXApplication.MessageBox(this, message, MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// Setting the text raises pathTextBox_TextChanged, which writes the new path into the
			// selected entry.
			this.pathTextBox.Text = filePath;
		}
		/// <summary>
		/// Saves every loaded setting, not only the one shown, so edits made before switching kinds
		/// are kept; setting DialogResult closes the modal dialog.
		/// </summary>
		private void okButton_Click(Object sender, RoutedEventArgs e)
		{
			if (this.material2DSetting != null)
			{
				this.material2DSetting.Save();
			}
			if (this.material3DSetting != null)
			{
				this.material3DSetting.Save();
			}
			if (this.symbolSetting != null)
			{
				this.symbolSetting.Save();
			}
			if (this.partSetting != null)
			{
				this.partSetting.Save();
			}
			this.DialogResult = true;
		}
		/// <summary>
		/// Wraps one setting entry for the list view: edits go straight into the entry, and
		/// PropertyChanged lets the view refresh its row.
		/// </summary>
		private sealed class FileView : INotifyPropertyChanged
		{
			private readonly CollectionFileSetting.File source;
			public FileView(CollectionFileSetting.File source)
			{
				this.source = source;
			}
			public CollectionFileSetting.File Source
			{
				get { return this.source; }
			}
			public String? Name
			{
				get { return this.Source.Name; }
				set
				{
					this.Source.Name = value;
					this.RaiseChanged(nameof(this.Name));
				}
			}
			public String? Path
			{
				get { return this.Source.Path; }
				set
				{
					this.Source.Path = value;
					this.RaiseChanged(nameof(this.Path));
				}
			}
			public event PropertyChangedEventHandler? PropertyChanged;
			private void RaiseChanged(String propertyName)
			{
				if (this.PropertyChanged == null)
				{
					return;
				}
				var args = new PropertyChangedEventArgs(propertyName);
				this.PropertyChanged.Invoke(this, args);
			}
		}
	}
}
