/// <summary>An animation and its name as the ArenaX 3D exporter writes it.</summary>
internal sealed class AnimationLabel<T0, T1>
{
	/// <summary>The animation.</summary>
	public readonly T0 u_;

	/// <summary>The name.</summary>
	public readonly T1 v_;

	public AnimationLabel(T0 animation, T1 text)
	{
		this.u_ = animation;
		this.v_ = text;
	}
}
