using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 3次元直方体を表す構造体
    /// </summary>
    [Serializable]
    public struct dcRect3D
    {
        /// <summary>
        /// 直方体基準点
        /// </summary>
        public dcVector3 Origin;

        /// <summary>
        /// 直方体サイズ
        /// </summary>
        public dcVector3 Size;

        /// <summary>
        /// 左端
        /// </summary>
        public double Left
        {
            get { return Origin.X; }
        }

        /// <summary>
        /// 右端
        /// </summary>
        public double Right
        {
            get { return Origin.X + Size.X; }
        }

        /// <summary>
        /// 手前側
        /// </summary>
        public double Front
        {
            get { return Origin.Y; }
        }

        /// <summary>
        /// 奥側
        /// </summary>
        public double Back
        {
            get { return Origin.Y + Size.Y; }
        }

        /// <summary>
        /// 底面
        /// </summary>
        public double Bottom
        {
            get { return Origin.Z; }
        }

        /// <summary>
        /// 上面
        /// </summary>
        public double Top
        {
            get { return Origin.Z + Size.Z; }
        }
    }
}
