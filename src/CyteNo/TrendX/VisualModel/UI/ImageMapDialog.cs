/*
 * Edits the image map of a model and can optionally return one chosen image key. The constructor
 * wraps each map entry in an ItemView inside a View collection. Loaded opens an edit session and
 * binds the list later, at data-binding priority. Add and delete go through View, which updates
 * both the list and the ImageMap. OK records the selected key and ends the session as not
 * canceled; closing the window without a true DialogResult ends it as canceled. The changed flag
 * decides whether a finished session is discarded when enablesResult is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// イメージマップを編集するためのダイアログです。
	/// </summary>
	public sealed partial class ImageMapDialog : WindowEx, IComponentConnector
	{
		/// <summary>
		/// Row object bound to the list box, pairing an image with its map key and holding a
		/// reference back to the dialog.
		/// </summary>
		private sealed class ItemView
		{
			private readonly ImageMapDialog dialog;
			private readonly uint key;
			private readonly Image item;
			/// <summary>
			/// Caches the result of ContainsKey, so the lookup runs at most once per row; null
			/// means it has not been computed yet.
			/// </summary>
			private bool? isInUse;

			public ItemView( ImageMapDialog dialog, uint key, Image item )
			{
				this.dialog = dialog;
				this.key = key;
				this.item = item;
			}

			public UInt32 Key
			{
				get { return this.key; }
			}

			public Image Item
			{
				get { return this.item; }
			}

			public String Name
			{
				get { return this.Item.Name; }
			}

			public ImageSource Source
			{
				get { return this.Item.Source; }
			}

			public Boolean IsInUse
			{
				get
				{
					if( !this.isInUse.HasValue )
					{
						this.isInUse = this.dialog.ContainsKey( this.key );
					}

					return this.isInUse.Value;
				}
			}
		}

		/// <summary>
		/// Keeps the bound collection and the dialog's ImageMap in step: each add or remove here
		/// changes both.
		/// </summary>
		private sealed class View : ObservableCollection<ItemView>
		{
			private readonly ImageMapDialog dialog;

			public View( ImageMapDialog dialog )
			{
				this.dialog = dialog;

				foreach( var pair in dialog.ImageMap )
				{
					var itemView = new ItemView( dialog, pair.Key, pair.Value );
					this.Add( itemView );
				}
			}

			public ItemView Add( Image item )
			{
				// The map assigns the key, and the row is built with that key, so row and map
				// entry always share it.
				var key = this.dialog.ImageMap.Add( item );
				var itemView = new ItemView( this.dialog, key, item );
				this.Add( itemView );
				return itemView;
			}

			/// <summary>
			/// Removes only the first row with this key, then removes the key from the map even if
			/// no row matched.
			/// </summary>
			public void Remove( UInt32 key )
			{
				for( var i = 0; i < this.Count; ++i )
				{
					if( this[ i ].Key == key )
					{
						this.RemoveAt( i );
						break;
					}
				}

				this.dialog.ImageMap.Remove( key );
			}
		}

		private readonly Model model;
		private readonly Boolean enablesResult;
		private readonly View view;
		/// <summary>
		/// Input and output at once: a key set before showing is preselected on load, and OK
		/// overwrites it with the final choice.
		/// </summary>
		private UInt32? selectedKey;
		/// <summary>
		/// True only while the initial binding in this_Loaded runs, so SelectionChanged events it
		/// raises do not reach UpdatePreview.
		/// </summary>
		private Boolean ignoreSelectionChange;
		private Boolean changed;
		/// <summary>
		/// Filled on first use from ImageMap.GetKeys and not rebuilt afterwards.
		/// </summary>
		private HashSet<UInt32> referenceKeys;

		/// <summary>
		/// <see cref="ImageMapDialog"/> の新しいインスタンスを生成します。
		/// </summary>
		public ImageMapDialog( Model model, Boolean enablesResult )
		{
			this.InitializeComponent();

			this.model = model;
			this.enablesResult = enablesResult;
			this.view = new View( this );

			this.Loaded += this.this_Loaded;
			this.Closed += this.this_Closed;
			this.addButton.Click += this.addButton_Click;
			this.deleteButton.Click += this.deleteButton_Click;
			this.editButton.Click += this.editButton_Click;
		}

		private ImageMap ImageMap
		{
			get { return this.model.ImageMap; }
		}

		/// <summary>
		/// ダイアログにより選択されたイメージ キーを取得または設定します。
		/// </summary>
		public UInt32? SelectedKey
		{
			get { return this.selectedKey; }
			set { this.selectedKey = value; }
		}

		/// <summary>
		/// この API はサポートされなくなりました。代わりに SelectedKey を使用してください。
		/// </summary>
		[Obsolete( "SelectedKey" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public UInt32? SelectedImageKey
		{
			get { return this.SelectedKey; }
			set { this.SelectedKey = value; }
		}

		private Boolean ContainsKey( UInt32 key )
		{
			if( this.referenceKeys == null )
			{
				this.referenceKeys = this.model.ImageMap.GetKeys();
			}

			return this.referenceKeys.Contains( key );
		}

		/// <summary>
		/// The OK button is enabled in every case when enablesResult is false, and when the list is
		/// empty; otherwise it needs exactly one selected row. For example, with five images and
		/// two selected, OK is disabled, Delete is enabled, Edit is disabled and the preview shows
		/// the selection count.
		/// </summary>
		private void UpdatePreview()
		{
			var totalCount = this.imageListBox.Items.Count;
			var selectedCount = this.imageListBox.SelectedItems.Count;

			this.deleteButton.IsEnabled = selectedCount != 0;
			this.editButton.IsEnabled = selectedCount == 1;

			if( !this.enablesResult )
			{
				this.okButton.IsEnabled = true;
			}
			else if( totalCount == 0 )
			{
				this.okButton.IsEnabled = true;
			}
			else
			{
				this.okButton.IsEnabled = selectedCount == 1;
			}

			switch( selectedCount )
			{
				case 0:
					this.previewNameTextBlock.Text = null;
					this.previewParameterTextBlock.Text = null;
					break;
				case 1:
					{
						var item = ( (ItemView)this.imageListBox.SelectedItem ).Item;
						var imageName = (String)null;
						var imageSizeString = (String)null;

						if( item != null )
						{
							imageName = item.Name;
							var source = item.Source;
							if( source != null )
							{
								// Size text comes from the image source, e.g. a 640 by 480 source
								// gives "640x480".
								imageSizeString = String.Format( "{0}x{1}", source.Width, source.Height );
							}
						}

						this.previewNameTextBlock.Text = imageName;
						this.previewParameterTextBlock.Text = imageSizeString;
					}
					break;
				default:
					this.previewNameTextBlock.Text = String.Format( "{0} 個選択中", selectedCount );
					this.previewParameterTextBlock.Text = null;
					break;
			}
		}

		/// <summary>
		/// Opens three nested scopes; EndEdit closes them in the reverse order.
		/// </summary>
		private void BeginEdit()
		{
			this.ImageMap.BeginUpdate();
			this.model.BeginUpdate();
			this.model.BeginEdit( "イメージマップの編集" );
		}

		/// <summary>
		/// Outcomes: canceled discards the edit and ends both updates with false. Not canceled with
		/// enablesResult false keeps the edit. Not canceled with enablesResult true discards the
		/// edit only when nothing was added, deleted or edited, yet still ends both updates with
		/// true.
		/// </summary>
		private void EndEdit( Boolean canceled )
		{
			var discardsEdit = default( Boolean );
			if( canceled )
			{
				discardsEdit = true;
			}
			else if( !this.enablesResult )
			{
				discardsEdit = false;
			}
			else
			{
				discardsEdit = !this.changed;
			}

			if( discardsEdit )
			{
				this.model.DiscardEdit();
			}

			this.model.EndEdit();
			this.model.EndUpdate( !canceled );
			this.ImageMap.EndUpdate( !canceled );
		}

		private void this_Loaded( Object sender, RoutedEventArgs e )
		{
			// Sorts the displayed rows by name; the index-based code in the delete handler relies
			// on this displayed order.
			var sortDescription = new SortDescription( "Name", ListSortDirection.Ascending );
			this.imageListBox.Items.SortDescriptions.Add( sortDescription );

			this.BeginEdit();

			// レイアウト更新（描画）前にビューを編集状態に更新すると、
			// 選択状態が解除されて多重アンドゥ記録が回避できない

			Dispatcher.CurrentDispatcher.BeginInvoke( new Action( () =>
			{
				Mouse.OverrideCursor = Cursors.Wait;
				this.ignoreSelectionChange = true;
				this.imageListBox.ItemsSource = this.view;

				if( this.SelectedKey != null )
				{
					// Selecting by value expects SelectedValue to map to an ItemView key, the same
					// way okButton_Click reads it back.
					this.imageListBox.SelectedValue = this.SelectedKey.Value;
				}
				else
				{
					if( this.view.Count != 0 )
					{
						this.imageListBox.SelectedIndex = 0;
					}
				}

				this.UpdatePreview();
				this.ignoreSelectionChange = false;
				Mouse.OverrideCursor = null;

				ItemsControlUtility.DelayScrollIntoViewAndFocus( this.imageListBox, this.imageListBox.SelectedItem );
			} ), DispatcherPriority.DataBind );
		}

		private void this_Closed( Object sender, EventArgs e )
		{
			// OK ends the edit itself before setting DialogResult to true, so this handler only
			// runs EndEdit for other ways of closing.
			if( this.DialogResult != true )
			{
				this.EndEdit( canceled: true );
			}
		}

		private void imageListBox_SelectionChanged( Object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			if( this.ignoreSelectionChange )
			{
				return;
			}

			this.UpdatePreview();
		}

		private void imageListBox_KeyDown( Object sender, System.Windows.Input.KeyEventArgs e )
		{
			switch( e.Key )
			{
				case System.Windows.Input.Key.Delete:
					// Goes through the same handler as the Delete button, so the same rule about
					// keys found by ContainsKey applies.
					this.deleteButton_Click( sender, e );
					e.Handled = true;
					break;
				default:
					break;
			}
		}

		private void imageListBox_MouseDoubleClick( Object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			if( !this.enablesResult )
			{
				return;
			}

			if( e.ChangedButton != System.Windows.Input.MouseButton.Left )
			{
				// 左ボタン以外は無視
				return;
			}

			// Double-clicks count only when they hit a visual inside the container of the selected
			// row; clicks on empty list space fall out at the hit test.
			var selectedItem = this.imageListBox.ItemContainerGenerator.ContainerFromIndex( this.imageListBox.SelectedIndex ) as System.Windows.Controls.ListBoxItem;
			if( selectedItem == null )
			{
				return;
			}

			// ダブルクリック位置が選択中の項目上であれば OK ボタンと同じ動作をします。

			var position = e.GetPosition( selectedItem );
			var hitResult = VisualTreeHelper.HitTest( selectedItem, position );
			if( hitResult == null )
			{
				// ヒットした項目がない。
				return;
			}

			if( hitResult.VisualHit == null )
			{
				return;
			}

			// Passes the mouse event arguments on as plain RoutedEventArgs.
			this.okButton_Click( sender, e );
			e.Handled = true;
		}

		/// <summary>
		/// イメージを追加します。
		/// </summary>
		private void addButton_Click( Object sender, RoutedEventArgs e )
		{
			var openFileDialog = ImageFileDialogFactory.CreateOpenDialog();
			openFileDialog.Multiselect = true;

			var dialogResult = openFileDialog.ShowDialog( this );
			// A null result, from a dialog closed without a choice, is treated as cancel.
			if( !( dialogResult ?? false ) )
			{
				return;
			}

			ImageFileDialogFactory.SetCurrentDirectory( openFileDialog );

			var fileNames = openFileDialog.FileNames;
			var selectFirstItem = true;

			this.imageListBox.Items.Refresh();
			this.imageListBox.UnselectAll();

			var exceptionCaught = false;

			foreach( var fileName in fileNames )
			{
				var path = fileName;
				// The name is the file name without its extension, e.g. a path ending in
				// "logo.png" gives "logo", which then passes through GetNewName.
				var itemName = System.IO.Path.GetFileNameWithoutExtension( path );
				itemName = this.ImageMap.GetNewName( itemName );

				try
				{
					var image = BitmapImage.CreateFromFile( itemName, path );
					var itemView = this.view.Add( image );
					this.changed = true;

					if( selectFirstItem )
					{
						// Only the first file that loads is selected, because the list was
						// unselected above.
						this.imageListBox.SelectedItems.Add( itemView );
						selectFirstItem = false;
					}
				}
				catch
				{
					// A failing file is skipped. Files already added stay in the map and changed
					// stays true.
					exceptionCaught = true;
				}
			}

			if( exceptionCaught )
			{
				String message;

				if( fileNames.Length == 1 )
				{
					message = String.Concat( new object[] { "ファイルを開けません。", '\n', fileNames[ 0 ] } );
				}
				else
				{
					message = "ファイルを開けませんでした。";
				}

				TrendXApplication.MessageBox( this, message, MessageBoxButton.OK, MessageBoxImage.Hand );
				// After an error the method returns before scrolling, so the new selection is not
				// scrolled into view.
				return;
			}

			ItemsControlUtility.DelayScrollIntoViewAndFocus( this.imageListBox, this.imageListBox.SelectedItem );
		}

		/// <summary>
		/// 選択中のイメージを削除します。
		/// </summary>
		private void deleteButton_Click( Object sender, RoutedEventArgs e )
		{
			var selectedItems = this.imageListBox.SelectedItems.Cast<ItemView>().ToArray();
			// Deletion is all or nothing: if any selected key is in the reference set, nothing is
			// removed and an error is shown.
			if( selectedItems.Any( view => ContainsKey( view.Key ) ) )
			{
				CyteNo.TrendX.ApplicationFramework.TrendXApplication.MessageBox( this, "使用中のイメージは削除できません。", MessageBoxButton.OK, MessageBoxImage.Hand );
				ControlHelper.ListBoxSetFocus( this.imageListBox, true );
				return;
			}

			// Refresh reapplies the sort, so the indices below follow the order the user sees.
			this.imageListBox.Items.Refresh();

			var selectedIndex = 0;
			// Finds the first selected row in display order so the selection can stay near it. For
			// example, with A, B, C, D and B and C selected, the index is 1; after removal the
			// list is A, D and D gets selected.
			for( var index = 0; index < this.imageListBox.Items.Count; ++index )
			{
				var itemView = (ItemView)this.imageListBox.Items[ index ];
				if( selectedItems.Contains( itemView ) )
				{
					selectedIndex = index;
					break;
				}
			}

			for( var i = 0; i < selectedItems.Length; ++i )
			{
				var itemView = selectedItems[ i ];
				// Each image is disposed before its row and map entry are removed.
				itemView.Item.Dispose();
				this.view.Remove( itemView.Key );
			}

			if( selectedIndex >= this.view.Count )
			{
				// If every row was removed, Count - 1 is -1, which clears the selection.
				selectedIndex = this.view.Count - 1;
			}

			this.imageListBox.SelectedIndex = selectedIndex;

			ItemsControlUtility.DelayScrollIntoViewAndFocus( this.imageListBox, this.imageListBox.SelectedItem );

			this.changed = true;
		}

		/// <summary>
		/// イメージのプロパティダイアログを起動します。
		/// </summary>
		private void editButton_Click( Object sender, RoutedEventArgs e )
		{
			// Assumes a single selected row, which holds when reached through the Edit button
			// because UpdatePreview enables it only then.
			var selectedItem = (ItemView)this.imageListBox.SelectedItem;

			var imagePropertyDialog = new ImagePropertyDialog( selectedItem.Item )
			{
				Owner = WindowUtility.GetWindowFromVisual( this )
			};
			var dialogResult = imagePropertyDialog.ShowDialog();
			if( dialogResult != true )
			{
				return;
			}

			this.changed = true;

			// プロパティ ダイアログで実行したリネームをリストボックスの並び順に反映
			this.imageListBox.ItemsSource = null;
			this.imageListBox.ItemsSource = this.view;

			// The same row object is selected again, because resetting ItemsSource clears the
			// selection.
			this.imageListBox.SelectedItem = selectedItem;

			ItemsControlUtility.DelayScrollIntoViewAndFocus( this.imageListBox, this.imageListBox.SelectedItem );
		}

		/// <summary>
		/// OK ボタンがクリックされたときの動作です。
		/// </summary>
		private void okButton_Click( Object sender, RoutedEventArgs e )
		{
			if( !ValidationCheckHelper.Validate( this, true ) )
			{
				return;
			}

			if( this.imageListBox.SelectedIndex == -1 )
			{
				this.SelectedKey = null;
			}
			else
			{
				// The cast requires SelectedValue to be the row's UInt32 key.
				var key = (UInt32)this.imageListBox.SelectedValue;
				this.SelectedKey = key;
			}

			// EndEdit must run before DialogResult is set, because setting DialogResult closes the
			// window and this_Closed then skips its own EndEdit.
			this.EndEdit( canceled: false );
			this.DialogResult = true;
		}
	}
}
