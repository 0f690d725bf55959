/*
 * Edits a numeric value as text, showing either a value the user typed or, while nothing is typed,
 * an externally supplied value. InputedValue and DynamicValue are bound into two private string
 * properties through the notation converter, and the read-only Value resolves to InputedValue when
 * it has a value and to DynamicValue otherwise. IsFixedValue chooses which of the two strings is
 * displayed; it becomes true while keyboard focus is inside or the entered text is non-empty. Text
 * writes go through a coalesced dispatcher call and a reentrancy flag so that programmatic updates
 * are not treated as user input. Writes made before the template is applied are buffered until
 * OnApplyTemplate.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CyteNo.TrendX.Controls;


namespace CyteNo.TrendX.Data.NotationManager.UI
{
    /// <summary>
    /// 状態モニタ値入力文字列テキストボックスクラスです。
    /// </summary>
    public class InputFixedNotationValueTextBox : NotationValueTextBoxBase        
    {
        /// <summary>
        /// DynamicValueプロパティ の識別子を表します。
        /// </summary>
        public static readonly DependencyProperty DynamicValueProperty =
            DependencyProperty.Register("DynamicValue", typeof(double), typeof(InputFixedNotationValueTextBox),
                new UIPropertyMetadata(0d, DynamicValueChanged));

        /// <summary>
        /// Cached path used as the source path of the DynamicValueText binding built in
        /// UpdateTextBindingCore.
        /// </summary>
        static private readonly PropertyPath s_dynamicValuePropertyPath = new PropertyPath(DynamicValueProperty);



        /// <summary>
        /// InputedValueプロパティ の識別子を表します。
        /// </summary>
        public static readonly DependencyProperty InputedValueProperty =
            DependencyProperty.Register("InputedValue", typeof(double?), typeof(InputFixedNotationValueTextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, InputedValuePropertyChanged));

        /// <summary>
        /// Cached path used as the source path of the InputedValueText binding built in
        /// UpdateTextBindingCore.
        /// </summary>
        static private readonly PropertyPath s_inputedValuePropertyPath = new PropertyPath(InputedValueProperty);



        /// <summary>
        /// Value has no public setter; its effective value always comes from CoerceValue, so
        /// callers refresh it with InvalidateProperty rather than by setting it.
        /// </summary>
        static private readonly DependencyPropertyKey s_valuePropertyKey =
            DependencyProperty.RegisterReadOnly("Value", typeof(double), typeof(InputFixedNotationValueTextBox),
                new UIPropertyMetadata(0d, ValuePropertyChanged, CoerceValue));

        /// <summary>
        /// Valueプロパティ の識別子を表します。
        /// </summary>
        public static readonly DependencyProperty ValueProperty = s_valuePropertyKey.DependencyProperty;


        /// <summary>
        /// ValueChangedEvent ルーティングイベントの識別子を表します。
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(ValueChangedEventHandler<double>), typeof(InputFixedNotationValueTextBox));


        /// <summary>
        /// InputedValueChangedEvent ルーティングイベントの識別子を表します。
        /// </summary>
        public static readonly RoutedEvent InputedValueChangedEvent =
            EventManager.RegisterRoutedEvent("InputedValueChanged", RoutingStrategy.Bubble,
                typeof(ValueChangedEventHandler<double?>), typeof(InputFixedNotationValueTextBox));


        /// <summary>
        /// The key is private, so only this class can change IsFixedValue, through the private
        /// setter.
        /// </summary>
        static private readonly DependencyPropertyKey s_isFixedValuePropertyKey =
            DependencyProperty.RegisterReadOnly("IsFixedValue", typeof(bool), typeof(InputFixedNotationValueTextBox),
                new UIPropertyMetadata(false, IsFixedValueChanged));

        /// <summary>
        /// IsFixedValueプロパティ の識別子を表します。
        /// </summary>
        public static readonly DependencyProperty IsFixedValueProperty = s_isFixedValuePropertyKey.DependencyProperty;


        /// <summary>
        /// Private target of a binding to DynamicValue; it holds the converted display string for
        /// the external value.
        /// </summary>
        static private readonly DependencyProperty s_dynamicValueTextProperty =
            DependencyProperty.Register("DynamicValueText", typeof(string), typeof(InputFixedNotationValueTextBox),
                new UIPropertyMetadata(null, DynamicValueTextChanged));

        /// <summary>
        /// Private target of a two-way binding to InputedValue; assigning it from the typed text
        /// pushes the parsed value back into InputedValue.
        /// </summary>
        static private readonly DependencyProperty s_inputedValueTextProperty =
            DependencyProperty.Register("InputedValueText", typeof(string), typeof(InputFixedNotationValueTextBox),
                new UIPropertyMetadata(null, InputedValueTextChanged));


        /// <summary>
        /// Set while this class writes Text itself, so that OnTextChanged and the deferred write
        /// skip their user-input handling.
        /// </summary>
        bool _isTextChanging;
        /// <summary>
        /// Latest text requested of ForceTemporaryText; a pending dispatcher call reads it when it
        /// runs, so only the newest request is applied.
        /// </summary>
        string _defaultText;
        /// <summary>
        /// Whether the pending deferred write should select all text after setting it.
        /// </summary>
        bool _isDefaultSelectAll;
        /// <summary>
        /// Handle of the pending deferred text write, or null when none is queued; every path that
        /// writes Text directly aborts it first.
        /// </summary>
        DispatcherOperation _dispatcherOperation;
        /// <summary>
        /// False until OnApplyTemplate runs and again after a template change; while false, SetText
        /// only buffers the text.
        /// </summary>
        bool _isTemplateApplied;


        /// <summary>
        /// <see cref="InputFixedNotationValueTextBox"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        static InputFixedNotationValueTextBox()
        {
            // The ribbon style key is created lazily on first access to StyleOnRibbonBarKey.
            s_styleOnRibbonBarKey = null;

            // Makes the default theme style keyed by this type apply instead of the base class
            // style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(InputFixedNotationValueTextBox),
                new FrameworkPropertyMetadata(typeof(InputFixedNotationValueTextBox)));
        }


        /// <summary>
        /// Before the template is applied, this holds the text to show once it is; afterwards
        /// OnTextChanged keeps it equal to the current Text, which lets SetText skip writes that
        /// would change nothing.
        /// </summary>
        string _dynamicDefaultText = string.Empty;


        /// <summary>
        /// <see cref="InputFixedNotationValueTextBox"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public InputFixedNotationValueTextBox()
        {
        }





        /// <summary>
        /// DynamicValue依存関係プロパティを取得または設定します。
        /// </summary>
        public double DynamicValue
        {
            get { return (double)GetValue(DynamicValueProperty); }
            set { SetValue(DynamicValueProperty, value); }
        }

        /// <summary>
        /// Re-runs CoerceValue so that Value follows DynamicValue whenever InputedValue is null.
        /// </summary>
        static void DynamicValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            sender.InvalidateProperty(ValueProperty);
        }


        /// <summary>
        /// InputedValue依存関係プロパティを取得または設定します。
        /// </summary>
        public double? InputedValue
        {
            get { return (double?)GetValue(InputedValueProperty); }
            set { SetValue(InputedValueProperty, value); }
        }

        static void InputedValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var notationValueTextBox = (InputFixedNotationValueTextBox)sender;

            // Value is re-coerced before InputedValueChanged is raised, so handlers of that event
            // already see the updated Value.
            notationValueTextBox.InvalidateProperty(ValueProperty);
            notationValueTextBox.OnInputedValueChanged((double?)e.NewValue, (double?)e.OldValue);
        }


        /// <summary>
        /// Value依存関係プロパティを取得します。
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
        }

        static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var notationValueTextBox = (InputFixedNotationValueTextBox)sender;
            notationValueTextBox.OnValueChanged((double)e.NewValue, (double)e.OldValue);
        }


        /// <summary>
        /// Value is InputedValue when it has a value and DynamicValue otherwise; for example,
        /// InputedValue null and DynamicValue 3.5 give 3.5, while InputedValue 2 gives 2 whatever
        /// DynamicValue is.
        /// </summary>
        static object CoerceValue(DependencyObject sender, object value)
        {
            var notationValueTextBox = (InputFixedNotationValueTextBox)sender;
            return (notationValueTextBox.InputedValue ?? notationValueTextBox.DynamicValue);
        }





        /// <summary>
        /// ValueChangedイベントハンドラを表します。
        /// </summary>
        public event ValueChangedEventHandler<double> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Raised from ValuePropertyChanged, which runs only when coercion actually produces a
        /// different value.
        /// </summary>
        void OnValueChanged(double newValue, double oldValue)
        {
            var e = new ValueChangedEventArgs<double>(newValue, oldValue) { RoutedEvent = ValueChangedEvent };
            RaiseEvent(e);
        }


        /// <summary>
        /// InputedValueChangedイベントハンドラを表します。
        /// </summary>
        public event ValueChangedEventHandler<double?> InputedValueChanged
        {
            add { AddHandler(InputedValueChangedEvent, value); }
            remove { RemoveHandler(InputedValueChangedEvent, value); }
        }

        void OnInputedValueChanged(double? newValue, double? oldValue)
        {
            var e = new ValueChangedEventArgs<double?>(newValue, oldValue) { RoutedEvent = InputedValueChangedEvent };
            RaiseEvent(e);
        }





        /// <summary>
        /// IsFixedValue依存関係プロパティを取得します。
        /// </summary>
        public bool IsFixedValue
        {
            get { return (bool)GetValue(IsFixedValueProperty); }
            private set { SetValue(s_isFixedValuePropertyKey, value); }
        }


        static void IsFixedValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var notationValueTextBox = (InputFixedNotationValueTextBox)sender;

            // Keeps Value in step with the mode switch.
            notationValueTextBox.InvalidateProperty(ValueProperty);

            // While the user is editing, the displayed text is left untouched so their typing is
            // not overwritten.
            if (notationValueTextBox.IsKeyboardFocusWithin)
                return;

            // Entering fixed mode shows the entered text without selecting it; leaving it shows
            // the external value fully selected, ready to be typed over.
            if ((bool)e.NewValue)
                notationValueTextBox.SetText(notationValueTextBox.InputedValueText, false);

            else
                notationValueTextBox.SetText(notationValueTextBox.DynamicValueText, true);
        }


        string DynamicValueText
        {
            get { return (string)GetValue(s_dynamicValueTextProperty); }
            set { SetValue(s_dynamicValueTextProperty, value); }
        }

        static void DynamicValueTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var notationValueTextBox = (InputFixedNotationValueTextBox)sender;
      
            // The external value is shown only while nothing is entered; otherwise the new string
            // is kept in the property and used later when the box returns to non-fixed mode.
            if (!notationValueTextBox.IsFixedValue && notationValueTextBox.InputedValue == null)
                notationValueTextBox.SetText((string)e.NewValue, true);
        }


        string InputedValueText
        {
            get { return (string)GetValue(s_inputedValueTextProperty); }
            set { SetValue(s_inputedValueTextProperty, value); }
        }

        static void InputedValueTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var notationValueTextBox = (InputFixedNotationValueTextBox)sender;

            // Mirrors a change arriving from the bound InputedValue into the display, but not
            // while the user is typing in the box.
            if (!notationValueTextBox.IsKeyboardFocusWithin)
                notationValueTextBox.SetText((string)e.NewValue, false);

            // The same rule as in OnTextChanged: focus inside or non-empty entered text makes the
            // value fixed; for example, no focus and a null or empty string gives false.
            notationValueTextBox.IsFixedValue = notationValueTextBox.IsKeyboardFocusWithin || 
                                                !string.IsNullOrEmpty(notationValueTextBox.InputedValueText);
        }


        /// <summary>
        /// TextChangedのイベント処理をします。
        /// </summary>
        /// <param name="e">イベントデータを格納している <see cref="System.Windows.Controls.TextChangedEventArgs"/>。</param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Recorded first, even for programmatic writes, so that SetText can compare against
            // what is actually displayed.
            _dynamicDefaultText = Text;

            base.OnTextChanged(e);

            // Writes made by this class stop here, which prevents them from being copied back into
            // InputedValueText and from recursing.
            if (_isTextChanging)
                return;

            // User input takes precedence over any queued programmatic write, so that write is
            // cancelled.
            if (_dispatcherOperation != null)
            {
                _dispatcherOperation.Abort();
                _dispatcherOperation = null;
            }

            bool isFixed = IsKeyboardFocusWithin || !string.IsNullOrEmpty(Text);
            IsFixedValue = isFixed;
            // Through the two-way binding this parses the typed text into InputedValue.
            InputedValueText = Text;

            // Not fixed only when focus is outside and the text is empty.
            if (IsFixedValue)
                return;
            
            // With nothing entered, the empty box is refilled with the external value and
            // selected; the flag keeps this write from re-entering the handler.
            if(InputedValue == null)
            {
                _isTextChanging = true;

                try
                {
                    Text = DynamicValueText;
                    SelectAll();
                }
                finally
                {
                    _isTextChanging = false;
                }
            }
        }


        /// <summary>
        /// <see cref="System.Windows.Input.Keyboard.LostKeyboardFocus"/> イベント
        /// (Keyboardクラスのアタッチドイベント)
        /// </summary>
        /// <param name="e"><see cref="System.Windows.Input.KeyboardFocusChangedEventArgs"/>
        /// クラスのインスタンス。既定値は、null です。
        /// </param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // Decides the mode to show once focus has left.
            bool isFixed = IsKeyboardFocusWithin || !string.IsNullOrEmpty(InputedValueText);

            if (isFixed)
            {
                var expression = GetBindingExpression(s_inputedValueTextProperty);
                if (expression != null)
                {
                    // Reloads the string from the bound InputedValue, so the text shown after
                    // leaving the box is the reformatted stored value rather than the raw typed
                    // text; the mode is then recomputed from that string.
                    expression.UpdateTarget();
                    isFixed = IsKeyboardFocusWithin || !string.IsNullOrEmpty(InputedValueText);
                }
            }

            IsFixedValue = isFixed;

            // Both branches select all, so returning to the box lets the user type over the shown
            // value.
            if (IsFixedValue)
                SetText(InputedValueText, true);
            else
                SetText(DynamicValueText, true);
        }


        /// <summary>
        /// <see cref="NotationValueTextBoxBase.OnApplyTemplate"/> メソッドをオーバーライドします。
        /// </summary>
        public override void OnApplyTemplate()
        {
            _isTemplateApplied = true;
            base.OnApplyTemplate();

            // Applies whatever text SetText buffered before the template existed, selecting it
            // when the external value is shown.
            ForceTemporaryText(_dynamicDefaultText, !IsFixedValue);
        }

        /// <summary>
        /// テンプレートの変更のイベント処理をします。
        /// </summary>
        /// <param name="oldTemplate">最後にアタッチされたテンプレートを示す <see cref="System.Windows.Controls.ControlTemplate"/>。</param>
        /// <param name="newTemplate">アタッチしているテンプレートを示す <see cref="System.Windows.Controls.ControlTemplate"/>。</param>
        protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate)
        {
            base.OnTemplateChanged(oldTemplate, newTemplate);
            // SetText buffers again until the new template's OnApplyTemplate runs.
            _isTemplateApplied = false;
        }


        void SetText(string text, bool isSelectAll)
        {
            // Without a template the text is only remembered; any queued write is dropped because
            // OnApplyTemplate will apply the buffered text.
            if (!_isTemplateApplied)
            {
                if (_dispatcherOperation != null)
                {
                    _dispatcherOperation.Abort();
                    _dispatcherOperation = null;
                }

                _dynamicDefaultText = text;
                return;
            }

            // The requested text is already displayed, so a queued write for some other text is
            // cancelled and nothing is rescheduled; the selection is left as it is in this case.
            if (_dynamicDefaultText == text)
            {
                if (_dispatcherOperation != null)
                {
                    _dispatcherOperation.Abort();
                    _dispatcherOperation = null;
                }
                return;
            }

            ForceTemporaryText(text, isSelectAll);
        }

        void ForceTemporaryText(string text, bool isSelectAll)
        {
            // Stored before the pending check so that an already queued call picks up these newest
            // values.
            _defaultText = text;
            _isDefaultSelectAll = isSelectAll;

            // Coalesces repeated requests into one write.
            if (_dispatcherOperation != null)
                return;

            // Input priority lets pending input be processed before the text is replaced.
            _dispatcherOperation = Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                new Action(() =>
                {
                    // Cleared first so that a request made during this write can queue a new call.
                    _dispatcherOperation = null;

                    // Skips the write if another write by this class is in progress at that
                    // moment.
                    if (_isTextChanging)
                        return;

                    _isTextChanging = true;

                    try
                    {
                        Text = _defaultText;

                        if (_isDefaultSelectAll)
                            SelectAll();
                    }
                    finally
                    {
                        _isTextChanging = false;
                    }
                }));
        }





        /// <summary>
        /// Builds the two string bindings from this control's own numeric properties; without a
        /// current notation no converter or validation rule is attached.
        /// </summary>
        internal override void UpdateTextBindingCore()
        {
            IValueConverter stringConverter = null;
            ValidationRule validationRule = null;

            if (CurrentUINotation != null)
            {
                stringConverter = new NotationValueTextBoxBase.DateTimeStringConverter(CurrentUINotation, this);
                validationRule = new NotationValueTextBoxBase.DateTimeStringValidationRule(CurrentUINotation, this, MinValue, MaxValue, AllowsZero);
            }

            var bind = new Binding();
            bind.Path = s_inputedValuePropertyPath;
            bind.Source = this;
            bind.Mode = BindingMode.TwoWay;
            bind.ConverterParameter = this;
            bind.ValidatesOnDataErrors = true;
            bind.ValidatesOnExceptions = true;

            if (CurrentUINotation != null)
            {
                // The entered-value binding wraps the converter and rule in the AllowsNull types,
                // because InputedValue is nullable, while the DynamicValue binding uses them
                // directly.
                bind.Converter = new AllowsNullConverter(stringConverter);
                bind.ValidationRules.Add(new AllowsNullRule(validationRule));
            }

            SetBinding(s_inputedValueTextProperty, bind);

            // Re-displays the entered value formatted with the new binding.
            if (IsFixedValue)
                SetText(InputedValueText, true);

            bind = new Binding();
            bind.Path = s_dynamicValuePropertyPath;
            bind.Source = this;
            bind.Mode = BindingMode.TwoWay;
            bind.ConverterParameter = this;
            bind.ValidatesOnDataErrors = true;
            bind.ValidatesOnExceptions = true;

            if (CurrentUINotation != null)
            {
                bind.Converter = stringConverter;
                bind.ValidationRules.Add(validationRule);
            }

            SetBinding(s_dynamicValueTextProperty, bind);
        }


        /// <summary>
        /// Returns no binding; the display text is instead driven through the two private string
        /// properties bound in UpdateTextBindingCore.
        /// </summary>
        internal override Binding MakeBinding()
        {
            return null;
        }


        static private ResourceKey s_styleOnRibbonBarKey;

        /// <summary>
        /// StyleOnRibbonBar reresource key.
        /// </summary>
        public static ResourceKey StyleOnRibbonBarKey
        {
            get
            {
                if (s_styleOnRibbonBarKey == null)
                    s_styleOnRibbonBarKey = new ComponentResourceKey(typeof(InputFixedNotationValueTextBox), "StyleOnRibbonBar");
                return s_styleOnRibbonBarKey;
            }
        }


        /// <summary>
        /// <see cref="SetStyleOnRibbonBar"/> メソッドをオーバーライドします。
        /// </summary>
        protected override void SetStyleOnRibbonBar()
        {
            // The ribbon style is applied only if the resource is found; otherwise the current
            // Style stays.
            var style = TryFindResource(StyleOnRibbonBarKey) as Style;

            if (style != null)
                Style = style;
        }
    }
}
