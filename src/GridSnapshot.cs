/*
 * Captures the grid data needed for one draw, or returns null when no grid should appear. Create
 * checks the view's active grid, that it has at least one area, and that the snap result is a 3D
 * one targeting neither the sheet nor the screen with a plane matrix. It then keeps the plane
 * matrix, a Clone() of the grid and the view's edit area.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;

// ***********************************************************************
/// <summary>
/// 描画に使用するグリッドの情報を表します。
/// </summary>
// ***********************************************************************
internal sealed class GridSnapshot
{
    /// <summary>
    /// 有効かどうか。
    /// </summary>
    public readonly bool IsEnabled;

    /// <summary>
    /// スナップした平面の行列。
    /// </summary>
    public readonly MatrixPair4 PlaneMatrix;

    /// <summary>
    /// グリッドの複製。
    /// </summary>
    public readonly Grid SnapGrid;

    /// <summary>
    /// 編集範囲。
    /// </summary>
    public readonly Rect3D EditArea;

    private GridSnapshot(
        bool isEnabled,
        MatrixPair4 planeMatrix,
        Grid snapGrid,
        Rect3D editArea)
    {
        this.IsEnabled = isEnabled;
        this.PlaneMatrix = planeMatrix;
        this.SnapGrid = snapGrid;
        this.EditArea = editArea;
    }

    // ***********************************************************************
    /// <summary>
    /// ビューとスナップ結果からグリッドの情報を作成します。
    /// </summary>
    /// <param name="view">ビュー。</param>
    /// <param name="snapResult">スナップ結果。</param>
    /// <param name="isEnabled">有効かどうか。</param>
    /// <returns>グリッドの情報。描画しない場合は null。</returns>
    // ***********************************************************************
    public static GridSnapshot Create(
        View3D view,
        SnapResult snapResult,
        bool isEnabled)
    {
        var grid = view.EnabledGrid;

        // Each early return below means "draw no grid". Callers have to treat a null snapshot as
        // that case.
        if (!grid.IsActive)
        {
            return null;
        }

        if (grid.Areas.Count == 0)
        {
            return null;
        }

        // Snap results that are not SnapResult3D carry no plane matrix, so they produce no grid.
        var snapResult3D = snapResult as SnapResult3D;

        if (snapResult3D == null)
        {
            return null;
        }

        switch (snapResult3D.InputTarget)
        {
            // Sheet and Screen inputs are excluded. Any other InputTarget continues to the
            // plane-matrix check.
            case InputTarget.Sheet:
            case InputTarget.Screen:
                return null;
        }

        var planeMatrix = snapResult3D.PlaneMatrix;

        if (!planeMatrix.HasValue)
        {
            return null;
        }

        // isEnabled is stored as given and is not used to decide whether a snapshot is made.
        return new GridSnapshot(
            isEnabled,
            planeMatrix.Value,
            grid.Clone(),
            view.EditArea);
    }
}
