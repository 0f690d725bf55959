/*
 * Holds the settings of a command that draws a symbol: the symbol's key, whether the pen color is
 * used while editing, a scale and an angle. Each setter stores a value and raises a change
 * notification only when the value actually differs. SaveCore writes an XML attribute only for a
 * value that is not its default. LoadCore first resets all four properties to those defaults and
 * then applies the attributes it can parse, so a round trip restores what was saved.
 * OutputDebugDocument lists the values and adds the symbol's name when the model's symbol map has
 * the key. Size is a hidden alias of Scale.
 */
namespace CyteNo.TrendX.VisualModel.Base2D
{
    using System;
    using System.ComponentModel;
    using System.Xml;
    using CyteNo.TrendX.Framework;
    using CyteNo.TrendX.Math.Geometry;

    /// <summary>
    /// シンボルを描画するコマンドのパラメータを表します。
    /// </summary>
    public sealed class Symbol2DCommandParameter : CommandParameter
    {
        /// <summary>
        /// 0 is the default key. SaveCore omits it and LoadCore resets to it.
        /// </summary>
        private UInt32 symbolKey;
        private Boolean penColorIsEnabled;
        /// <summary>
        /// Starts at 1 because 1 is the default that SaveCore skips and LoadCore restores. A field
        /// left at 0 would be written to every saved element.
        /// </summary>
        private Double scale = 1;
        /// <summary>
        /// The default is 0, which SaveCore skips and LoadCore restores.
        /// </summary>
        private Double angle;


        /// <summary>
        /// <see cref="Symbol2DCommandParameter"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public Symbol2DCommandParameter(CommandManager manager)
            : base(manager)
        {
        }

        /// <summary>
        /// <see cref="Symbol2DCommandParameter"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public Symbol2DCommandParameter()
            : this(null)
        {
        }

        /// <summary>
        /// シンボルのキーを取得または設定します。
        /// </summary>
        /// <value>
        /// シンボルのキー。
        /// </value>
        public UInt32 SymbolKey
        {
            get { return this.symbolKey; }
            set
            {
                // Assigning the current key again raises nothing. Only real changes notify.
                if (this.symbolKey != value)
                {
                    this.symbolKey = value;
                    this.RaiseChanged(nameof(SymbolKey));
                }
            }
        }

        /// <summary>
        /// 編集時にシンボルの描画にペンの色を使用するかどうかを示す値を取得または設定します。
        /// </summary>
        /// <value>
        ///   <c>true</c> は使用することを示します。<c>false</c> は使用しないことを示します。
        /// </value>
        public Boolean PenColorIsEnabled
        {
            get { return this.penColorIsEnabled; }
            set
            {
                // Same change-only rule as SymbolKey.
                if (this.penColorIsEnabled == value)
                    return;
                this.penColorIsEnabled = value;
                this.RaiseChanged(nameof(PenColorIsEnabled));
            }
        }

        /// <summary>
        /// 書式設定によってサイズが変わったシンボルの倍率を取得または設定します。
        /// </summary>
        /// <value>
        /// シンボルの倍率。
        /// </value>
        public Double Scale
        {
            get { return this.scale; }
            set
            {
                // This is an exact double comparison. Because NaN never equals itself, assigning
                // NaN stores it and raises the notification every time.
                if (this.scale == value)
                    return;
                this.scale = value;
                this.RaiseChanged(nameof(Scale));
            }
        }

        /// <summary>
        /// 描画時のシンボルの角度を、スクリーン座標系を基準とし反時計回りの度数法で取得または設定します。
        /// </summary>
        /// <value>
        /// シンボルの角度。
        /// </value>
        public Double Angle
        {
            get { return this.angle; }
            set
            {
                if (this.angle == value)
                    return;
                this.angle = value;
                this.RaiseChanged(nameof(Angle));
            }
        }

        #region 以前のバージョン

        /// <summary>
        /// シンボルの倍率を取得または設定します。
        /// </summary>
        /// <value>
        /// シンボルの倍率。
        /// </value>
        [Obsolete("Scale")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Double Size
        {
            // Both accessors go through Scale, so listeners see the property name "Scale" even
            // when Size is assigned.
            get { return this.Scale; }
            set { this.Scale = value; }
        }

        #endregion

        #region ISaving

        /// <summary>
        /// オブジェクトの内容を保存します。
        /// </summary>
        /// <param name="storer">内容を格納するオブジェクト。</param>
        /// <param name="element">内容が格納される要素。</param>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            // 親クラスの内容を格納
            base.SaveCore(storer, element);

            // 独自の内容を格納

            // シンボルのキー
            if (this.SymbolKey != 0)
            {
                // Written only when non-zero. A missing attribute reads back as 0 because LoadCore
                // resets before parsing.
                element.SetAttribute(Consts.Symbol2DCommandParameter.symbolKey,
                    this.SymbolKey.ToString());
            }

            // 編集時にシンボルの描画にペンの色を使用するかどうか
            if (this.PenColorIsEnabled)
            {
                // bool.ToString gives "True", which Boolean.TryParse in LoadCore accepts. False is
                // never written.
                element.SetAttribute(Consts.Symbol2DCommandParameter.penColorIsEnabled,
                    this.PenColorIsEnabled.ToString());
            }

            // スケール
            if (this.Scale != 1)
            {
                // DoubleType's formatting is paired with DoubleType.TryParse in LoadCore, so the
                // saved text is read back by the same helper family.
                element.SetAttribute(Consts.Symbol2DCommandParameter.scale,
                    Framework.DoubleType.ToString(this.Scale));
            }

            // 角度
            if (this.Angle != 0)
            {
                // Paired with AngleType.TryParse in LoadCore.
                element.SetAttribute(Consts.Symbol2DCommandParameter.angle,
                    AngleType.ToString(this.Angle));
            }
        }

