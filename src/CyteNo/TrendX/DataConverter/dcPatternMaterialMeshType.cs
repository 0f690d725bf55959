using System;

namespace CyteNo.TrendX.DataConverter
{
    //-----------------------------------------
    // パターンマテリアルの網掛けの種類
    //-----------------------------------------
    [Serializable]
    public enum dcPatternMaterialMeshType
    {
        /// <summary>
        /// Values are implicit. The first six pair up with solid even and dash odd, e.g.
        /// DIAGONAL_DASH is 5; BRICK is 6.
        /// </summary>
        FORWARD_SOLID,              // 順斜線（実線）
        FORWARD_DASH,               // 順斜線（破線）
        HORIZONTAL_SOLID,           // 横線　（実線）
        HORIZONTAL_DASH,            // 横線　（破線）
        DIAGONAL_SOLID,             // 斜線　（実線）
        DIAGONAL_DASH,              // 斜線　（破線）
        BRICK,                      // レンガ
        CLOTH,                      // 布
        HOLLOW                      // 孔（小さい実線□）
    }
}
