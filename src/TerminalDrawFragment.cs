using System;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Base2D;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;

/// <summary>
/// Base du dessin des bornes en 2D .
/// </summary>
internal abstract class TerminalDrawFragment :
    DrawFragmentBase
{
    #region Méthodes
    /// <summary>
    /// Symbolise la borne en 2D .
    /// </summary>
    /// <param name="pen">
    /// pinceau avec les états de ligne 2D .
    /// </param>
    /// <param name="terminalType">
    /// type de borne .
    /// </param>
    /// <param name="edgePt">
    /// point d’extrémité de la borne .
    /// </param>
    /// <param name="strokeWidth">
    /// épaisseur de trait de la borne .
    /// </param>
    /// <param name="length">
    /// taille de la borne .
    /// </param>
    public abstract void DrawTerminal(
        ElementPenDirect3D112D pen,
        TerminalType terminalType,
        Vector2 edgePt,
        Double strokeWidth,
        Double length);

    /// <summary>
    /// Symbolise la surface de la borne en 2D, sans couleur (dessin natif seulement) .
    /// </summary>
    /// <param name="terminalType">
    /// type de borne .
    /// </param>
    /// <param name="edgePt">
    /// point d’extrémité de la borne .
    /// </param>
    /// <param name="strokeWidth">
    /// épaisseur de trait de la borne .
    /// </param>
    /// <param name="length">
    /// taille de la borne .
    /// </param>
    public virtual void DrawTerminal(
        TerminalType terminalType,
        Vector2 edgePt,
        Double strokeWidth,
        Double length)
    {
    }

    /// <summary>
    /// Crée la géométrie Direct2D de la borne (dessin par géométries seulement) .
    /// </summary>
    /// <returns>
    /// la géométrie transformée, ou null quand la borne n’a pas de forme .
    /// </returns>
    public virtual Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry CreateTerminalGeometry(
        TerminalType terminalType,
        Vector2 edgePt,
        Double strokeWidth,
        Double length)
    {
        return null;
    }
    #endregion Méthodes
    #region Constructeurs

    protected TerminalDrawFragment(ElementDrawFragmentContextDirect3D112D context)
        : base(context)
    {
    }

    #endregion Constructeurs
}
