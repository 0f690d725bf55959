/*
 * Groups a first and a second value of any two types into an immutable object with content-based
 * equality; hashing and equality apply the same default comparers to both fields, which keeps the
 * two consistent.
 */
using CyteNo.TrendX.Framework;
using System.Collections.Generic;

internal sealed class Pair<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    [System.Diagnostics.DebuggerHidden]
    public Pair(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
    }

    public T0 First => first;
    /// <summary>
    /// Gives the same read-only access as First, written as a full getter block.
    /// </summary>
    public T1 Second
    {
        get
        {
            return second;
        }
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        // Module.DecodeString with index 6 gives the text placed around and between the two
        // values.
        builder.Append(Module.DecodeString("", 6));
        builder.Append(first);
        builder.Append(Module.DecodeString("", 6));
        builder.Append(second);
        builder.Append(Module.DecodeString("", 6));

        return builder.ToString();
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Comparing first before second lets a mismatch on first return early; only when first
        // matches does the result depend on second.
        Pair<T0, T1> other = obj as Pair<T0, T1>;
        if (other == null)
        {
            return false;
        }
        else if (!EqualityComparer<T0>.Default.Equals(first, other.first))
        {
            return false;
        }
        else
        {
            return EqualityComparer<T1>.Default.Equals(second, other.second);
        }
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        var hash = 627013154;
        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(first);
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(second);

        return hash;
    }
}
