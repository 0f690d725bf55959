using System;

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

/// <summary>
/// Dessin des marqueurs au moyen de géométries 2D mises en cache.
/// </summary>
internal sealed class GeometryCacheFragment : MarkerDrawer
{
    #region Champs

    /// <summary>
    /// Géométries des marqueurs ; null par défaut.
    /// </summary>
    private GeometryEntry[] m_rgEntries;

    #endregion Champs
    #region Constructeurs

    public GeometryCacheFragment(ElementDrawFragmentContextDirect3D112D context)
        : base(context)
    {
    }

    #endregion Constructeurs
    #region Méthodes

    /// <summary>
    /// Détruit les géométries mises en cache.
    /// </summary>
    public override void Reset()
    {
        // Safe to call more than once; after a reset, later builds start from an empty cache.
        if (m_rgEntries != null)
        {
            GeometryEntry[] rgEntries = m_rgEntries;
            for (Int32 i = 0; i < rgEntries.Length; i++)
            {
                GeometryEntry entry = rgEntries[i];
                // GeometryEntry is a struct, so this disposes a copy held in the local, and the
                // array element keeps its geometry reference.
                entry.Dispose2();
            }
            m_rgEntries = null;
        }
    }

    /// <summary>
    /// Dessine le marqueur par sa géométrie Direct2D, mise en cache par type.
    /// </summary>
    /// <param name="pen">pinceau du marqueur .</param>
    /// <param name="type">type de marqueur .</param>
    /// <param name="position">centre du marqueur .</param>
    /// <param name="width">largeur du marqueur .</param>
    /// <param name="height">hauteur du marqueur .</param>
    public override void DrawMarker(ElementPenDirect3D112D pen, MarkerType type, CyteNo.TrendX.Math.Geometry.Vector2 position, Double width, Double height)
    {
        FragmentContext.SetDirect2DGeometryMode();
        D2DFactory d2dFactory = FragmentContext.D2dFactory;
        if (m_rgEntries == null)
        {
            m_rgEntries = new GeometryEntry[MarkerShapes.ShapeCount];
        }
        Int32 index = (Int32)type;
        if (index >= m_rgEntries.Length)
        {
            return;
        }
        Geometry geometry = m_rgEntries[index].Build(MarkerShapes.GetShape(type), d2dFactory);
        if (geometry == null)
        {
            return;
        }
        CyteNo.TrendX.Math.Geometry.Matrix2D matrix = CyteNo.TrendX.Math.Geometry.Matrix2D.Scaling(width, height)
            * CyteNo.TrendX.Math.Geometry.Matrix2D.Translation(position);
        using (Geometry transformed = d2dFactory.CreateTransformedGeometry(geometry, CyteNo.TrendX.Graphics.Direct2D1.GeometryConverter.ToDirect2D(matrix)))
        {
            pen.DrawSolid(FragmentContext, transformed);
        }
    }

    #endregion Méthodes
    #region Structures

    /// <summary>
    /// Mise en œuvre de l'algorithme de calcul de la géométrie pour symboliser un marqueur.
    /// </summary>
    private struct GeometryEntry
    {
        #region Champs

        /// <summary>
        /// La géométrie d'un marqueur a déjà été calculée ; false par défaut.
        /// </summary>
        private Boolean mg_bDone;
        /// <summary>
        /// Espace géométrique 2D (Z = 0) contenant la géométrie d'un marqueur donné ; null par défaut.
        /// </summary>
        private PathGeometry mg_pgGeometry;

        #endregion Champs
        #region Méthodes

        /// <summary>
        /// Méthode permettant de récupérer l'indice d'un sommet dans le chemin de rendu.
        /// </summary>
        /// <param name="mesh">
        /// Forme du marqueur.
        /// </param>
        /// <param name="idx">
        /// Position dans la liste des indices.
        /// </param>
        /// <returns>
        /// Indice du sommet.
        /// </returns>
        private Int32 IndexOfPrimitiveInRenderingPath(MarkerShapes.MarkerMesh mesh, Int32 idx)
        {
            return mesh.Indices[idx];
        }

        /// <summary>
        /// Méthode permettant de récupérer un sommet de la forme sous forme de point 2D.
        /// </summary>
        private Point2F VertexAt(MarkerShapes.MarkerMesh mesh, Int32 idx)
        {
            Vector2 vertex = mesh.Vertices[idx];
            return new Point2F(vertex.X, vertex.Y);
        }

        /// <summary>
        /// Méthode permettant de calculer la géométrie symbolisant un marqueur.
        /// </summary>
        /// <returns>
        /// Géométrie d'un marqueur.
        /// </returns>
        public Geometry Build(
            MarkerShapes.LazyMarkerShape shape,
            D2DFactory d2dFactory)
        {
            MarkerShapes.MarkerMesh mesh;
            GeometrySink gsMarkerSink;

            // mg_bDone is set before the null-shape check, so a missing shape is remembered as
            // null and never tried again.
            if (mg_bDone)
            {
                return mg_pgGeometry;
            }

            // Because GeometryEntry is a struct, this flag and the cached geometry only persist if
            // Build is called on the array element itself, not on a copy.
            mg_bDone = true;

            if (shape == null)
            {
                return null;
            }

            mesh = shape.Mesh;

            mg_pgGeometry = d2dFactory.CreatePathGeometry();
            gsMarkerSink = mg_pgGeometry.Open();

            using (gsMarkerSink)
            {
                // -1 means no figure is open yet; it is compared with each segment's start vertex
                // to decide whether to continue the current figure.
                Int32 idxLast = -1;
                Int32 i;

                for (i = 0; i < mesh.Indices.Length; )
                {
                    Int32 idxBegin, idxEnd;

                    idxBegin = IndexOfPrimitiveInRenderingPath(mesh, i);
                    // Reads position i+1, so an odd index count throws here.
                    idxEnd = IndexOfPrimitiveInRenderingPath(mesh, i + 1);

                    // A new figure starts whenever a segment does not begin where the previous one
                    // ended: two figures for plus and cross, three for asterisk, one for the
                    // square.
                    if (idxBegin != idxLast)
                    {
                        Point2F pt2Begin, pt2End;

                        pt2Begin = VertexAt(mesh, idxBegin);
                        pt2End = VertexAt(mesh, idxEnd);

                        if (idxLast != -1)
                        {
                            // Figures are left open; closed outlines such as the square already
                            // come back to their first vertex through the index list.
                            gsMarkerSink.EndFigure(FigureEnd.Open);
                        }

                        // Hollow figures are stroked only and never filled.
                        gsMarkerSink.BeginFigure(pt2Begin, FigureBegin.Hollow);
                            gsMarkerSink.AddLine(pt2End);
                    }
                    else
                    {
                        Point2F pt2End;

                        pt2End = VertexAt(mesh, idxEnd);
                        gsMarkerSink.AddLine(pt2End);
                    }

                    idxLast = idxEnd;
                    i += 2;
                }

                // Empty index lists produce a path with no figures.
                if (idxLast != -1)
                {
                    gsMarkerSink.EndFigure(FigureEnd.Open);
                }

                gsMarkerSink.Close();
            }

            return mg_pgGeometry;
        }

        /// <summary>
        /// Méthode permettant de détruire une resource 2D.
        /// </summary>
        public void Dispose2()
        {
            if (mg_pgGeometry != null)
            {
                mg_pgGeometry.Dispose();
                mg_pgGeometry = null;
            }
        }

        #endregion Méthodes

    } //struct

    #endregion Structures

} //class
