/*
 * Collects whether any of the colors or materials it is given is opaque or transparent. Each
 * Update call can only raise HasOpacity or HasTransparency, so the flags build up over all calls
 * until Reset clears them. A caller can then check both flags to find out which drawing passes are
 * needed.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using System.Diagnostics.CodeAnalysis;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// <see cref="System.Windows.Media.Brush"/>の生成に使用される要素の操作を種類別に表現するクラスです。
    /// </summary>
    /// <remarks>
    /// <para>v2.3.0</para>
    /// </remarks>
    public sealed class GetDrawCondition3DElementOperation : ElementOperation
    {
        /// <summary>
        /// Stored only so that callers can read it back through Model; Update does not use it.
        /// </summary>
        readonly Model model;
        /// <summary>
        /// These flags only change from false to true in Update, and Reset sets both back to false.
        /// </summary>
        bool hasOpacity, hasTransparency;

        /// <summary>
        /// 指定した<paramref name="model"/>を使用して<see cref="GetDrawCondition3DElementOperation"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="model">使用される<see cref="Model"/>です。</param>
        /// <remarks>
        /// <para>v2.3.0</para>
        /// </remarks>
        public GetDrawCondition3DElementOperation(Model model)
            : base(false, false, false, false)
        {
            this.model = model;
        }

        /// <summary>
        /// 取得元ビジュアルモデルを取得します。
        /// </summary>
        /// <remarks>
        /// <para>v2.3.0</para>
        /// </remarks>
        public Model Model { get { return this.model; } }

        /// <summary>
        /// 不透明な描画条件が存在するかどうかを取得または設定します。
        /// </summary>
        /// <remarks>
        /// <para>v2.3.0</para>
        /// </remarks>
        public bool HasOpacity
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
            set { this.hasOpacity = value; }
            get { return this.hasOpacity; }
        }

        /// <summary>
        /// 透過描画条件が存在するかどうかを取得または設定します。
        /// </summary>
        /// <remarks>
        /// <para>v2.3.0</para>
        /// </remarks>
        public bool HasTransparency
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
            set { this.hasTransparency = value; }
            get { return this.hasTransparency; }
        }

        /// <summary>
        /// 指定した色を使用して状態を更新します。
        /// </summary>
        /// <param name="color">0xAARRGGBB形式で指定されます。</param>
        /// <remarks>
        /// <para>v2.3.0</para>
        /// </remarks>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters")]
        public void Update(uint color)
        {
            // A color counts as opaque only when its alpha byte is exactly 0xFF. For example,
            // 0x80FF0000 sets HasTransparency and 0xFF00FF00 sets HasOpacity. Passing both kinds
            // of color sets both flags.
            if ((color & 0xFF000000) != 0xFF000000)
                this.HasTransparency = true;
            else
                this.HasOpacity = true;
        }

        /// <summary>
        /// 指定した素材を使用して状態を更新します。
        /// </summary>
        /// <param name="material">素材です。</param>
        /// <remarks>
        /// <para>v2.3.0</para>
        /// </remarks>
        public void Update(Material material)
        {
            // A null material leaves both flags as they are.
            if (material == null)
                return;

            var drawCondition = material.GetDrawCondition3D();
            // A false value in the material's condition never clears a flag set by an earlier
            // call.
            if (!this.HasOpacity && drawCondition.HasOpacity)
                this.HasOpacity = true;
            if (!this.HasTransparency && drawCondition.HasTransparency)
                this.HasTransparency = true;
        }

        /// <summary>
        /// オブジェクトを使用前の状態にリセットします。
        /// </summary>
        /// <remarks>
        /// <para>v2.3.0</para>
        /// </remarks>
        protected override void Reset()
        {
            // The base reset runs first, then both flags are cleared, so a reused operation starts
            // again with nothing recorded.
            base.Reset();
            this.HasOpacity = this.HasTransparency = false;
        }
    }
}
