/*
 * A ribbon bar that lets the user change the start and end terminal shape and size of the selected
 * elements. Four nullable dependency properties are bound two-way to the combo boxes and size text
 * boxes. When one of them changes, its callback wraps a SetTerminalTypeElementOperation in a
 * BeginEdit/EndEdit unit so the change can be undone. In the other direction, UpdateContents
 * registers a SelectionWatcher, and UpdateState polls its IsChanged flag and reads the current
 * values back with GetTerminalTypeElementOperation. Size text boxes only push their value when
 * input is completed, through SizeTextBox_InputCompleted.
 */
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.VisualModel.Base2D;
using System.Windows;
using System.Windows.Data;

namespace CyteNo.TrendX.VisualModel.UI2D
{
    /// <summary>選択されている端子表示要素の端子の形と大きさを編集するためのリボンバーを表します。</summary>
    public class EditTerminalTypeRibbonBar : TerminalTypeRibbonBar
    {
        //############################################################
        //フィールド
        //############################################################

        private SelectionWatcher dw;

        //############################################################
        //コンストラクタ
        //############################################################

        /// <summary>新しい EditTerminalTypeRibbonBar インスタンスを生成します。</summary>
        public EditTerminalTypeRibbonBar()
            : base(true)
        {
            // All four size text boxes share one handler, which tells the plain and the nullable
            // box types apart at run time, because their value properties differ.
            startTerminalSizeTextBox.InputCompleted += SizeTextBox_InputCompleted;
            startSizeTextBox.InputCompleted += SizeTextBox_InputCompleted;
            endTerminalSizeTextBox.InputCompleted += SizeTextBox_InputCompleted;
            endSizeTextBoxNullable.InputCompleted += SizeTextBox_InputCompleted;
        }

        //############################################################
        //プロパティ
        //############################################################

        /// <summary>StartTerminalType 依存関係プロパティを識別します。</summary>
        public static readonly DependencyProperty StartTerminalTypeProperty =
            DependencyProperty.Register("StartTerminalType", typeof(TerminalType?), typeof(EditTerminalTypeRibbonBar),
                new UIPropertyMetadata(null, StartTerminalType_ValueChanged));

        /// <summary>指定オブジェクトの始端端子の形を取得または設定します。</summary>
        public TerminalType? StartTerminalType
        {
            // The default value is null, so the property holds no value until UpdateState or a
            // bound control sets one.
            get { return (TerminalType?)GetValue(StartTerminalTypeProperty); }
            set { SetValue(StartTerminalTypeProperty, value); }
        }

        /// <summary>
        /// An edit is issued only when the change is not internal, the start terminal is shown and
        /// the new value is non-null. For example, clearing the combo box to null, or a change
        /// while StartTerminalIsVisible is false, never reaches the model.
        /// </summary>
        private static void StartTerminalType_ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ribbonBar = (EditTerminalTypeRibbonBar)sender;
            if (!ribbonBar.IsChangingInternally && ribbonBar.StartTerminalIsVisible && e.NewValue != null)
                ribbonBar.SetStartTerminalType(((TerminalType?)e.NewValue).Value);
        }

        /// <summary>StartTerminalSize 依存関係プロパティを識別します。</summary>
        public static readonly DependencyProperty StartTerminalSizeProperty =
            DependencyProperty.Register("StartTerminalSize", typeof(double?), typeof(EditTerminalTypeRibbonBar),
                new UIPropertyMetadata(null, StartTerminalSize_ValueChanged));

        /// <summary>指定オブジェクトの始端端子の大きさを取得または設定します。</summary>
        public double? StartTerminalSize
        {
            get { return (double?)GetValue(StartTerminalSizeProperty); }
            set { SetValue(StartTerminalSizeProperty, value); }
        }

