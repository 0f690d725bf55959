/*
 * Base for the fill materials of elements, holding only whether the frame line is drawn, which
 * starts out true.
 */
using System;

/// <summary>
/// 図形データ管理
/// </summary>
namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 属性を持つ要素が持つmaterialフィールドの基底クラス
    /// </summary>
    [Serializable]
    public abstract class dcMaterial
    {
        // 枠線の有無を表す
        private bool _frameIsVisible = true;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected dcMaterial()
        {
        }

        /// <summary>
        /// The parameterless constructor keeps the initializer's true; this one lets a subclass set
        /// the value through the property.
        /// </summary>
        protected dcMaterial(bool frameIsVisible)
        {
            FrameIsVisible = frameIsVisible;
        }

        /// <summary>
        /// 枠線が表示されるかを取得または設定する
        /// </summary>
        public bool FrameIsVisible
        {
            get { return _frameIsVisible; }
            set { _frameIsVisible = value; }
        }
    }
}
