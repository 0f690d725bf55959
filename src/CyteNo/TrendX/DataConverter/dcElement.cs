using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 要素のうち、座標情報を持たないものの基底クラス
    /// </summary>
    [Serializable]
    public abstract class dcElement
    {
        /// <summary>
        /// 管理情報
        /// </summary>
        public dcElementHeader Header;

        /// <summary>
        /// 要素の深さ
        /// </summary>
        public int ElementDepth;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected dcElement()
        {
        }
    }
}
