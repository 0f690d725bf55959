namespace CyteNo.TrendX.Data.NotationManager
{
    /// <summary>
    /// 物理量の単位を表します。標準単位 (長さは mm、面積は mm²、体積は mm³、角度はラジアン、重さは kg、比は 1) の値と、この単位の個別表記の値を変換します。
    /// </summary>
    public abstract class Measure
    {
        private readonly MeasureType measureType;
        private readonly string name;

        internal Measure(MeasureType measureType, string name)
        {
            this.measureType = measureType;
            this.name = name;
        }

        public MeasureType MeasureType
        {
            get { return measureType; }
        }

        /// <summary>
        /// 保存に使われる単位の名前を取得します。
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// 個別表記の値を計算に使えるかどうかを示す値を取得します。
        /// </summary>
        public virtual bool IsCalculatable
        {
            get { return true; }
        }

        /// <summary>
        /// 標準単位の値を、この単位の値に変換します。
        /// </summary>
        public object ToIndividual(object universalValue)
        {
            return ToIndividualCore(universalValue);
        }

        /// <summary>
        /// この単位の値を、標準単位の値に変換します。
        /// </summary>
        public object ToUniversal(object individualValue)
        {
            return ToUniversalCore(individualValue);
        }

        protected abstract object ToIndividualCore(object value);

        protected abstract object ToUniversalCore(object value);
    }
}