        /// <summary>
        /// Works like the type callback, but for the size. It fires when a size text box pushes its
        /// value through the explicit binding update.
        /// </summary>
        private static void StartTerminalSize_ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ribbonBar = (EditTerminalTypeRibbonBar)sender;
            if (!ribbonBar.IsChangingInternally && ribbonBar.StartTerminalIsVisible && e.NewValue != null)
                ribbonBar.SetStartTerminalSize(((double?)e.NewValue).Value);
        }

        /// <summary>EndTerminalType 依存関係プロパティを識別します。</summary>
        public static readonly DependencyProperty EndTerminalTypeProperty =
            DependencyProperty.Register("EndTerminalType", typeof(TerminalType?), typeof(EditTerminalTypeRibbonBar),
                new UIPropertyMetadata(null, EndTerminalType_ValueChanged));

        /// <summary>指定オブジェクトの終端端子の形を取得または設定します。</summary>
        public TerminalType? EndTerminalType
        {
            get { return (TerminalType?)GetValue(EndTerminalTypeProperty); }
            set { SetValue(EndTerminalTypeProperty, value); }
        }

        /// <summary>
        /// Works like the start terminal callback, but is guarded by EndTerminalIsVisible instead.
        /// </summary>
        private static void EndTerminalType_ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ribbonBar = (EditTerminalTypeRibbonBar)sender;
            if (!ribbonBar.IsChangingInternally && ribbonBar.EndTerminalIsVisible && e.NewValue != null)
                ribbonBar.SetEndTerminalType(((TerminalType?)e.NewValue).Value);
        }

        /// <summary>EndTerminalSize 依存関係プロパティを識別します。</summary>
        public static readonly DependencyProperty EndTerminalSizeProperty =
            DependencyProperty.Register("EndTerminalSize", typeof(double?), typeof(EditTerminalTypeRibbonBar),
                new UIPropertyMetadata(null, EndTerminalSize_ValueChanged));

        /// <summary>指定オブジェクトの終端端子の大きさを取得または設定します。</summary>
        public double? EndTerminalSize
        {
            get { return (double?)GetValue(EndTerminalSizeProperty); }
            set { SetValue(EndTerminalSizeProperty, value); }
        }

        /// <summary>
        /// Same guard as the other callbacks; a null size, such as an empty nullable text box,
        /// issues no edit.
        /// </summary>
        private static void EndTerminalSize_ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ribbonBar = (EditTerminalTypeRibbonBar)sender;
            if (!ribbonBar.IsChangingInternally && ribbonBar.EndTerminalIsVisible && e.NewValue != null)
                ribbonBar.SetEndTerminalSize(((double?)e.NewValue).Value);
        }

        //############################################################
        //メソッド
        //############################################################

        //------------------------------------------------------------
        //外観更新
        //------------------------------------------------------------

        private void SetStartTerminalType(TerminalType terminalType)
        {
            // 始端端子の形状を変更( Undo/Redo用処理 )
            Model.BeginEdit("始端端子の形状を変更");
            // If OperateSelections throws, DiscardEdit runs first and then the finally block still
            // calls EndEdit, so each BeginEdit is always closed.
            try
            {
                // 始端端子の形状を変更
                var operation = new SetTerminalTypeElementOperation(terminalType, null, null, null);
                // Only the first of the four operation slots (start type, start size, end type,
                // end size) is filled, so this edit carries only the start shape.
                Model.OperateSelections(true, operation);
            }
            catch
            {
                Model.DiscardEdit();
                throw;
            }
            finally
            {
                Model.EndEdit();
            }
        }

        /// <summary>
        /// Has the same BeginEdit, Discard/EndEdit pattern as SetStartTerminalType, with only the
        /// second slot (start size) filled.
        /// </summary>
        private void SetStartTerminalSize(double terminalSize)
        {
            // 始端端子の大きさを変更( Undo/Redo用処理 )
            Model.BeginEdit("始端端子の大きさを変更");
            try
            {
                // 始端端子の大きさを変更
                var operation = new SetTerminalTypeElementOperation(null, terminalSize, null, null);
                Model.OperateSelections(true, operation);
            }
            catch
            {
                Model.DiscardEdit();
                throw;
            }
            finally
            {
                Model.EndEdit();
            }
        }

        /// <summary>
        /// Only the third slot (end type) of the operation is filled.
        /// </summary>
        private void SetEndTerminalType(TerminalType terminalType)
        {
            // 終端端子の形状を変更( Undo/Redo用処理 )
            Model.BeginEdit("終端端子の形状を変更");
            try
            {
                // 終端端子の形状を変更
                var operation = new SetTerminalTypeElementOperation(null, null, terminalType, null);
                Model.OperateSelections(true, operation);
            }
            catch
            {
                Model.DiscardEdit();
                throw;
            }
            finally
            {
                Model.EndEdit();
            }
        }

        /// <summary>
        /// Only the fourth slot (end size) of the operation is filled.
        /// </summary>
        private void SetEndTerminalSize(double terminalSize)
        {
            // 終端端子の大きさを変更( Undo/Redo用処理 )
            Model.BeginEdit("終端端子の大きさを変更");
            try
            {
                // 終端端子の大きさを変更
                var operation = new SetTerminalTypeElementOperation(null, null, null, terminalSize);
                Model.OperateSelections(true, operation);
            }
            catch
            {
                Model.DiscardEdit();
                throw;
            }
            finally
            {
                Model.EndEdit();
            }
        }

        //------------------------------------------------------------
        //コントロール表示制御
        //------------------------------------------------------------

        private void InitializeContents()
        {
            //コンボボックスの内容が変更されたとき、コード上から変更していないときは、始端端子の形を変更
            Binding binding = new Binding("StartTerminalType");
            // The source is the ribbon bar itself, so the controls read and write the dependency
            // properties above.
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            // The combo box binding keeps the default update trigger, so each selection change
            // writes StartTerminalType at once and can start an edit.
            this.startTerminalTypeComboBox.SetBinding(TerminalTypeComboBox.SelectedValueProperty, binding);

            //始端端子大きさの本体テキストボックスの内容が変更されたとき、コード上から変更していないときは、始端端子の大きさを変更
            //このテキストボックスは下に移動した時などにも値が変化するので、値を確定する時( エンターキーを押した時や別のコントロールにフォーカスが移った時 )のみコードに反映する
            binding = new Binding("StartTerminalSize");
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            // With Explicit, edits in the text box never reach StartTerminalSize until
            // UpdateSource is called, which SizeTextBox_InputCompleted does.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
            this.startTerminalSizeTextBox.SetBinding(NotationValueTextBox.ValueProperty, binding);
            // The same Binding object serves both the plain and the nullable start size boxes.
            // Each target gets its own binding expression on the shared source property.
            this.startSizeTextBox.SetBinding(NullableNotationValueTextBox.ValueProperty, binding);

            //コンボボックスの内容が変更されたとき、コード上から変更していないときは、終端端子の形を変更
            binding = new Binding("EndTerminalType");
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            // Mirrors the start combo box binding for the end terminal shape.
            this.endTerminalTypeComboBox.SetBinding(TerminalTypeComboBox.SelectedValueProperty, binding);

            //終端端子大きさの本体テキストボックスの内容が変更されたとき、コード上から変更していないときは、終端端子の大きさを変更
            //このテキストボックスは下に移動した時などにも値が変化するので、値を確定する時( エンターキーを押した時や別のコントロールにフォーカスが移った時 )のみコードに反映する
            binding = new Binding("EndTerminalSize");
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
            this.endTerminalSizeTextBox.SetBinding(NotationValueTextBox.ValueProperty, binding);
            // Both end size boxes share the explicit binding, as the start size boxes do.
            this.endSizeTextBoxNullable.SetBinding(NullableNotationValueTextBox.ValueProperty, binding);
        }

        /// <summary>
        /// Commits the text box value to the bound property, which then goes through the matching
        /// size callback.
        /// </summary>
        private void SizeTextBox_InputCompleted(object sender, CyteNo.TrendX.Controls.InputCompleteEventArgs e)
        {
            //入力が完了したとき、テキストボックスの値をバインディング元に反映する
            var x = sender as NotationValueTextBox;
            // The plain box is checked first; if the sender is neither type, the event is ignored.
            if (x != null)
            {
                BindingExpression exp = x.GetBindingExpression(NotationValueTextBox.ValueProperty);
                // The expression is null when no binding has been set yet, that is before
                // InitializeContents has run, so nothing is pushed.
                if (exp != null)
                    exp.UpdateSource();
                return;
            }

            var y = sender as NullableNotationValueTextBox;
            if (y != null)
            {
                BindingExpression exp = y.GetBindingExpression(NullableNotationValueTextBox.ValueProperty);
                if (exp != null)
                    exp.UpdateSource();
            }
        }

        //------------------------------------------------------------
        //変更通知処理
        //------------------------------------------------------------

        /// <summary>マネージャに変更通知を行う処理を開始します。</summary>
        protected override void UpdateContents()
        {
            // The base update runs before the bindings are rebuilt. Because UpdateContents can run
            // more than once, InitializeContents may run again; SetBinding then replaces each
            // earlier binding on the same property.
            base.UpdateContents();
            InitializeContents();

            // The previous watcher is removed so that repeated calls do not leave several watchers
            // registered with the model.
            if (dw != null)
            {
                Model.RemoveSelectionWatcher(dw);
            }

            dw = new SelectionWatcher(false);
            // The new watcher starts out flagged, so the next UpdateState reads the selection even
            // if it has not changed yet.
            dw.IsChanged = true;
            Model.AddSelectionWatcher(dw);
        }

        /// <summary>状態を更新します。</summary>
        protected override void UpdateState()
        {
            // リボンバーの内容を更新する必要があるか
            base.UpdateState();
            // Reading the selection is skipped unless the watcher has reported a change since the
            // last read.
            if (dw.IsChanged)
            {
                // The flag is cleared before the read, so any later selection change sets it again
                // for the next poll.
                dw.IsChanged = false;

                // 選択されている端子表示要素に端子の形を取得する処理
                var operation = new GetTerminalTypeElementOperation();

                // When OperateSelections returns false, nothing is updated, and all properties and
                // visibility flags keep their previous values.
                if (Model.OperateSelections(false, operation))
                {
                    // 始端端子の形状
                    if (operation.StartTerminalType.IsNone == false)
                    {
                        // Visibility is set before the type and size, so when those properties
                        // change, the callbacks' visibility check already sees true.
                        StartTerminalIsVisible = true;
                        StartTerminalType = operation.StartTerminalType.Value;
                        StartTerminalSize = operation.StartTerminalSize.Value;
                    }
                    else
                    {
                        // Hiding the start terminal leaves StartTerminalType and StartTerminalSize
                        // at their last values; while it is hidden, the callbacks issue no start
                        // edits.
                        StartTerminalIsVisible = false;
                    }

                    // 終端端子の形状
                    if (operation.EndTerminalType.IsNone == false)
                    {
                        // Follows the same order as the start branch: visibility first, then shape
                        // and size.
                        EndTerminalIsVisible = true;
                        EndTerminalType = operation.EndTerminalType.Value;
                        EndTerminalSize = operation.EndTerminalSize.Value;
                    }
                    else
                    {
                        // Hiding the end terminal likewise keeps the old end values, and while it
                        // stays hidden the callbacks issue no end edits.
                        EndTerminalIsVisible = false;
                    }
                }
            }
        }
    }
}
