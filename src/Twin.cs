/*
 * Holds a head and a tail value as an immutable pair whose identity, for equality and hashing, is
 * its contents; with reference-type components, equality follows whatever Equals and GetHashCode
 * those types define, reached through the default comparers.
 */
using CyteNo.TrendX.Framework;
using System.Collections.Generic;

internal sealed class Twin<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 head;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 tail;
    [System.Diagnostics.DebuggerHidden]
    public Twin(T0 head, T1 tail)
    {
        this.head = head;
        this.tail = tail;
    }

    public T0 Head => head;
    public T1 Tail => tail;
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        // Components are appended through their own ToString, and a null component adds nothing
        // between the index-16 separators.
        builder.Append(Module.DecodeString("", 16));
        builder.Append(head);
        builder.Append(Module.DecodeString("", 16));
        builder.Append(tail);
        builder.Append(Module.DecodeString("", 16));

        return builder.ToString();
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Twin<T0, T1> other = obj as Twin<T0, T1>;
        if (other == null)
        {
            return false;
        }
        else if (!EqualityComparer<T0>.Default.Equals(head, other.head))
        {
            return false;
        }

        return EqualityComparer<T1>.Default.Equals(tail, other.tail);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Example: with both component hashes equal to 0, the result is the seed multiplied by
        // -1521134295 twice, each product wrapping to 32 bits.
        var hash = -1344491825;
        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(head);
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(tail);

        return hash;
    }
}
