/*
 * Serves drawing elements from one object that is both the sequence and its cursor. It buffers
 * dcElement objects in a list and drives a native iterator through NativeModule commands.
 * GetEnumerator resets and returns this same instance, so two loops over it share one position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class ElementEnumerator : IEnumerator<dcElement>, IDisposable, IEnumerable<dcElement>, IEnumerator, IEnumerable
		{
			private AvyeCommandBase command;

			private List<dcElement> elements;

			private unsafe global::NativeElementIterator* m_itr;

			private bool m_isFileDwg;

			private bool m_isATZ;

			private bool m_isFileSxf;

			private int m_elementDepth;

			private void ClearReferences()
			{
				command = null;
				elements = null;
			}

			/// <summary>
			/// The buffer is cleared before the native iterator is told to start over, so no stale
			/// elements survive a restart.
			/// </summary>
			unsafe void IEnumerator.Reset()
			{
				elements.Clear();
				global::NativeModule.RunCommand((global::NativeContext*)(void*)m_itr, global::NativeCommandKind.Reset);
            }

			object IEnumerator.Current
			{
				get
				{
					return ((IEnumerator<dcElement>)this).Current;
				}
			}

			/// <summary>
			/// Each read takes the front buffered element and removes it, so reading Current twice
			/// in one step yields two different elements. An empty buffer gives null.
			/// </summary>
			dcElement IEnumerator<dcElement>.Current
			{
				get
				{
					if (elements.Count > 0)
					{
						dcElement result = elements[0];
						elements.RemoveAt(0);
						return result;
					}
					return null;
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<dcElement>)this).GetEnumerator();
			}

			IEnumerator<dcElement> IEnumerable<dcElement>.GetEnumerator()
			{
				((IEnumerator)this).Reset();
				return this;
			}

			[HandleProcessCorruptedStateExceptions]
			protected void Dispose(bool disposing)
			{
				// The false path only drops the managed references.
				if (disposing)
				{
					ReleaseResources();
				}
				else
				{
					ClearReferences();
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
	}
}
