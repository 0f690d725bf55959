using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 2次元複合要素：複合構造物
    /// </summary>
    [Serializable]
    public class dcCompositeElement : dcElement
    {
        /// <summary>
        /// 複合構造物の名称
        /// </summary>
        public string Name;
    }

    /// <summary>
    /// 2次元複合要素：グループ
    /// </summary>
    [Serializable]
    public class dcCoordinate2DElement : dcCompositeElement
    {
        /// <summary>
        /// 子要素が記述する座標系
        /// </summary>
        public dcCoordinateSystem2D CoordinateSystem;
    }

    /// <summary>
    /// 2次元複合要素：表示制御グループ
    /// </summary>
    [Serializable]
    public class dcGroupElement : dcCoordinate2DElement
    {
        /// <summary>
        /// 一斉に表示制御される要素と挿入方法
        /// </summary>
        public dcElementUniform Uniform;
    }

    /// <summary>
    /// 2次元複合要素：特殊用途グループ
    /// </summary>
    [Serializable]
    public class dcNamedGroupElement : dcGroupElement
    {
    }

    /// <summary>
    /// 2次元複合要素：彫刻コンポーネント
    /// </summary>
    [Serializable]
    public class dcProjectionBase2DElement : dcCompositeElement
    {
        /// <summary>
        /// 子要素が記述する座標系
        /// </summary>
        public dcCoordinateSystem2D CoordinateSystem;
    }

    /// <summary>
    /// 2次元複合要素：彫刻
    /// </summary>
    [Serializable]
    public class dcFigure2DElement : dcProjectionBase2DElement
    {
        /// <summary>
        /// 一斉に表示制御される要素と挿入方法
        /// </summary>
        public dcElementUniform Uniform;
    }

    /// <summary>
    /// 2次元複合要素：部品
    /// </summary>
    [Serializable]
    public class dcPart2DElement : dcCoordinate2DElement
    {
        /// <summary>
        /// 一斉に表示制御される要素と挿入方法
        /// </summary>
        public dcElementUniform Uniform;
    }
}
