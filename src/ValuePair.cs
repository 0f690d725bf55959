/// <summary>
/// Immutable pair of two values with value-based equality and hashing, for use in hashed
/// collections. Equals returns true only for another ValuePair with the same type arguments whose
/// first and second components each match under their default equality comparer; null or a
/// different type gives false. GetHashCode starts from the seed 1150332140 and, for each component
/// in turn, multiplies the running value by -1521134295 and adds that component's default hash.
/// Equal pairs therefore always hash alike. ToString appends both values in order, with
/// SectionElement.b text before, between and after them.
/// </summary>
internal sealed class ValuePair<T0, T1>
{
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly T0 first;
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly T1 second;
	[global::System.Diagnostics.DebuggerHidden]
	public ValuePair(T0 first, T1 second)
	{
		this.first = first;
		this.second = second;
	}
	public T0 First
	{
		get
		{
			return this.first;
		}
	}
	public T1 Second
	{
		get
		{
			return this.second;
		}
	}
	[global::System.Diagnostics.DebuggerHidden]
	public override string ToString()
	{
		global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder();
		builder.Append(global::CyteNo.TrendX.VisualModel.Elements.Standard.SectionElement.b("", 12));
		builder.Append(this.first);
		builder.Append(global::CyteNo.TrendX.VisualModel.Elements.Standard.SectionElement.b("", 12));
		builder.Append(this.second);
		builder.Append(global::CyteNo.TrendX.VisualModel.Elements.Standard.SectionElement.b("", 12));
		return builder.ToString();
	}
	[global::System.Diagnostics.DebuggerHidden]
	public override bool Equals(object obj)
	{
		ValuePair<T0, T1> tuple = obj as ValuePair<T0, T1>;
		return tuple != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.first, tuple.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.second, tuple.second);
	}
	[global::System.Diagnostics.DebuggerHidden]
	public override int GetHashCode()
	{
		int hashCode = 1150332140;
		hashCode = -1521134295 * hashCode + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first);
		hashCode = -1521134295 * hashCode + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second);
		return hashCode;
	}
}
