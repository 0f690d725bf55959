/*
 * Represents a key with an associated value as one immutable object compared by content: two links
 * match only when both the keys and the values are equal under the default comparers, and the hash
 * combines both.
 */
using CyteNo.TrendX.Framework;
using System.Collections.Generic;

internal sealed class Link<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 key;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 linkValue;
    [System.Diagnostics.DebuggerHidden]
    public Link(T0 key, T1 linkValue)
    {
        this.key = key;
        this.linkValue = linkValue;
    }

    public T0 Key => key;
    public T1 Value => linkValue;
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        // Index 0 is passed to Module.DecodeString here, the same index Bond uses, so both types
        // format with the same surrounding text.
        builder.Append(Module.DecodeString("", 0));
        builder.Append(key);
        builder.Append(Module.DecodeString("", 0));
        builder.Append(linkValue);
        builder.Append(Module.DecodeString("", 0));

        return builder.ToString();
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Because the cast targets the exact closed type, a Link<string, int> never equals a
        // Link<object, int>, even with equal contents.
        Link<T0, T1> other = obj as Link<T0, T1>;
        if (other == null)
        {
            return false;
        }
        else if (!EqualityComparer<T0>.Default.Equals(key, other.key))
        {
            return false;
        }

        return EqualityComparer<T1>.Default.Equals(linkValue, other.linkValue);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        var hash = 869888909;
        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(key);
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(linkValue);

        return hash;
    }
}
