namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 表記を呼び出す時に父要素から指定される ABC の型の情報を格納します。このクラスは継承できません。
    /// </summary>
    public sealed class NotationSituation
    {
        #region Fields
        private readonly string label;
        #endregion

        #region Constructors
        /// <summary>
        /// ラベルを指定して、<see cref="CyteNo.TrendX.Data.NotationManager.NotationSituation"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="label">ラベル。</param>
        public NotationSituation(string label)
        {
            this.label = label;
        }
        #endregion

        #region Properties
        /// <summary>
        /// 表記を呼び出す時に父要素から指定される ABC の型の名前を取得します。
        /// </summary>
        /// <value>表記を呼び出す時に父要素から指定される ABC の型の名前。</value>
        public string Label
        {
            get { return label; }
        }
        #endregion
    }

}
