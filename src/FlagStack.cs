/*
 * Tracks nested on/off scopes whose Push and Pop calls must be paired. IsActive is true only while
 * the stack is non-empty and holds no false entry. Current is a separate flag that Push and Pop
 * never change.
 */
using System.Collections.Generic;

internal sealed class FlagStack
{
	private readonly Stack<bool> m_items = new Stack<bool>();
	private bool m_isActive;
	private bool m_current;

	public bool HasPending
	{
		get
		{
			if (m_items.Count == 0)
				return false;
			return true;
		}
	}

	public bool IsActive
	{
		get { return m_isActive; }
	}

	public bool Current
	{
		get { return m_current; }
		set { m_current = value; }
	}

	public void Push(bool isRecording)
	{
		m_items.Push(isRecording);
		if (m_items.Count == 1)
			m_isActive = true;
		if (!isRecording)
			m_isActive = false;
	}

	public bool Pop()
	{
		bool isRecording = m_items.Pop();
		if (m_items.Count == 0)
		{
			m_isActive = false;
			return isRecording;
		}
		// Popping a false entry reactivates only if no false entry remains below it: after
		// Push(true), Push(false), Pop, IsActive is true again.
		if (!isRecording)
		{
			m_isActive = true;
			foreach (bool item in m_items)
			{
				if (!item)
				{
					m_isActive = false;
					break;
				}
			}
		}
		return isRecording;
	}
}
