using System;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Base2D;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;

/// <summary>
/// Ressource de dessin des marqueurs Direct3D11.2D.
/// </summary>
internal sealed class ElementDrawFragmentResource :
    ElementDrawFragmentTypeResourceDirect3D112D
{
    #region Constantes

    /// <summary>
    /// Niveau de fonctionnalité Direct3D 10.0.
    /// </summary>
    private const Int32 FeatureLevel10_0 = 0xA000;

    #endregion Constantes
    #region Champs

    /// <summary>
    /// Outil de dessin utilisé lorsque le rendu est natif [null par défaut].
    /// </summary>
    private MarkerDrawer c_NativeDrawer;
    /// <summary>
    /// Outil de dessin par géométries 2D [null par défaut].
    /// </summary>
    private MarkerDrawer c_GeometryDrawer;

    #endregion Champs
    #region Propriétés

    /// <summary>
    /// Outil de dessin des marqueurs Direct3D11.2D .
    /// </summary>
    private MarkerDrawer c_CurrentDrawer
    {
        get
        {
            if (base.DrawsNatively)
            {
                if (c_NativeDrawer == null)
                {
                    // Feature level 10.0 or above uses MarkerRenderer; lower levels fall back to
                    // GeometryRenderer. Both are still cached as the native drawer.
                    if ((int)base.FeatureLevel >= FeatureLevel10_0)
                    {
                        c_NativeDrawer = new CyteNo.TrendX.VisualModel.Elements.Standard2D.MarkerRenderer(base.Context);
                    }
                    else
                    {
                        // The choice is made once; later changes of feature level are not seen
                        // until ReleaseDrawers clears the field.
                        c_NativeDrawer = new GeometryRenderer(base.Context);
                    }
                }

                return c_NativeDrawer;
            }

            // Created lazily, so only the mode that is actually used holds any resources.
            if (c_GeometryDrawer == null)
            {
                c_GeometryDrawer = new GeometryCacheFragment(base.Context);
            }

            return c_GeometryDrawer;
        }
    }

    #endregion Propriétés
    #region Méthodes

    /// <summary>
    /// Libère les outils de dessin.
    /// </summary>
    private void ReleaseDrawers()
    {
        // Both drawers are reset, since switching DrawsNatively may have caused each to be
        // created.
        if (c_NativeDrawer != null)
        {
            c_NativeDrawer.Reset();
            c_NativeDrawer = null;
        }
        if (c_GeometryDrawer != null)
        {
            c_GeometryDrawer.Reset();
            c_GeometryDrawer = null;
        }
    }

    /// <summary>
    /// Dessine un marqueur.
    /// </summary>
    internal void DrawMarker(
        ElementPenDirect3D112D pen,
        MarkerType markerType,
        Vector2 edgePt,
        Double strokeWidth,
        Double length)
    {
        // The drawer is chosen again on every call from DrawsNatively.
        c_CurrentDrawer.DrawMarker(pen, markerType, edgePt, strokeWidth, length);
    }

    /// <summary>
    /// Détruit les resources 2D.
    /// </summary>
    protected override void DestroyResource()
    {
        this.ReleaseDrawers();
    }

    #endregion Méthodes
}
