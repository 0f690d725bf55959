/*
 * Iterates a list of pen color entries and hands out a PenColorConverter for every entry with
 * IsCoverage set, passing over the others. The instance is its own enumerable, so GetEnumerator
 * rewinds the shared index to -1 and returns itself rather than a separate cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class PenColorEnumerator : IEnumerator<EntityConverter.IPenColorConverter>, IDisposable, IEnumerable<EntityConverter.IPenColorConverter>, IEnumerator, IEnumerable
		{
			private List<AvyePenColorInfo> pencolorInfo;

			private int num;

			public PenColorEnumerator(List<AvyePenColorInfo> pencolorInfo)
			{
				this.pencolorInfo = pencolorInfo;
				num = -1;
			}

			void IEnumerator.Reset()
			{
				num = -1;
			}

			/// <summary>
			/// With four entries flagged true, false, false, true, the first call returns at index
			/// 0, the second skips to index 3, and the third passes Count and returns false.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				while (true)
				{
					num++;
					if (num >= pencolorInfo.Count)
					{
						break;
					}
					if (pencolorInfo[num].IsCoverage)
					{
						return true;
					}
				}
				return false;
			}

			object IEnumerator.Current
			{
				get
				{
					return ((IEnumerator<EntityConverter.IPenColorConverter>)this).Current;
				}
			}

			EntityConverter.IPenColorConverter IEnumerator<EntityConverter.IPenColorConverter>.Current
			{
				get
				{
					// Each read creates a new converter for the entry at the current index. The
					// index must come from a MoveNext call that returned true, or the indexer
					// throws.
					return new PenColorConverter(pencolorInfo[num]);
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<EntityConverter.IPenColorConverter>)this).GetEnumerator();
			}

			IEnumerator<EntityConverter.IPenColorConverter> IEnumerable<EntityConverter.IPenColorConverter>.GetEnumerator()
			{
				((IEnumerator)this).Reset();
				return this;
			}

			[HandleProcessCorruptedStateExceptions]
			protected void Dispose(bool disposing)
			{
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
	}
}
