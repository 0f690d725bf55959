/*
 * Converts the double-based vectors and matrices of Math.Geometry into the float-based Direct3D
 * Vector2, Vector3, Vector4 and Matrix types. Single values are cast field by field, sequence
 * overloads convert lazily through Select, and array overloads fill a new array eagerly. The
 * methods are stateless, so call order does not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

using CyteNo.TrendX.Math.Geometry;
using GeometryVector2 = CyteNo.TrendX.Math.Geometry.Vector2;
using GeometryVector3 = CyteNo.TrendX.Math.Geometry.Vector3;
using GeometryVector4 = CyteNo.TrendX.Math.Geometry.Vector4;

namespace CyteNo.TrendX.Graphics.Direct3D
{
    /// <summary>
    /// Math.Geometryクラスから他のクラスへの拡張メソッドを定義します。
    /// </summary>
    public static class GeometryConverter
    {
        /// <summary>
        /// Each (float) cast narrows a double, so precision past about seven significant digits is
        /// lost and magnitudes beyond the float range become infinity.
        /// </summary>
        public static Vector2 ToDirect3D(this GeometryVector2 value)
        {
            return new Vector2()
            {
                X = (float)value.X, Y = (float)value.Y
            };
        }

        public static Vector3 ToDirect3D(this GeometryVector3 value)
        {
            return new Vector3()
            {
                X = (float)value.X, Y = (float)value.Y, Z = (float)value.Z
            };
        }

        public static Vector4 ToDirect3D(this GeometryVector4 value)
        {
            return new Vector4()
            {
                X = (float)value.X, Y = (float)value.Y, Z = (float)value.Z, W = (float)value.W
            };
        }

        /// <summary>
        /// Select defers the work: nothing is converted until the result is enumerated, each
        /// enumeration converts again, and a null source throws ArgumentNullException here.
        /// </summary>
        public static IEnumerable<Vector2> ToDirect3D(this IEnumerable<GeometryVector2> value)
        {
            return value.Select(item => ToDirect3D(item));
        }

        public static IEnumerable<Vector3> ToDirect3D(this IEnumerable<GeometryVector3> value)
        {
            return value.Select(item => ToDirect3D(item));
        }

        public static IEnumerable<Vector4> ToDirect3D(this IEnumerable<GeometryVector4> value)
        {
            return value.Select(item => ToDirect3D(item));
        }

        /// <summary>
        /// An array argument binds here rather than to the IEnumerable overload, since identity
        /// conversion wins; the result is a new array of equal length, empty for empty input.
        /// </summary>
        public static Vector2[] ToDirect3D(this GeometryVector2[] value)
        {
            //IEnumerable<Vector2> to Vector2 のほうでも対応可能
            var list = new Vector2[value.Length];

            for (int i = 0; i < value.Length; i++)
            {
                list[i] = ToDirect3D(value[i]);
            }

            return list;
        }

        public static Vector3[] ToDirect3D(this GeometryVector3[] value)
        {
            //IEnumerable<Vector3> to Vector3 のほうでも対応可能
            var list = new Vector3[value.Length];

            for (int i = 0; i < value.Length; i++)
            {
                list[i] = ToDirect3D(value[i]);
            }

            return list;
        }

        public static Vector4[] ToDirect3D(this GeometryVector4[] value)
        {
            //IEnumerable<Vector4> to Vector4 のほうでも対応可能
            var list = new Vector4[value.Length];

            for (int i = 0; i < value.Length; i++)
            {
                list[i] = ToDirect3D(value[i]);
            }

            return list;
        }

        /// <summary>
        /// Embeds a 2D affine matrix in a 4x4: the 2x2 linear part fills the top-left, the source's
        /// third row becomes translation M41, M42, and Z and W stay identity. E.g. M31=5, M32=7
        /// gives M41=5, M42=7, M43=0, so Z passes through unchanged.
        /// </summary>
        public static Matrix ToDirect3D(this Matrix2D value)
        {
            return new Matrix()
            {
                M11 = (float)value.M11,
                M12 = (float)value.M12,
                M13 = 0,
                M14 = 0,
                M21 = (float)value.M21,
                M22 = (float)value.M22,
                M23 = 0,
                M24 = 0,
                M31 = 0,
                M32 = 0,
                M33 = 1,
                M34 = 0,
                M41 = (float)value.M31,
                M42 = (float)value.M32,
                M43 = 0,
                M44 = 1
            };
       }

        /// <summary>
        /// Copies all sixteen elements to the same row and column, narrowing each to float.
        /// </summary>
        public static Matrix ToDirect3D(this Matrix4 value)
        {
            return new Matrix() {
                M11 = (float)value.M11, 
                M12 = (float)value.M12, 
                M13 = (float)value.M13, 
                M14 = (float)value.M14, 
                M21 = (float)value.M21, 
                M22 = (float)value.M22, 
                M23 = (float)value.M23, 
                M24 = (float)value.M24, 
                M31 = (float)value.M31, 
                M32 = (float)value.M32, 
                M33 = (float)value.M33, 
                M34 = (float)value.M34, 
                M41 = (float)value.M41, 
                M42 = (float)value.M42, 
                M43 = (float)value.M43, 
                M44 = (float)value.M44 };
        }
    }
}