        #endregion

        #region ILoading
        /// <summary>
        /// オブジェクトの内容を読み込みます。
        /// </summary>
        /// <param name="loader">内容を生成するオブジェクト。</param>
        /// <param name="element">内容が格納されている要素。</param>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            // 親クラスの内容を読み込み
            base.LoadCore(loader, element);

            // The reset has to come before the attribute loop. Values at their defaults were never
            // saved, so without it an object loaded twice would keep stale values. Each assignment
            // that changes a value raises its notification.
            this.SymbolKey = 0;
            this.PenColorIsEnabled = false;
            this.Scale = 1;
            this.Angle = 0;

            // The four names are looked up once, before the loop, rather than for every attribute.
            var symbolKeyName = loader.GetAtomizedName(Consts.Symbol2DCommandParameter.symbolKey);
            var penColorIsEnabledName = loader.GetAtomizedName(Consts.Symbol2DCommandParameter.penColorIsEnabled);
            var scaleName = loader.GetAtomizedName(Consts.Symbol2DCommandParameter.scale);
            var angleName = loader.GetAtomizedName(Consts.Symbol2DCommandParameter.angle);
            
            // 独自の内容を読み込み
            foreach (XmlAttribute attribute in element.Attributes)
            {
                // An attribute that matches none of the four names is ignored here, including any
                // the base class reads.
                switch (attribute.Name)
                {
                    case var x when x == symbolKeyName:
                        // On a parse failure, continue moves to the next attribute, so the
                        // property keeps the default set above.
                        if (UInt32.TryParse(attribute.Value, out var tempSymbolKey) == false) continue;
                        this.SymbolKey = tempSymbolKey;
                        break;

                    case var x when x == penColorIsEnabledName:
                        if (Boolean.TryParse(attribute.Value, out var tempPenColorIsEnable) == false) continue;
                        this.PenColorIsEnabled = tempPenColorIsEnable;
                        break;

                    case var x when x == scaleName:
                        // Initialized because DoubleType.TryParse takes the value by ref. On
                        // failure Scale stays 1.
                        var tempScale = 0.0;
                        if (DoubleType.TryParse(attribute.Value, ref tempScale) == false) continue;
                        this.Scale = tempScale;
                        break;

                    case var x when x == angleName:
                        // An unparseable angle leaves Angle at 0.
                        if (AngleType.TryParse(attribute.Value, out var tempRotate) == false) continue;
                        this.Angle = tempRotate;
                        break;
                }
            }
        }
        #endregion

        #region IDebugDocument

        /// <summary>
        /// <see cref="IDebugger.AddDocument"/> に記録する文章を作成します。
        /// </summary>
        /// <param name="documentator">文章作成の機能が集まった <see cref="DebuggeeDocumentator"/> クラスの新しいインスタンス。</param>
        protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            // 親クラスの情報を追加
            base.OutputDebugDocument(documentator);

            // 自クラスの情報を追加
            var symbolKeyString = this.SymbolKey.ToString();
            // The name lookup needs a model. Without one, only the key number is shown.
            SymbolItem symbol = null;
            if (documentator.Model != null)
            {
                documentator.Model.SymbolMap.TryGetValue(this.SymbolKey, out symbol);
            }

            if (symbol != null)
            {
                // The formatted name text is appended to the key number. For example, key 5
                // becomes "5" followed by the name text.
                symbolKeyString += (string.Format(Strings.Symbol2DCommandParameter_NameIs, symbol.Name));
            }

            // シンボル
            documentator.AddParagraph(Strings.Symbol2DCommandParameter_Symbol, symbolKeyString);

            // ペンの色を使用するかどうか
            documentator.AddParagraph(Strings.Symbol2DCommandParameter_PenColorIsEnabled, this.PenColorIsEnabled);

            // 倍率、角度
            documentator.AddParagraph(Strings.Symbol2DCommandParameter_ScaleAndAngle, this.Scale, this.Angle);
        }
        #endregion
    }
}
