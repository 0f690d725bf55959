/*
 * Pairs a left and a right value in a sealed, read-only object whose equality and hash come from
 * those two values rather than from the reference; the fields cannot be reassigned after
 * construction, so the object's contents stay fixed while it sits in a hashed collection.
 */
using CyteNo.TrendX.Framework;
using System.Collections.Generic;

internal sealed class Couple<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 left;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 right;
    [System.Diagnostics.DebuggerHidden]
    public Couple(T0 left, T1 right)
    {
        this.left = left;
        this.right = right;
    }

    public T0 Left => left;
    public T1 Right => right;
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        // Text for all three positions comes from Module.DecodeString with index 11.
        builder.Append(Module.DecodeString("", 11));
        builder.Append(left);
        builder.Append(Module.DecodeString("", 11));
        builder.Append(right);
        builder.Append(Module.DecodeString("", 11));

        return builder.ToString();
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // A null argument or any non-Couple object fails the cast and returns false; left is
        // checked first, so right is compared only when left matches.
        Couple<T0, T1> other = obj as Couple<T0, T1>;
        if (other == null)
        {
            return false;
        }
        else if (!EqualityComparer<T0>.Default.Equals(left, other.left))
        {
            return false;
        }

        return EqualityComparer<T1>.Default.Equals(right, other.right);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        int hash = 2139272936;
        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(left);
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(right);

        return hash;
    }
}
