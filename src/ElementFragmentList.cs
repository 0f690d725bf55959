/*
 * Ordered list of draw fragments plus an optional accumulated offset. Add stores a fragment only
 * if its KeepResources returns true, and ReleaseAll calls UnkeepResources on each one before
 * clearing. TransferTo moves fragments to another list without releasing them, so the target takes
 * over their resources. The offset stays null until AddOffset is first called.
 */
using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

internal sealed class ElementFragmentList : IEnumerable<ElementDrawFragmentGdi2D>
{
	#region ■メンバ

	private readonly List<ElementDrawFragmentGdi2D> m_Fragments = new List<ElementDrawFragmentGdi2D>();

	private Vector2? m_Offset;

	#endregion // ■メンバ
	#region ■メソッド

	public int Count
	{
		get
		{
			return m_Fragments.Count;
		}
	}

	public ElementDrawFragmentGdi2D this[int index]
	{
		get
		{
			return m_Fragments[index];
		}
	}

	public void ReleaseAll()
	{
		foreach (var fragment in m_Fragments)
		{
			fragment.UnkeepResources();
		}
		m_Fragments.Clear();
	}

	public void TransferTo(ElementFragmentList target)
	{
		// Appended after the target's existing fragments, keeping draw order.
		target.m_Fragments.AddRange(this.m_Fragments);
		this.m_Fragments.Clear();
	}

	public void Add(ElementDrawFragmentGdi2D fragment)
	{
		if (!fragment.KeepResources())
		{
			return;
		}

		m_Fragments.Add(fragment);
	}

	#endregion // ■メソッド
	#region ☆環境

	public bool HasOffset
	{
		get
		{
			return m_Offset.HasValue;
		}
	}

	public void AddOffset(Vector2 offset)
	{
		if (!m_Offset.HasValue)
		{
			m_Offset = offset;
			return;
		}
		// Offsets sum: adding (1,2) then (3,4) gives (4,6).
		m_Offset = m_Offset.Value + offset;
	}

	public Vector2? TakeOffset()
	{
		var offset = m_Offset;
		// Reset so an accumulated offset is consumed only once.
		m_Offset = null;
		return offset;
	}

	#endregion // ☆環境
	#region IEnumerable<Fragment> メンバ

	System.Collections.Generic.IEnumerator<ElementDrawFragmentGdi2D> System.Collections.Generic.IEnumerable<ElementDrawFragmentGdi2D>.GetEnumerator()
	{
		return m_Fragments.GetEnumerator();
	}

	#endregion

	#region IEnumerable メンバ

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return ((IEnumerable<ElementDrawFragmentGdi2D>)this).GetEnumerator();
	}

	#endregion
}
