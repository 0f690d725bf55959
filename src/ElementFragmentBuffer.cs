using System.Collections.Generic;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

/// <summary>
/// 描画を待つ Direct3D 9 の描画フラグメントの列です。列から取り除くフラグメントは資源を手放します。
/// </summary>
internal sealed class ElementFragmentBuffer
{
	private readonly List<ElementDrawFragmentDirect3D9> fragments = new List<ElementDrawFragmentDirect3D9>();

	public int Count
	{
		get { return this.fragments.Count; }
	}

	public ElementDrawFragmentDirect3D9 this[int index]
	{
		get { return this.fragments[index]; }
	}

	public void Add(ElementDrawFragmentDirect3D9 fragment)
	{
		this.fragments.Add(fragment);
	}

	/// <summary>すべてのフラグメントを順序を保って別の列の後ろへ移します。資源は保持したままです。</summary>
	public void MoveTo(ElementFragmentBuffer target)
	{
		target.fragments.AddRange(this.fragments);
		this.fragments.Clear();
	}

	/// <summary>すべてのフラグメントの資源を手放し、列を空にします。</summary>
	public void Clear()
	{
		foreach (var fragment in this.fragments)
			fragment.UnkeepResources();
		this.fragments.Clear();
	}
}
