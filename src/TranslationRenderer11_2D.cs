/*
 * Defines helper types for a resource cache: equality wrappers around float arrays, and a cache
 * entry that, when disposed, records its integer key in a set shared with its owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Framework;



sealed class FloatArrayKey : IEquatable<FloatArrayKey>
{
    public readonly float[] Values;

    public FloatArrayKey(float[] values)
    {
        this.Values = values;
    }

    public bool Equals(FloatArrayKey other)
    {
        if (Values.Length != other.Values.Length)
            return false;

        // Equal only when lengths match and every element is equal in order; for example, {1, 2}
        // equals {1, 2} but not {1, 2, 3}.
        return Values.SequenceEqual(other.Values);
    }
}

sealed class CachedEntry : ResourceCacherValue
{
    readonly HashSet<int> _removedKeys;
    readonly int _key;

    public readonly float OriginX;
    public readonly float OriginY;

    public CachedEntry(HashSet<int> removedKeys, int key, float originX, float originY)
    {
        this._removedKeys = removedKeys;
        this._key = key;
        this.OriginX = originX;
        this.OriginY = originY;
    }

    protected override void Dispose(bool disposing)
    {
        // Disposal only records the key, and the shared set lets the owner see which entries have
        // gone.
        _removedKeys.Add(this._key);
    }
}

sealed class FloatArrayValue : IEquatable<FloatArrayValue>
{
    public readonly float[] Values;

    public FloatArrayValue(float[] values)
    {
        this.Values = values;
    }

    public bool Equals(FloatArrayValue other)
    {
        if (other == null)
            return false;

        // Two null arrays count as equal, while one null array and one non-null array do not.
        if (Values == null || other.Values == null)
            return Values == null && other.Values == null;

        if (Values.Length != other.Values.Length)
            return false;

        return Values.SequenceEqual(other.Values);
    }
}
