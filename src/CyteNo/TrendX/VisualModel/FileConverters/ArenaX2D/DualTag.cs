/*
 * Pairs two values of separate generic types in an immutable object that compares by value. Equals
 * tests both components with the default comparers, and GetHashCode combines the same components
 * so equal tags share a hash.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D
{
	internal sealed class DualTag<T0, T1>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 first;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 second;

		public T0 First
		{
			get
			{
				return first;
			}
		}

		public T1 Second
		{
			get
			{
				return second;
			}
		}

		[DebuggerHidden]
		public DualTag(T0 first, T1 second)
		{
			this.first = first;
			this.second = second;
		}

		[DebuggerHidden]
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("");
			stringBuilder.Append(first);
			stringBuilder.Append("");
			stringBuilder.Append(second);
			stringBuilder.Append("");
			return stringBuilder.ToString();
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			// Because the type is sealed, only an instance of this exact closed type passes the
			// cast. Null or anything else returns false.
			DualTag<T0, T1> obj = value as DualTag<T0, T1>;
			if (obj == null)
			{
				return false;
			}
			return EqualityComparer<T0>.Default.Equals(first, obj.first) && EqualityComparer<T1>.Default.Equals(second, obj.second);
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			int num = -1682064599;
			// The seed is multiplied and added with each component hash in order, so the result
			// depends on which value is First. Overflow wraps silently.
			num = -1521134295 * num + EqualityComparer<T0>.Default.GetHashCode(first);
			return -1521134295 * num + EqualityComparer<T1>.Default.GetHashCode(second);
		}
	}
}
