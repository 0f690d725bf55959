namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// 2D要素表示ブラセグメントを表します。
    /// </summary>
    public abstract class ElementBrushFragment2D : ElementBrush
    {
        /// <summary>
        /// 指定された状態色情報で2D要素表示ブラセグメント オブジェクトを
        /// 初期化します。
        /// </summary>
        /// <param name="stateColor">要素状態色を指定します。</param>
        protected ElementBrushFragment2D(uint stateColor)
        {
            // Both values are fixed at construction, so equality stays stable for the object's
            // lifetime.
            StateColor = stateColor;
        }

        /// <summary>
        /// 指定された状態色情報で2D要素表示ブラセグメント オブジェクトを
        /// エレイザー指定で初期化します。
        /// </summary>
        /// <param name="stateColor">状態色情報が指定されます。</param>
        /// <param name="isEraser">エレイザーかどうかが指定されます。</param>
        protected ElementBrushFragment2D(uint stateColor, bool isEraser)
            : this(stateColor)
        {
            IsEraser = isEraser;
        }

        /// <summary>
        /// 要素状態色を取得します。
        /// </summary>
        public uint StateColor { get; }

        /// <summary>
        /// エレイザーかどうかを取得します。
        /// </summary>
        public bool IsEraser { get; }

        /// <summary>
        /// 2D要素表示ブラセグメントオブジェクトの精細比較を行います。
        /// </summary>
        /// <param name="other">比較対象の2D要素表示ブラセグメントオブジェクト
        /// を指定します。</param>
        /// <returns>等しい場合、trueが返されます。</returns>
        protected bool Equals(ElementBrushFragment2D other)
        {
            // Assumes other is not null; the public override checks that before calling this.
            return StateColor == other.StateColor && IsEraser == other.IsEraser;
        }

        /// <summary>
        /// 指定されたオブジェクトがこのオブジェクトと等いかどうかを比較します。
        /// </summary>
        /// <param name="obj">比較対象のオブジェクトを指定します。</param>
        /// <returns>等い場合、trueが返されます。</returns>
        public override bool Equals(object obj)
        {
            // The base comparison runs first, so any fields of ElementBrush must also match; this
            // method then adds the colour and eraser flag.
            if (!base.Equals(obj))
            {
                return false;
            }
            // An object that is not an ElementBrushFragment2D is never equal, even when the base
            // comparison passed.
            var other = obj as ElementBrushFragment2D;
            if (other == null)
            {
                return false;
            }
            return Equals(other);
        }
    }
}
