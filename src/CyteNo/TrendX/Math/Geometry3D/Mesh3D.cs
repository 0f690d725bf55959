using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.Math.Geometry3D
{
    #region Mesh3D

    /// <summary>
    /// Represents a 3D triangular mesh.
    /// </summary>
    [Serializable]
    public struct Mesh3D : IFormattable
    {
        /// <summary>
        /// Gets or sets an array of point coordinates.
        /// </summary>
        public Vector3[] Points;

        /// <summary>
        /// Gets or sets an array of normal vectors.
        /// </summary>
        public Vector3[] Normals;

        /// <summary>
        /// Gets or sets an array of texture coordinates.
        /// </summary>
        public Vector2[] TextureCoordinates;

        /// <summary>
        /// Gets or sets an array of indices for defining triangle faces.
        /// </summary>
        public uint[] Indices;

        /// <summary>
        /// Initializes a new instance of the Mesh3D structure.
        /// </summary>
        /// <param name="points">Points.</param>
        /// <param name="normals">Normals.</param>
        /// <param name="textureCoordinates">Texture coordinates.</param>
        /// <param name="indices">Indices.</param>
        public Mesh3D(Vector3[] points, Vector3[] normals,
            Vector2[] textureCoordinates, uint[] indices)
        {
            Points = points;
            Normals = normals;
            TextureCoordinates = textureCoordinates;
            Indices = indices;
        }

        #region Obsolete

        /// <summary>
        /// Gets or sets an array of indices for defining triangle faces.
        /// <para>Obsolete. Please use Indices.</para>
        /// </summary>
        [Obsolete("Indices")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public uint[] TriangleIndices
        {
            get { return Indices; }
            set { Indices = value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the mesh is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Points == null ||
                    Points.Length == 0 ||
                    Indices == null ||
                    Indices.Length == 0
                    ;
            }
        }

        /// <summary>
        /// Gets a precise bounding cuboid that surrounds all mesh points.
        /// </summary>
        public Rect3D Bounds
        {
            get
            {
                if (IsEmpty)
                    return Rect3D.Empty;
                return Points.Aggregate(
                    Rect3D.Empty,
                    (bnd, point) => Rect3D.Unite(bnd, point)
                    );
            }
        }

        /// <summary>
        /// Gets a rough bounding cuboid that surrounds all mesh points.
        /// </summary>
        public Rect3D RoughBounds
        {
            get { return Bounds; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clones the mesh.
        /// Arrays of points, normals, texture coordinates and indices will be cloned.
        /// </summary>
        /// <returns>A clone.</returns>
        public Mesh3D Clone()
        {
            return new Mesh3D(
                Points == null ? null : (Vector3[])Points.Clone(),
                Normals == null ? null : (Vector3[])Normals.Clone(),
                TextureCoordinates == null ?
                    null : (Vector2[])TextureCoordinates.Clone(),
                Indices == null ? null : (uint[])Indices.Clone()
                );
        }

        /// <summary>
        /// Gets a precise bounding cuboid after transformation.
        /// </summary>
        /// <param name="matrix">Transformation matrix.</param>
        /// <returns>Bounding cuboid.</returns>
        public Rect3D GetTransformedBounds(Matrix4 matrix)
        {
            if (IsEmpty)
                return Rect3D.Empty;

            if (matrix.IsIdentity)
                return Bounds;

            return Points.Aggregate(
                Rect3D.Empty,
                (bnd, point) =>
                {
                    point.TransformPoint(matrix);
                    return Rect3D.Unite(bnd, point);
                }
                );
        }

        /// <summary>
        /// Gets a rough bounding cuboid after transformation.
        /// </summary>
        /// <param name="matrix">Transformation matrix.</param>
        /// <returns>Bounding cuboid.</returns>
        public Rect3D GetTransformedRoughBounds(Matrix4 matrix)
        {
            if (IsEmpty)
                return Rect3D.Empty;

            return RoughBounds.GetTransformedRoughBounds(matrix);
        }

        /// <summary>
        /// Gets a precise bounding cuboid that surrounds all point coordinates of
        /// all 3D triangular meshes.
        /// </summary>
        /// <param name="meshes">3D triangular meshes.</param>
        /// <returns>Bounding cuboid.</returns>
        public static Rect3D GetBounds(Mesh3D[] meshes)
        {
            if (meshes == null)
                return Rect3D.Empty;

            return meshes.Select(msh => msh.Bounds).Aggregate(
                Rect3D.Empty,
                (rsl, cBnd) => Rect3D.Unite(rsl, cBnd)
                );
        }

        /// <summary>
        /// Gets a rough bounding cuboid that surrounds all point coordinates of
        /// all 3D triangular meshes.
        /// </summary>
        /// <param name="meshes">3D triangular meshes.</param>
        /// <returns>Bounding cuboid.</returns>
        public static Rect3D GetRoughBounds(Mesh3D[] meshes)
        {
            if (meshes == null)
                return Rect3D.Empty;

            return meshes.Select(msh => msh.RoughBounds).Aggregate(
                Rect3D.Empty,
                (rsl, cBnd) => Rect3D.Unite(rsl, cBnd)
                );
        }

        /// <summary>
        /// Gets a precise bounding cuboid that surrounds all point coordinates of
        /// all 3D triangular meshes after transformation.
        /// </summary>
        /// <param name="meshes">3D triangular meshes.</param>
        /// <param name="matrix">Transformation matrix.</param>
        /// <returns>Bounding cuboid.</returns>
        public static Rect3D GetTransformedBounds(Mesh3D[] meshes, Matrix4 matrix)
        {
            if (meshes == null)
                return Rect3D.Empty;

            return meshes.Select(
                msh => msh.GetTransformedBounds(matrix)
                ).Aggregate(
                Rect3D.Empty,
                (rsl, cBnd) => Rect3D.Unite(rsl, cBnd)
                );
        }

        /// <summary>
        /// Gets a rough bounding cuboid that surrounds all point coordinates of
        /// all 3D triangular meshes after transformation.
        /// </summary>
        /// <param name="meshes">3D triangular meshes.</param>
        /// <param name="matrix">Transformation matrix.</param>
        /// <returns>Bounding cuboid.</returns>
        public static Rect3D GetTransformedRoughBounds(
            Mesh3D[] meshes,
            Matrix4 matrix)
        {
            if (meshes == null)
                return Rect3D.Empty;

            return meshes.Select(
                msh => msh.RoughBounds
                ).Aggregate(
                Rect3D.Empty,
                (rsl, cBnd) => Rect3D.Unite(rsl, cBnd)
                ).GetTransformedRoughBounds(matrix);
        }

        /// <summary>
        /// Transforms the points of the mesh.
        /// If the matrix is identitiy, or if the mesh is empty, nothing will change.
        /// </summary>
        /// <param name="matrix">Transformation matrix.</param>
        public void TransformPoints(Matrix4 matrix)
        {
            if (matrix.IsIdentity || IsEmpty)
                return;

            for (int i = 0; i < Points.Length; i++)
                Points[i].TransformPoint(matrix);
        }

        /// <summary>
        /// Transforms the normals of the mesh.
        /// If the matrix is identitiy, or if the mesh is empty, nothing will change.
        /// </summary>
        /// <param name="matrix">Transformation matrix.</param>
        public void TransformNormals(Matrix4 matrix)
        {
            if (matrix.IsIdentity || IsEmpty || Normals == null)
                return;

            for (int i = 0; i < Normals.Length; i++)
                Normals[i].TransformVector(matrix);
        }

        /// <summary>
        /// Transforms the mesh.
        /// If the matrix is identitiy, or if the mesh is empty, nothing will change.
        /// </summary>
        /// <param name="matrix">Transformation matrix.</param>
        public void Transform(Matrix4 matrix)
        {
            if (matrix.IsIdentity || IsEmpty)
                return;

            TransformPoints(matrix);
            TransformNormals(matrix);
        }

        /// <summary>
        /// Garbage-collects unnecessary points, normals, texture coordinates and
        /// indices, and optimizes the structure.
        /// </summary>
        /// <param name="bounds">Bounding cuboid.</param>
        /// <returns>True if optimized, or false if not.</returns>
        public bool Optimize(Rect3D bounds)
        {
            #region 変数

            var meshData = MeshData.CreateClosed(
                Points,
                Normals,
                TextureCoordinates,
                Indices,
                bounds
                );

            #endregion

            if (!meshData.IsValid())
                return false;

            Points = meshData.Vertices;
            Normals = meshData.Normals;
            TextureCoordinates = meshData.TexCoords;
            Indices = meshData.Indices;

            return true;
        }

        /// <summary>
        /// Garbage-collects unnecessary points, normals, texture coordinates and
        /// indices, and optimizes the structure.
        /// </summary>
        /// <returns>True if optimized, or false if not.</returns>
        public bool Optimize()
        {
            return Optimize(Bounds);
        }

        /// <summary>
        /// Strips unnecessary points, normals, texture coordinates and indices,
        /// and optimizes the structure.
        /// An instance of Mesh3D will not be modified; Instead, an instance of
        /// StrippedMesh3D will be returned.
        /// </summary>
        /// <param name="bounds">Bounding cuboid.</param>
        /// <returns>Stripped 3D triangular mesh.</returns>
        public StrippedMesh3D Strip(Rect3D bounds)
        {
            #region 変数

            var triangulator = new MeshTriangulator(Points, Indices, bounds);
            var newIndices = triangulator.Triangulate();

            #endregion

            return new StrippedMesh3D(Points, Normals, TextureCoordinates, newIndices);
        }

        /// <summary>
        /// Returns a string that converts the Mesh3D to an equivalent representation
        /// using the specified format.
        /// </summary>
        /// <param name="format">Format.</param>
        /// <returns>String representation.</returns>
        public string ToString(string format)
        {
            return ToString(format, null);
        }

        #endregion

        #region Static Methods

        /* データ書式
         * ~points~ ~normals~ ~textureCoordinates~ ~indices~
         */
        /// <summary>
        /// Tries parsing a string to convert it to an equivalent instance of Mesh3D
        /// with format information.
        /// </summary>
        /// <param name="source">String.</param>
        /// <param name="provider">Format information.</param>
        /// <param name="value">Value.</param>
        /// <returns>True if the attempt of conversion is successful.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502")]
        public static bool TryParse(string source, IFormatProvider provider,
            out Mesh3D value)
        {
            /* ~points~ ~normals~ ~textureCoordinates~ ~indices~ */
            string[] parts = source == null ? null : source.Split(new[] { " " }, StringSplitOptions.None);
            if (parts == null || parts.Length != 4)
            {
                value = default(Mesh3D);
                return false;
            }

            for (int i = 0; i < parts.Length; i++)
                parts[i] = parts[i].Trim();

            /* ~points~ */
            double[] points;
            if (!string.IsNullOrEmpty(parts[0]))
            {
                if (!DoubleCollectionType.TryParse(parts[0], provider, out points))
                {
                    value = default(Mesh3D);
                    return false;
                }
            }
            else
                points = new double[0];

            /* ~normals~ */
            double[] normals;
            if (!string.IsNullOrEmpty(parts[1]))
            {
                if (!DoubleCollectionType.TryParse(parts[1], provider, out normals))
                {
                    value = default(Mesh3D);
                    return false;
                }
            }
            else
                normals = new double[0];

            /* ~textureCoordinates~ */
            double[] textureCoordinates;
            if (!string.IsNullOrEmpty(parts[2]))
            {
                if (!DoubleCollectionType.TryParse(
                    parts[2], provider, out textureCoordinates))
                {
                    value = default(Mesh3D);
                    return false;
                }
            }
            else
                textureCoordinates = new double[0];

            /* ~indices - uint[] -*/
            uint[] indices = null;
            if (!string.IsNullOrEmpty(parts[3]))
            {
                if (!UInt32CollectionType.TryParse(parts[3], provider, ref indices))
                {
                    value = default(Mesh3D);
                    return false;
                }
            }
            else
                indices = new uint[0];

            /* ~points~ */
            int v = points.Length / 3;
            int n = normals.Length / 3;
            int tc = textureCoordinates.Length / 2;

            var points2 = new Vector3[v];
            var normals2 = new Vector3[n];
            var textureCoordinates2 = new Vector2[tc];

            for (int i = 0; i < v; i++)
                points2[i] = new Vector3(
                    points[3 * i],
                    points[3 * i + 1],
                    points[3 * i + 2]
                    );

            for (int i = 0; i < n; i++)
                normals2[i] = new Vector3(
                    normals[3 * i],
                    normals[3 * i + 1],
                    normals[3 * i + 2]
                    );

            for (int i = 0; i < tc; i++)
                textureCoordinates2[i] = new Vector2(
                    textureCoordinates[2 * i],
                    textureCoordinates[2 * i + 1]
                    );

            value = new Mesh3D(points2, normals2, textureCoordinates2, indices);
            return true;
        }

        /// <summary>
        /// Tries parsing a string to convert it to an equivalent instance of Mesh3D.
        /// </summary>
        /// <param name="source">String.</param>
        /// <param name="value">Value.</param>
        /// <returns>True if the attempt of conversion is successful.</returns>
        public static bool TryParse(string source, out Mesh3D value)
        {
            return TryParse(source, null, out value);
        }

        /// <summary>
        /// Parses a string to convert it to an equivalent instance of Mesh3D
        /// with format information.
        /// <para>Obsolete. Please use the TryParse method.</para>
        /// <para>Obsolete. Do not pass this method an argument of null value.
        /// Please use the TryParse method for string checking.</para>
        /// </summary>
        /// <param name="source">String.</param>
        /// <param name="provider">Format information.</param>
        /// <returns>An instance of Mesh3D.</returns>
        public static Mesh3D Parse(string source, IFormatProvider provider)
        {
            Mesh3D value;
            if (!TryParse(source, provider, out value))
                throw new FormatException();
            return value;
        }

        /// <summary>
        /// Parses a string to convert it to an equivalent instance of Mesh3D.
        /// <para>Obsolete. Please use the TryParse method.</para>
        /// <para>Obsolete. Do not pass this method an argument of null value.
        /// Please use the TryParse method for string checking.</para>
        /// </summary>
        /// <param name="source">String.</param>
        /// <returns>An instance of Mesh3D.</returns>
        public static Mesh3D Parse(string source)
        {
            return Parse(source, null);
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Returns a string representation of the Mesh3D.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            /* ~points~ ~normals~ ~textureCoordinates~ ~indices~ */
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string that converts the Mesh3D to an equivalent representation
        /// using the specified format.
        /// </summary>
        /// <param name="format">Format.</param>
        /// <param name="provider">Format information.</param>
        /// <returns>String representation.</returns>
        public string ToString(string format, IFormatProvider provider)
        {
            /* ~points~ ~normals~ ~textureCoordinates~ ~indices~ */
            const char semipara = ' ';
            // Items within a section are joined by the number separator, so that each section stays
            // one space-free part for TryParse.
            char listSeparator = DoubleCollectionType.Separator(provider);

            var buffer = new StringBuilder();

            /* ~points~ */
            if (Points != null)
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    if (i != 0)
                        buffer.Append(listSeparator);
                    buffer.Append(Points[i].ToString(format, provider));
                }
            }
            buffer.Append(semipara);

            /* ~normals~ */
            if (Normals != null)
            {
                for (int i = 0; i < Normals.Length; i++)
                {
                    if (i != 0)
                        buffer.Append(listSeparator);
                    buffer.Append(Normals[i].ToString(format, provider));
                }
            }
            buffer.Append(semipara);

            /* ~textureCoordinates~ */
            if (TextureCoordinates != null)
            {
                for (int i = 0; i < TextureCoordinates.Length; i++)
                {
                    if (i != 0)
                        buffer.Append(listSeparator);
                    buffer.Append(TextureCoordinates[i].ToString(format, provider));
                }
            }
            buffer.Append(semipara);

            /* indices */
            if (Indices != null)
            {
                for (int i = 0; i < Indices.Length; i++)
                {
                    if (i != 0)
                        buffer.Append(listSeparator);
                    buffer.Append(Indices[i].ToString(format, provider));
                }
            }
            
            return buffer.ToString();
        }

        #endregion

        #region FromRect

        private static readonly Vector3[] UnitBoxPoints =
        {
            /* Back */
            new Vector3(0f, 1f, 0f),
            new Vector3(0f, 0f, 0f),
            new Vector3(0f, 1f, 1f),
            new Vector3(0f, 0f, 1f),

            /* Front */
            new Vector3(1f, 0f, 0f),
            new Vector3(1f, 1f, 0f),
            new Vector3(1f, 0f, 1f),
            new Vector3(1f, 1f, 1f),

            /* Bottom */
            new Vector3(0f, 0f, 0f),
            new Vector3(1f, 0f, 0f),
            new Vector3(0f, 0f, 1f),
            new Vector3(1f, 0f, 1f),

            /* Top */
            new Vector3(1f, 1f, 0f),
            new Vector3(0f, 1f, 0f),
            new Vector3(1f, 1f, 1f),
            new Vector3(0f, 1f, 1f),

            /* Left */
            new Vector3(1f, 0f, 0f),
            new Vector3(0f, 0f, 0f),
            new Vector3(1f, 1f, 0f),
            new Vector3(0f, 1f, 0f),

            /* Right */
            new Vector3(0f, 0f, 1f),
            new Vector3(1f, 0f, 1f),
            new Vector3(0f, 1f, 1f),
            new Vector3(1f, 1f, 1f)
        };

        private static readonly Vector3[] UnitBoxNormals =
        {
            /* Back */
            new Vector3(-1f, 0f, 0f),
            new Vector3(-1f, 0f, 0f),
            new Vector3(-1f, 0f, 0f),
            new Vector3(-1f, 0f, 0f),

            /* Front */
            new Vector3(1f, 0f, 0f),
            new Vector3(1f, 0f, 0f),
            new Vector3(1f, 0f, 0f),
            new Vector3(1f, 0f, 0f),

            /* Bottom */
            new Vector3(0f, -1f, 0f),
            new Vector3(0f, -1f, 0f),
            new Vector3(0f, -1f, 0f),
            new Vector3(0f, -1f, 0f),

            /* Top */
            new Vector3(0f, 1f, 0f),
            new Vector3(0f, 1f, 0f),
            new Vector3(0f, 1f, 0f),
            new Vector3(0f, 1f, 0f),

            /* Left */
            new Vector3(0f, 0f, -1f),
            new Vector3(0f, 0f, -1f),
            new Vector3(0f, 0f, -1f),
            new Vector3(0f, 0f, -1f),

            /* Right */
            new Vector3(0f, 0f, 1f),
            new Vector3(0f, 0f, 1f),
            new Vector3(0f, 0f, 1f),
            new Vector3(0f, 0f, 1f)
        };

        private static readonly uint[] UnitBoxIndices =
        {
            /* Back */
             0,  1,  2,
             2,  1,  3,

            /* Front */
             4,  5,  6,
             6,  5,  7,

            /* Bottom */
             8,  9, 10,
            10,  9, 11,

            /* Top */
            12, 13, 14,
            14, 13, 15,

            /* Left */
            16, 17, 18,
            18, 17, 19,

            /* Right */
            20, 21, 22,
            22, 21, 23
        };

        private static readonly uint[] UnitBoxCornerIndices =
        {
            /* Back */
                        2, 0, 6, 6, 0, 4,

            /* Front */
                        1, 3, 5, 5, 3, 7,

            /* Bottom */
                        0, 1, 4, 4, 1, 5,

            /* Top */
                        3, 2, 7, 7, 2, 6,

            /* Left */
                        1, 0, 3, 3, 0, 2,

            /* Right */
                        4, 5, 6, 6, 5, 7
        };

        /// <summary>
        /// Gets a rectangular plane with specified bounds.
        /// </summary>
        /// <param name="rect">Bounds.</param>
        /// <param name="height">Height.</param>
        /// <param name="makesNormals">True if normals will be made, or false if not.
        /// </param>
        /// <returns>Rectangular plane with specified bounds.</returns>
        public static Mesh3D FromRect(Rect2D rect, double height, bool makesNormals)
        {
            #region 変数

            var points = new Vector3[4];
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 point = (Vector3)rect.Origin;
                if (i % 2 >= 1)
                    point.X += rect.Size.X;
                if (i % 4 >= 2)
                    point.Y += rect.Size.Y;
                point.Z = height;
                points[i] = point;
            }

            Vector3[] normals;
            if (makesNormals)
            {
                normals = new Vector3[4];
                for (int i = 0; i < normals.Length; i++)
                    normals[i] = Vector3.UnitZ;
            }
            else
                normals = null;

            var indices = new uint[]
            {
                /* A */
                0, 1, 2,

                /* B */
                2, 1, 3
            };

            #endregion

            return new Mesh3D(points, normals, null, indices);
        }

        /// <summary>
        /// Gets a rectangular plane with specified bounds.
        /// </summary>
        /// <param name="rect">Bounds.</param>
        /// <param name="makesNormals">True if normals will be made, or false if not.
        /// </param>
        /// <returns>Rectangular plane with specified bounds.</returns>
        public static Mesh3D FromRect(Rect3D rect, bool makesNormals)
        {
            #region 変数

            Vector3[] points, normals;
            uint[] indices;

            #endregion

            if (makesNormals)
            {
                points = new Vector3[24];
                for (int i = 0, n = points.Length; i < n; i++)
                {
                    Vector3 point = UnitBoxPoints[i];
                    Vector3 tmp = rect.Origin;
                    tmp.X += rect.Size.X * point.X;
                    tmp.Y += rect.Size.Y * point.Y;
                    tmp.Z += rect.Size.Z * point.Z;

                    points[i] = tmp;
                }

                normals = (Vector3[])UnitBoxNormals.Clone();
                indices = (uint[])UnitBoxIndices.Clone();
            }
            else
            {
                points = new Vector3[8];
                for (int i = 0; i < points.Length; i++)
                {
                    Vector3 point = rect.Origin;
                    if (i % 2 >= 1)
                        point.X += rect.Size.X;
                    if (i % 4 >= 2)
                        point.Y += rect.Size.Y;
                    if (i % 8 >= 4)
                        point.Z += rect.Size.Z;
                    points[i] = point;
                }
                normals = null;
                indices = (uint[])UnitBoxCornerIndices.Clone();
            }

            return new Mesh3D(points, normals, null, indices);
        }

        #endregion

        #region Edges

        private static ulong Order(uint index0, uint index1)
        {
            #region 変数

            uint p0, p1;

            #endregion

            if (index0 < index1)
            {
                p0 = index0;
                p1 = index1;
            }
            else
            {
                p0 = index1;
                p1 = index0;
            }

            return (ulong)p0 | ((ulong)p1 << 32);
        }

        private static Line3D Edge(Vector3[] points, ulong pair)
        {
            #region 変数

            uint index0 = (uint)pair;
            uint index1 = (uint)(pair >> 32);

            Vector3 point0 = points[index0];
            Vector3 point1 = points[index1];

            #endregion

            return Line3D.FromStartEnd(point0, point1);
        }

        private static IEnumerable<ulong> Pairs(uint[] indices, int i)
        {
            #region 変数

            int index = 3 * i;
            uint index0 = indices[index];
            uint index1 = indices[index + 1];
            uint index2 = indices[index + 2];

            #endregion

            yield return Order(index0, index1);
            yield return Order(index1, index2);
            yield return Order(index2, index0);
        }

        /// <summary>
        /// Gets triangle edges.
        /// </summary>
        public IEnumerable<Line3D> Edges
        {
            get
            {
                if (IsEmpty)
                    return Enumerable.Empty<Line3D>();

                #region 変数

                int triangleCount = Indices.Length / 3;

                var points = Points;
                var indices = Indices;

                #endregion

                return Enumerable.Range(0, triangleCount).SelectMany(
                    i => Pairs(indices, i)).Distinct().Select(
                    pair => Edge(points, pair)
                    );
            }
        }

        /// <summary>
        /// Gets triangle edges.
        /// <para>Obsolete. Please use the Edges.</para>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Edges")]
        public IEnumerable<Line3D> TriangleEdges
        {
            get { return Edges; }
        }

        #endregion

        #region Triangles

        private static Triangle3D Triangle(Vector3[] points, uint[] indices, int i)
        {
            var index = 3 * i;
            var index0 = indices[index];
            var index1 = indices[index + 1];
            var index2 = indices[index + 2];

            var p0 = points[index0];
            var p1 = points[index1];
            var p2 = points[index2];

            return new Triangle3D(p0, p1, p2);
        }

        /// <summary>
        /// Gets 3D triangles.
        /// </summary>
        public IEnumerable<Triangle3D> Triangles
        {
            get
            {
                if (IsEmpty)
                    return Enumerable.Empty<Triangle3D>();

                var points = Points;
                var indices = Indices;
                int triangleCount = indices.Length / 3;

                return Enumerable.Range(0, triangleCount).Select(
                    i => Triangle(points, indices, i)
                    );
            }
        }

        #endregion

        #region Probe

        /// <summary>
        /// Probes a mesh for a specified ray to test for collision
        /// and gets a collision point.
        /// </summary>
        /// <param name="ray">Ray being probed for in the form of a line starting from
        /// the origin of the ray.</param>
        /// <param name="rayLength">Length of the ray.
        /// If it is not limited, set the value of double.MaxValue.</param>
        /// <param name="probesFront">True if the front will also be probed,
        /// or false if not.</param>
        /// <param name="probesBack">True if the back will also be probed,
        /// or false if not.</param>
        /// <returns>Collision point.</returns>
        public Vector3? Probe(
            Line3D ray, double rayLength, bool probesFront, bool probesBack)
        {
            if (probesFront == false && probesBack == false)
                return null;

            #region 変数

            Vector3? rsl = null;
            var rslR2 = rayLength;

            #endregion

            if (rslR2 != double.MaxValue)
                rslR2 *= rslR2;

            foreach (var tri in this.Triangles)
            {
                var intsc = tri.Probe(ray, probesFront, probesBack);

                if (intsc == null)
                    continue;

                var vctR = intsc.Value - ray.Origin;
                var r2 = vctR.SquareLength;
                if (r2 > rslR2)
                    continue;

                if (!tri.Contains(intsc.Value))
                    continue;

                rsl = intsc;
                rslR2 = r2;
            }

            return rsl;
        }

        /// <summary>
        /// Probes a mesh for a specified ray to test for collision
        /// and gets a collision point.
        /// </summary>
        /// <param name="ray">Ray being probed for in the form of a line starting from
        /// the origin of the ray.</param>
        /// <param name="probesFront">True if the front will also be probed,
        /// or false if not.</param>
        /// <param name="probesBack">True if the back will also be probed,
        /// or false if not.</param>
        /// <returns>Collision point.</returns>
        public Vector3? Probe(Line3D ray, bool probesFront, bool probesBack)
        {
            return Probe(ray, double.MaxValue, probesFront, probesBack);
        }

        /// <summary>
        /// Probes a mesh for a specified ray to test for collision
        /// and gets a collision time.
        /// </summary>
        /// <param name="origin">Origin of the ray.</param>
        /// <param name="vector">Vector of the ray.</param>
        /// <param name="getsTime">True if the nearest collision time will be
        /// returned, or false if zero will be returned on the first collision.</param>
        /// <returns>Collision time, or null if there is no collision.</returns>
        public double? Probe(Vector3 origin, Vector3 vector, bool getsTime)
        {
            #region 変数

            double? rsl = null;

            #endregion

            foreach (var tri in this.Triangles)
            {
                var intsc = tri.Probe(origin, vector);

                if (intsc == null)
                    continue;

                if (!getsTime)
                    return 0d;

                if (rsl == null || intsc.Value < rsl.Value)
                    rsl = intsc;
            }

            return rsl;
        }

        #endregion

        #region Misc. Static Methods

        /// <summary>
        /// Returns a mesh made by the combination of two meshes.
        /// Two meshes will be concatenated and parameters of <paramref name="mesh0"/>
        /// will be adopted.
        /// </summary>
        /// <param name="mesh0">First mesh.</param>
        /// <param name="mesh1">Second mesh.</param>
        /// <returns>A mesh made by the combination of two meshes.</returns>
        public static Mesh3D Unite(Mesh3D mesh0, Mesh3D mesh1)
        {
            #region 変数

            if (mesh0.Normals == null != (mesh1.Normals == null) ||
                mesh0.TextureCoordinates == null != (mesh1.TextureCoordinates == null))
                throw new InvalidOperationException();

            var points = mesh0.Points;
            var points1 = mesh1.Points;

            var normals = mesh0.Normals;
            var normals1 = mesh1.Normals;

            var textureCoordinates = mesh0.TextureCoordinates;
            var textureCoordinates1 = mesh1.TextureCoordinates;

            points = points.Concat(points1).ToArray();
            if (normals != null)
                normals = normals.Concat(normals1).ToArray();
            if (textureCoordinates != null)
                textureCoordinates =
                    textureCoordinates.Concat(textureCoordinates1).ToArray();

            uint count = (uint)mesh0.Points.Length;

            var indices = mesh0.Indices;
            var indices1 = mesh1.Indices.Select(indx => count + indx);
            indices = indices.Concat(indices1).ToArray();

            #endregion

            return new Mesh3D(points, normals, textureCoordinates, indices);
        }

        #endregion
    }

    #endregion
}
