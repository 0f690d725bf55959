/*
 * A WPF text box control that holds a nullable double and shows it through a notation. Value binds
 * two-way by default, and each change to it updates the read-only ValueIsNull flag and then raises
 * the bubbling ValueChanged routed event with the new and old values. MakeBinding overrides the
 * base class to build a binding whose source is this control's own Value. When a current UI
 * notation exists, that binding gets a notation-based converter and validation rule, each wrapped
 * in a null-allowing wrapper. Information shares its property identity with InformationTextBox,
 * and the ribbon bar style is found through a lazily created component resource key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Controls;
using System.Windows.Data;
using CyteNo.TrendX.Framework;
using XamlGeneratedNamespace;

namespace CyteNo.TrendX.Data.NotationManager.UI
{
    /// <summary>
    /// 表記案を使うことができる数値を扱うコントロールです。
    /// nullを許容することができます。
    /// </summary>
    public class NullableNotationValueTextBox : NotationValueTextBoxBase
    {
        /// <summary>
        /// ValueプロパティのDependencyPropertyを表します。
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// Valueプロパティに対応するバインディングのパスを取得します。
        /// </summary>
        private static readonly PropertyPath ValuePath;

        /// <summary>
        /// ValueIsNullプロパティのDependencyPropertyKeyを表します。
        /// </summary>
        private static readonly DependencyPropertyKey ValueIsNullPropertyKey;
        /// <summary>
        /// ValueIsNullプロパティのDependencyPropertyを表します。
        /// </summary>
        public static readonly DependencyProperty ValueIsNullProperty;

        /// <summary>
        /// InformationプロパティのDependencyPropertyを表します。
        /// </summary>
        public static readonly DependencyProperty InformationProperty;
        /// <summary>
        /// <see cref="NullableNotationValueTextBox"/>型のインスタンスのリボンバー上のスタイルのリソースキーを保持します。
        /// </summary>
        private static ResourceKey styleOnRibbonBarKey;

        /// <summary>
        /// <see cref="ValueChanged"/> イベントを表します。
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent;

        /// <summary>
        /// <see cref="NullableNotationValueTextBox"/>の静的初期化を実行します。
        /// </summary>
        static NullableNotationValueTextBox()
        {
            // Value defaults to null and binds two-way by default, so a plain binding on it writes
            // back to its source. OnValueChanged runs whenever the effective value changes.
            ValueProperty = DependencyProperty.Register(
                GeneratedInternalTypeHelper.DecodeString("", 12),
                typeof(double?),
                typeof(NullableNotationValueTextBox),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnValueChanged)));
            // The path is built once from the property identifier and reused by every binding that
            // MakeBinding creates.
            ValuePath = new PropertyPath(ValueProperty);
            // The default of true matches Value's default of null, so the two agree before
            // anything is set. The key stays private so that only the private setter can write the
            // property.
            ValueIsNullPropertyKey = DependencyProperty.RegisterReadOnly(
                GeneratedInternalTypeHelper.DecodeString("", 12),
                typeof(bool),
                typeof(NullableNotationValueTextBox),
                new UIPropertyMetadata(true));
            // The public identifier lets bindings and triggers read ValueIsNull, but it cannot be
            // used to write it.
            ValueIsNullProperty = ValueIsNullPropertyKey.DependencyProperty;
            // AddOwner reuses InformationTextBox's property identity, so styles and values keyed
            // on that property also apply to this control.
            InformationProperty = InformationTextBox.InformationProperty.AddOwner(typeof(NullableNotationValueTextBox));
            // Bubble routing lets ancestor elements handle ValueChanged. The handler type matches
            // the ValueChangedEventArgs<double?> that RaiseValueChanged builds.
            ValueChangedEvent = EventManager.RegisterRoutedEvent(
                GeneratedInternalTypeHelper.DecodeString("", 12),
                RoutingStrategy.Bubble,
                typeof(ValueChangedEventHandler<double?>),
                typeof(NullableNotationValueTextBox));
            // Overriding the default style key makes WPF look up the theme style keyed by this
            // type instead of the base class's style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(NullableNotationValueTextBox),
                new FrameworkPropertyMetadata(typeof(NullableNotationValueTextBox)));
        }

        /// <summary>
        /// Valueプロパティの値が変更されたときに呼び出されます。
        /// </summary>
        /// <param name="d">通知を送信する <see cref="System.Windows.DependencyObject"/> です。</param>
        /// <param name="e">プロパティの識別子、変更前値、変更後値などのイベント データが格納されている <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> です。</param>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NullableNotationValueTextBox box = (NullableNotationValueTextBox)d;
            double? newValue = (double?)e.NewValue;
            // The flag is set before the event so that handlers already see it updated. For
            // example, changing Value from 3.5 to null sets ValueIsNull to true, then raises
            // ValueChanged with new null and old 3.5.
            box.ValueIsNull = !newValue.HasValue;
            box.RaiseValueChanged((double?)e.NewValue, (double?)e.OldValue);
        }

        /// <summary>
        /// <see cref="NullableNotationValueTextBox"/>の新しいインスタンスを初期化します。
        /// </summary>
        public NullableNotationValueTextBox()
        {
        }

        #region プロパティ

        /// <summary>
        /// 値を取得または設定します。
        /// </summary>
        /// <value>表示するdouble型の値です。nullを表す場合はnullを返します。</value>
        public double? Value
        {
            get
            {
                return (double?)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        /// <summary>
        /// <see cref="ValueChanged"/> イベントを発生させます。
        /// </summary>
        /// <param name="newValue">新しい値です。</param>
        /// <param name="oldValue">古い値です。</param>
        private void RaiseValueChanged(double? newValue, double? oldValue)
        {
            ValueChangedEventArgs<double?> args
                = new ValueChangedEventArgs<double?>(newValue, oldValue);
            // RaiseEvent needs RoutedEvent set on the arguments and throws without it.
            args.RoutedEvent = ValueChangedEvent;
            RaiseEvent(args);
        }

        /// <summary>
        /// Valueプロパティの値がnullである場合にtrueを返します。
        /// </summary>
        public bool ValueIsNull
        {
            get
            {
                return (bool)GetValue(ValueIsNullProperty);
            }
            private set
            {
                // Because the property is registered read-only, writes must go through the key and
                // not through ValueIsNullProperty.
                SetValue(ValueIsNullPropertyKey, value);
            }
        }
        /// <summary>
        /// 表示している情報を取得または設定します。
        /// </summary>
        /// <value>表示している情報です。</value>
        public string Information
        {
            get
            {
                return (string)GetValue(InformationProperty);
            }
            set
            {
                SetValue(InformationProperty, value);
            }
        }

        #endregion
        /// <summary>
        /// <see cref="NullableNotationValueTextBox"/> 型のインスタンスのリボンバー上のスタイルのリソースキーを取得します。
        /// </summary>
        public static ResourceKey StyleOnRibbonBarKey
        {
            get
            {
                // The key is created on first access and kept in the static field, so later calls
                // return the same instance.
                if (styleOnRibbonBarKey == null)
                {
                    styleOnRibbonBarKey
                        = new ComponentResourceKey(
                            typeof(NullableNotationValueTextBox),
                            GeneratedInternalTypeHelper.DecodeString("", 17));
                }
                return styleOnRibbonBarKey;
            }
        }

        #region オーバーライドメンバ

        /// <summary>
        /// <see cref="ValueProperty"/> に対応するバインディングを作ります。
        /// </summary>
        /// <returns><see cref="ValueProperty"/> に対応するバインディング</returns>
        internal override Binding MakeBinding()
        {
            // The returned binding reads and writes this control's Value. PropertyChanged pushes
            // each edit to Value at once rather than waiting for focus loss.
            Binding binding = new Binding();
            binding.Path = ValuePath;
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // With both flags set, IDataErrorInfo errors and exceptions thrown while converting or
            // setting the value become validation errors instead of being ignored.
            binding.ValidatesOnDataErrors = true;
            binding.ValidatesOnExceptions = true;
            // Without a notation, the binding has no converter or rule, and the default conversion
            // applies.
            if (CurrentUINotation != null)
            {
                // The notation converter is wrapped in AllowsNullConverter and receives this
                // control as its parameter.
                binding.Converter
                    = new AllowsNullConverter(
                        new ToStringConverter(CurrentUINotation, this));
                binding.ConverterParameter = this;
                // The range check and the zero setting use the values of MinValue, MaxValue and
                // AllowsZero at the moment MakeBinding runs.
                binding.ValidationRules.Add(
                    new AllowsNullRule(
                        new BindingValueValidationRule(CurrentUINotation, this, MinValue, MaxValue, AllowsZero)));
            }
            return binding;
        }
        /// <summary>
        /// スタイルを更新します。
        /// </summary>
        protected override void SetStyleOnRibbonBar()
        {
            // If no resource is found, or the resource is not a Style, the current style is kept.
            Style style = TryFindResource(StyleOnRibbonBarKey) as Style;
            if (style != null)
            {
                Style = style;
            }
        }

        #endregion

        #region イベント

        /// <summary>
        /// <see cref="Value"/> プロパティの値が更新されたときに発生します。
        /// </summary>
        public event ValueChangedEventHandler<double?> ValueChanged
        {
            // The accessors route through AddHandler and RemoveHandler, so CLR subscribers and
            // XAML handlers share the same routed event.
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        #endregion
    }
}
