/*
 * A WPF dialog for editing the model's figure map, a set of figure items stored under unsigned
 * keys, each with a name, visibility, coordinate system type, origin, angle and scaling. Loading
 * opens an update and edit session on the figure map and the model. Control handlers then write
 * straight into the selected item views while the session stays open. OK validates, regulates the
 * model and commits; closing any other way discards the edit. Selection changes copy the selected
 * items' values into the controls with isSettingUI raised so the change handlers ignore those
 * writes, and keys are stored zero-based but shown one-based.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    public sealed partial class FigureSettingDialog : Window
    {
        private readonly Model model;
        private readonly Section section;
        /// <summary>
        /// Key to preselect when the dialog loads; after OK it holds the key selected at that
        /// moment.
        /// </summary>
        private uint? selectedValue;
        /// <summary>
        /// Raised while OnSelectionChanged fills the controls, so the change handlers do not write
        /// those values back into the items.
        /// </summary>
        private bool isSettingUI;
        /// <summary>
        /// Static, so it applies to every dialog instance; false collapses the coordinate system
        /// type label and panel on load.
        /// </summary>
        public static bool ShowsCoordinateSystemType = true;

        public FigureSettingDialog(Model model,Section section)
        {
            InitializeComponent();

            this.model=model;
            this.section=section;

            NotationUIService.SetNotationManager(this,Model.NotationManager);
        }
        /// <summary>
        /// With no section, the list box is given a null section.
        /// </summary>
        public FigureSettingDialog(Model model) : this(model,null)
        {
        }

        private Model Model
        {
            get
            {
                return this.model;
            }
        }
        private Section Section
        {
            get
            {
                return this.section;
            }
        }
        private FigureMap FigureMap
        {
            get
            {
                return this.Model.FigureMap;
            }
        }

        public uint? SelectedValue
        {
            get
            {
                return this.selectedValue;
            }
            set
            {
                this.selectedValue=value;
            }
        }

        /// <summary>
        /// Opens the figure map update, then the model update, then the model edit, and EndUpdate
        /// closes them in reverse. It is called once on Loaded and must be matched by exactly one
        /// EndUpdate, either from OK (apply) or from Closed (discard).
        /// </summary>
        private void BeginUpdate()
        {
            this.FigureMap.BeginUpdate();
            this.Model.BeginUpdate();
            this.Model.BeginEdit(Resources_.FigureSettingDialog.Edit);
        }
        /// <summary>
        /// When applying, the model is regulated from the figure map before the edit ends;
        /// otherwise the edit is discarded first, so EndEdit closes an empty edit.
        /// </summary>
        private void EndUpdate(bool apply)
        {
            if(apply)
            {
                this.FigureMap.RegulateModel();
            }
            else
            {
                this.Model.DiscardEdit();
            }
            this.Model.EndEdit();
            this.Model.EndUpdate(apply);
            this.FigureMap.EndUpdate(apply);
        }

        /// <summary>
        /// A given key places the item under that key, while a null key lets the figure map pick
        /// the key and return it. Either way the list box then gets a view bound to that key.
        /// </summary>
        private FigureListBox.ItemView AddItem(uint? key,FigureItem item)
        {
            uint k;
            if(key.HasValue)
            {
                k=key.Value;
                this.FigureMap.Add(k,item);
            }
            else
            {
                k=this.FigureMap.Add(item);
            }
            return this.listBox.CreateItemView(k,item);
        }

        /// <summary>
        /// Each list entry is invalidated before its map entry is removed.
        /// </summary>
        private void RemoveItems(IEnumerable<uint> keys)
        {
            foreach(uint key in keys)
            {
                this.listBox.InvalidateItem(key);
                this.FigureMap.Remove(key);
            }
        }

        /// <summary>
        /// Converts between coordinate-system scale and drawing scale by taking the reciprocal, so
        /// the same method serves both directions: 4 becomes 0.25 and 0.25 becomes 4. Null stays
        /// null, and a tiny value maps to 1 instead of dividing by almost zero.
        /// </summary>
        private double? ConvertToDrawingScale(double? coordinateSystemScale)
        {
            if(!coordinateSystemScale.HasValue)
            {
                return null;
            }
            double scale=coordinateSystemScale.Value;
            if(RealType.IsTiny(scale))
            {
                return 1;
            }
            return 1/scale;
        }

        private void this_Loaded(object sender,RoutedEventArgs e)
        {
            if(!ShowsCoordinateSystemType)
            {
                this.coordinateSystemTypeLabel.Visibility=Visibility.Collapsed;
                this.coordinateSystemTypePanel.Visibility=Visibility.Collapsed;
            }

            this.listBox.SetModel(this.Model,this.Section);
            // The session starts only after the list is bound, so a close at any later point has
            // something for Closed to discard.
            this.BeginUpdate();

            // ListBox.SelectedKey is set here. It is necessary for the initial positioning of the list.
            uint? focusKey=this.SelectedValue;
            if(focusKey.HasValue)
            {
                // The requested key is applied only when its value is below the item count;
                // otherwise nothing is preselected.
                if((long)focusKey.Value<this.listBox.Items.Count)
                {
                    this.listBox.SelectedKey=this.SelectedValue.Value;
                    this.listBox.ScrollIntoView(this.listBox.SelectedItem);
                }
            }
            else if(this.listBox.Items.Count!=0)
            {
                this.listBox.SelectedIndex=0;
            }

            if(!this.listBox.HasItems)
            {
                // An empty list cannot take focus, so focus moves on to the next control.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else
            {
                ControlHelper.ListBoxSetFocus(this.listBox,true);
            }
        }
        private void this_Closed(object sender,EventArgs e)
        {
            // DialogResult is true only after okButton_Click has already committed, so every other
            // close discards the edit.
            if(this.DialogResult!=true)
            {
                this.EndUpdate(false);
            }
        }

        private void listBox_SelectionChanged(object sender,SelectionChangedEventArgs e)
        {
            this.OnSelectionChanged();
        }

        private void addButton_Click(object sender,RoutedEventArgs e)
        {
            var item=new FigureItem();
            FigureListBox.ItemView itemView=this.AddItem(null,item);
            // The new name uses the one-based key, so an item stored under key 4 is numbered 5.
            item.Name=string.Format(Resources_.FigureSettingDialog.CreatedName,itemView.Key+1);
            this.listBox.SelectedKey=itemView.Key;
            this.listBox.ScrollIntoView(itemView);
        }

        private void deleteButton_Click(object sender,RoutedEventArgs e)
        {
            int index=this.listBox.SelectedIndex;
            uint[] keys=this.listBox.SelectedItems.Cast<FigureListBox.ItemView>().Select(item => item.Key.Value).ToArray();
            // If any selected key is in use, nothing is deleted.
            if(keys.Any(key => this.listBox.IsInUse(key)))
            {
                TrendXApplication.MessageBox(this,Resources_.FigureSettingDialog.ItemInUse,MessageBoxButton.OK,MessageBoxImage.Error);
                ControlHelper.ListBoxSetFocus(this.listBox,true);
                return;
            }

            this.RemoveItems(keys);
            // The old index is clamped to the shortened list. With index 5 and 5 items left, item
            // 4 is selected; with an empty list the index becomes -1 and nothing is selected.
            if(index>=this.listBox.Items.Count)
            {
                index=this.listBox.Items.Count-1;
            }
            if(index>=0)
            {
                this.listBox.SelectedIndex=index;
            }
        }

        /// <summary>
        /// Moves every selected item by the same offset, so that the smallest selected key lands on
        /// the one-based number typed in keyTextBox.
        /// </summary>
        private void applyKeyButton_Click(object sender,RoutedEventArgs e)
        {
            var dic=new Dictionary<uint,FigureListBox.ItemView>();
            foreach(FigureListBox.ItemView item in this.listBox.SelectedItems)
            {
                // Dictionary.Add throws if two selected views share a key.
                dic.Add(item.Key.Value,item);
            }

            uint min=uint.MaxValue;
            var keys=new UniformValue<uint>();
            bool isInUse=false;
            foreach(var pair in dic)
            {
                uint key=pair.Key;
                isInUse=this.listBox.IsInUse(key);
                if(isInUse)
                {
                    // The first in-use key stops the scan, and the whole move is refused below.
                    break;
                }
                keys.Add(key);
                if(key<min)
                {
                    min=key;
                }
            }

            if(isInUse)
            {
                TrendXApplication.MessageBox(this,Resources_.FigureSettingDialog.KeyInUse,MessageBoxButton.OK,MessageBoxImage.Error);
                ControlHelper.ListBoxSetFocus(this.listBox,true);
                return;
            }
            // Nothing is selected, so there is nothing to move.
            if(keys.IsNone)
            {
                return;
            }

            double? start=this.keyTextBox.Length;
            if(!start.HasValue)
            {
                return;
            }

            ValidationResult result=this.keyTextBox.ValidationRule.Validate(this.keyTextBox.Text,CultureInfo.CurrentCulture);
            if(!result.IsValid)
            {
                TrendXApplication.MessageBox(this,Resources_.FigureSettingDialog.InvalidKey+result.ErrorContent.ToString(),MessageBoxButton.OK,MessageBoxImage.Error);
                this.keyTextBox.Focus();
                this.keyTextBox.Select(0,this.keyTextBox.Text.Length);
                return;
            }

            // Offset from the smallest key to the zero-based target. With selected keys 2, 3 and 5
            // (shown as 3, 4 and 6) and 10 typed, diff is 10-1-2=7, so the new keys are 9, 10 and
            // 12. The offset can be negative.
            int diff=(int)start.Value-1-(int)min;
            if(diff==0)
            {
                return;
            }

            int count=0;
            string duplicates=null;
            foreach(var pair in dic)
            {
                uint newKey=(uint)((long)pair.Key+diff);
                // A target key held by another selected item is not a clash, because that item is
                // removed before anything is re-added. Only targets held by unselected items are
                // counted.
                if(dic.ContainsKey(newKey)||!this.FigureMap.ContainsKey(newKey))
                {
                    continue;
                }

                count++;
                if(count!=1)
                {
                    duplicates+=',';
                }
                // At most ten clashing keys are listed, shown one-based; the eleventh appends the
                // ellipsis and ends the list.
                if(count>10)
                {
                    duplicates+=Resources_.FigureSettingDialog.Ellipsis;
                    break;
                }
                duplicates+=(newKey+1u).ToString();
            }

            if(count!=0)
            {
                TrendXApplication.MessageBox(this,Resources_.FigureSettingDialog.KeyAlreadyExists+duplicates,MessageBoxButton.OK,MessageBoxImage.Error);
                this.keyTextBox.Focus();
                this.keyTextBox.Select(0,this.keyTextBox.Text.Length);
                return;
            }

            // All selected items are removed before any is re-added, so moves onto keys that other
            // selected items are leaving do not collide.
            this.RemoveItems(dic.Keys);
            FigureListBox.ItemView itemFocused=null;
            foreach(var pair in dic)
            {
                uint newKey=(uint)((long)pair.Key+diff);
                FigureListBox.ItemView itemView=this.AddItem(newKey,pair.Value.Item);
                this.listBox.SelectedItems.Add(itemView);
                // The view that came from the smallest old key is the one scrolled into view.
                if(pair.Key==min)
                {
                    itemFocused=itemView;
                }
            }

            if(itemFocused!=null)
            {
                this.listBox.ScrollIntoView(itemFocused);
            }
        }

        private void keyTextBox_GotKeyboardFocus(object sender,RoutedEventArgs e)
        {
            // While a key is being typed, Enter triggers the key move instead of OK; the
            // lost-focus handler restores OK as the default.
            this.applyKeyButton.IsDefault=true;
            this.okButton.IsDefault=false;
        }
        private void keyTextBox_LostKeyboardFocus(object sender,RoutedEventArgs e)
        {
            this.applyKeyButton.IsDefault=false;
            this.okButton.IsDefault=true;
        }

        private void nameTextBox_TextChanged(object sender,TextChangedEventArgs e)
        {
            string newName;
            if(this.isSettingUI)
            {
                return;
            }
            else if(!string.IsNullOrEmpty(this.nameTextBox.Text))
            {
                newName=this.nameTextBox.Text;
            }
            else
            {
                // Clearing the text gives every selected item a null name rather than an empty
                // string.
                newName=null;
            }

            foreach(FigureListBox.ItemView item in this.listBox.SelectedItems)
            {
                item.Name=newName;
            }
        }

        private void styleCheckBox_Click(object sender,RoutedEventArgs e)
        {
            if(this.isSettingUI)
            {
                return;
            }

            var ncb=(CheckBox)sender;
            bool? value=ncb.IsChecked;

            // An indeterminate check state is ignored, so mixed visibility across the selection
            // stays unchanged.
            if(value==null)
            {
                return;
            }

            foreach(FigureListBox.ItemView item in this.listBox.SelectedItems)
            {
                // Only the visibility check box is handled; clicks from any other sender change
                // nothing.
                if(sender==this.isVisibleCheckBox)
                {
                    item.IsVisible=value.Value;
                }
            }
        }
        private void csTypeRadioButton_Click(object sender,RoutedEventArgs e)
        {
            if(this.isSettingUI)
            {
                return;
            }

            var rdb=(RadioButton)sender;
            // Each radio button's Tag holds the coordinate system type it stands for.
            var newValue=(FigureCoordinateSystemType)rdb.Tag;

            foreach(FigureListBox.ItemView item in this.listBox.SelectedItems)
            {
                item.CoordinateSystemType=newValue;
            }
        }

        private void OnSelectionChanged()
        {
            // Each property of the selected views is fed into its own Uniform accumulator, and the
            // accumulator's Value is what the matching control shows.
            UniformNullable<uint> keys=new UniformNullable<uint>();
            var fileName=new UniformString();
            var isVisible=new UniformValue<bool>();
            var coordinateSystemType=new UniformValue<FigureCoordinateSystemType>();
            var originX=new UniformValue<double>();
            var originY=new UniformValue<double>();
            var angle=new UniformValue<double>();
            var scalingX=new UniformValue<double>();
            var scalingY=new UniformValue<double>();
            foreach(FigureListBox.ItemView item in this.listBox.SelectedItems)
            {
                keys.Add(item.Key);
                fileName.Add(item.Name);
                isVisible.Add(item.IsVisible);
                coordinateSystemType.Add(item.CoordinateSystemType);
                originX.Add(item.OriginX);
                originY.Add(item.OriginY);
                angle.Add(item.Angle);
                scalingX.Add(item.ScalingX);
                scalingY.Add(item.ScalingY);
            }
            bool hasNull=keys.HasNull;
            // The attribute controls are enabled only when something is selected and no selected
            // key is null.
            bool isEnabled=!hasNull&&!keys.IsNone;

            this.isSettingUI=true;
            try
            {
                // In the present UI design, UI for setting the attribute of ListItem is made not be allowed when
                // nothing is selected.
                // The design of a nameTextBox as TextChanged fixation doesn't take nothing into consideration, so
                // it corresponds here.

                // Therefore, isEnabled is false in the case of nothing.
                this.deleteButton.IsEnabled=this.keyLabel.IsEnabled=this.keyStackPanel.IsEnabled
                    =this.nameLabel.IsEnabled=this.nameTextBox.IsEnabled
                    =this.coordinateSystemTypeLabel.IsEnabled=this.coordinateSystemTypePanel.IsEnabled
                    =this.originLabel.IsEnabled=this.originXTextBox.IsEnabled=this.originYTextBox.IsEnabled
                    =this.angleLabel.IsEnabled=this.angleTextBox.IsEnabled
                    =this.scalingLabel.IsEnabled=this.scalingXStackPanel.IsEnabled=this.scalingYStackPanel.IsEnabled=isEnabled;

                this.isVisibleCheckBox.IsChecked=false;

                // The key is shown one-based; a null key value stays null.
                this.keyTextBox.Length=(keys.Value+1u);
                this.nameTextBox.Text=fileName.Value;
                this.isVisibleCheckBox.IsChecked=isVisible.Value;
                foreach(RadioButton rdb in this.coordinateSystemTypePanel.Children)
                {
                    // Unless the whole selection has one coordinate system type, every radio
                    // button is cleared.
                    if(!coordinateSystemType.IsSingular)
                    {
                        rdb.IsChecked=false;
                    }
                    else
                    {
                        var tag=(FigureCoordinateSystemType)rdb.Tag;
                        rdb.IsChecked=coordinateSystemType.SingularValue==tag;
                    }
                }
                this.originXTextBox.Value=originX.Value;
                this.originYTextBox.Value=originY.Value;
                this.angleTextBox.Value=angle.Value;
                // Stored scales are turned into drawing scales for display, and
                // OnSelectionOfCoordinateSystemValue turns them back.
                this.scalingXTextBox.Length=this.ConvertToDrawingScale(scalingX.Value);
                this.scalingYTextBox.Length=this.ConvertToDrawingScale(scalingY.Value);
            }
            finally
            {
                this.isSettingUI=false;
            }
        }
        private void coordinateSystemTextBox_ValueChanged(object sender,ValueChangedEventArgs<double?> e)
        {
            this.OnSelectionOfCoordinateSystemValue();
        }
        private void coordinateSystemTextBox_TextChanged(object sender,TextChangedEventArgs e)
        {
            this.OnSelectionOfCoordinateSystemValue();
        }
        /// <summary>
        /// Writes origin, angle and scaling from the text boxes into each selected item. A box with
        /// no value leaves that property as it is on every item, so mixed values survive edits to
        /// other fields.
        /// </summary>
        private void OnSelectionOfCoordinateSystemValue()
        {
            if(this.isSettingUI)
            {
                return;
            }

            double? originX=this.originXTextBox.Value;
            double? originY=this.originYTextBox.Value;
            double? angle=this.angleTextBox.Value;
            // The displayed drawing scale goes through the reciprocal again to become the stored
            // scale.
            double? scalingX=this.ConvertToDrawingScale(this.scalingXTextBox.Length);
            double? scalingY=this.ConvertToDrawingScale(this.scalingYTextBox.Length);
            foreach(FigureListBox.ItemView item in this.listBox.SelectedItems)
            {
                if(originX.HasValue)
                {
                    item.OriginX=originX.Value;
                }
                if(originY.HasValue)
                {
                    item.OriginY=originY.Value;
                }
                if(angle.HasValue)
                {
                    item.Angle=angle.Value;
                }
                if(scalingX.HasValue)
                {
                    item.ScalingX=scalingX.Value;
                }
                if(scalingY.HasValue)
                {
                    item.ScalingY=scalingY.Value;
                }
            }
        }

        private void okButton_Click(object sender,RoutedEventArgs e)
        {
            // If validation fails, the dialog stays open and the session stays open.
            if(!ValidationCheckHelper.Validate(this,true))
            {
                return;
            }

            // The session is committed before the selected key is read and before the command
            // managers are told the figure map changed.
            this.EndUpdate(true);
            this.SelectedValue=this.listBox.SelectedKey;
            foreach(var element in this.Model.CommandManagers)
            {
                element.RefreshCommand();
                element.SetCancelsOnResume();
                element.InvokeMessage(CommandMessage.FigureMapChanged);
            }

            UIContentsManager.UpdateElementsFromContents(ViewControl.UIContents);
            // Set last, so that the Closed handler sees true and does not discard the committed
            // edit.
            this.DialogResult=true;
        }
    }
}
