/*
 * Solves the linear system A·X = Y by inverting the square matrix A once and multiplying that
 * inverse by the right-hand side. There are overloads for double, Vector4, Vector3 and Vector2
 * right-hand sides. Every overload checks its inputs the same way and builds X with the same
 * row-times-inverse loop. On rejected input, or when A.Inverse() yields null, each returns false
 * and sets X to null.
 */
using System;

using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.Math.Algebra;

public static class LinearAlgebra
{
    
    //////////////////////////////////////////////////////////
    //・
    //n元線形連立方程式　AX=Y
    //をXについて解く．Xは解である．
    //行列Aがn×nの正方行列で，行列Aに逆行列が存在するときのみ，
    //この関数は動く．
    //returnでは解が見つかればtrue,存在しなければfalseを返す．
    //////////////////////////////////////////////////////////
    public static bool SolveSimultaneousLinearEquations(
        SquareMatrix A, out double[] X, double[] Y)
    {
        
        // The matrix size must equal the number of right-hand values; otherwise the row loop below
        // would index Y out of range.
        if (A == null || Y == null || Y.Length == 0 || A.Size != Y.Length)
        {
            X = null; return false;
        }
        //逆行列を求める．
        //逆行列を求めるための配列
        var invA = A.Inverse();
        // A null inverse is treated as "no unique solution".
        if(invA == null)
        {
            X = null;
            return false;
        }
        // X holds one solution entry per unknown, so it always has the same length as Y.
        X = new double[Y.Length];
        //解の式を求める．
        for (var i = 0; i < invA.Size; i++)
        {
            X[i] = 0;
            for (var j = 0; j < invA.Size; j++)
            {
                // X[i] is row i of the inverse multiplied by Y. For example, A=[[2,0],[0,4]] and
                // Y=[6,8] give invA=[[0.5,0],[0,0.25]], so X[0]=3 and X[1]=2.
                X[i] = X[i] + Y[j] * invA[i, j];
            }
        }

        return true;
    }
    //////////////////////////////////////////////////////////
    //・
    //n元線形連立方程式　AX=Y
    //をXについて解く．Xは解である．
    //行列Aがn×nの正方行列で，行列Aに逆行列が存在するときのみ，
    //この関数は動く．
    //returnでは解が見つかればtrue,存在しなければfalseを返す．
    //////////////////////////////////////////////////////////

    //xyzw4次元
    public static bool SolveSimultaneousLinearEquations(
        SquareMatrix A, out Vector4[] X, Vector4[] Y)
    {
        // Same checks as the double overload, applied to vector-valued right-hand sides.
        if (A == null || Y == null || Y.Length == 0 || A.Size != Y.Length)
        {
            X = null;
            return false;
        }
        //逆行列を求める．
        //逆行列を求めるための配列
        var invA = A.Inverse();
        if (invA == null)
        {
            X = null; return false;
        }
        X = new Vector4[Y.Length];
        //解の式を求める．
        for (var i = 0; i < invA.Size; i++)
        {
            X[i] = Vector4.Zero;
            for (var j = 0; j < invA.Size; j++)
            {
                // Each Y[j] vector is scaled by the scalar invA[i,j] and summed. This solves the
                // x, y, z and w components as four systems that share the same A.
                X[i] = X[i] + Y[j] * invA[i, j];
            }
        }

        return true;

    }
    //////////////////////////////////////////////////////////
    //・
    //n元線形連立方程式　AX=Y
    //をXについて解く．Xは解である．
    //行列Aがn×nの正方行列で，行列Aに逆行列が存在するときのみ，
    //この関数は動く．
    //returnでは解が見つかればtrue,存在しなければfalseを返す．
    //////////////////////////////////////////////////////////

    //!!!!!xyzの３次元
    public static bool SolveSimultaneousLinearEquations(
        SquareMatrix A, out Vector3[] X, Vector3[] Y)
    {
        if (A == null || Y == null || Y.Length == 0 || A.Size != Y.Length)
        {
            X = null;
            return false;
        }
        //逆行列を求める．
        //逆行列を求めるための配列
        var invA = A.Inverse();
        if (invA == null)
        {
            X = null; return false;
        }
        X = new Vector3[Y.Length];
        //解の式を求める．
        for (var i = 0; i < invA.Size; i++)
        {
            X[i] = Vector3.Zero;
            for (var j = 0; j < invA.Size; j++)
            {
                // Same weighted sum for three-component vectors, with every component sharing one
                // inverse.
                X[i] = X[i] + Y[j] * invA[i, j];
            }
        }

        return true;

    }
    //////////////////////////////////////////////////////////
    //・
    //n元線形連立方程式　AX=Y
    //をXについて解く．Xは解である．
    //行列Aがn×nの正方行列で，行列Aに逆行列が存在するときのみ，
    //この関数は動く．
    //returnでは解が見つかればtrue,存在しなければfalseを返す．
    //////////////////////////////////////////////////////////
    public static bool SolveSimultaneousLinearEquations(
        SquareMatrix A, out Vector2[] X, Vector2[] Y)
    {
        if (A == null || Y == null || Y.Length == 0 || A.Size != Y.Length)
        {
            X = null;
            return false;
        }
        //逆行列を求める．
        //逆行列を求めるための配列
        var invA = A.Inverse();
        if (invA == null)
        {
            X = null;
            return false;
        }
        X = new Vector2[Y.Length];
        //解の式を求める．
        for (var i = 0; i < invA.Size; i++)
        {
            X[i] = Vector2.Zero;
            for (var j = 0; j < invA.Size; j++)
            {
                // Same weighted sum for two-component vectors.
                X[i] = X[i] + Y[j] * invA[i, j];
            }
        }

        return true;

    }

}
