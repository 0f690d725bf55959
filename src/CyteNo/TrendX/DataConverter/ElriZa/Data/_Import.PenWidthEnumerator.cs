/*
 * Traverses a list of pen width entries and produces a PenWidthConverter for each entry marked
 * IsCoverage, skipping unmarked ones. Since GetEnumerator resets and returns the same object,
 * sequence and cursor share one index, and every foreach restarts it at -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class PenWidthEnumerator : IEnumerator<EntityConverter.IPenWidthConverter>, IDisposable, IEnumerable<EntityConverter.IPenWidthConverter>, IEnumerator, IEnumerable
		{
			private List<AvyePenWidthInfo> penwidthInfo;

			private int num;

			public PenWidthEnumerator(List<AvyePenWidthInfo> penwidthInfo)
			{
				this.penwidthInfo = penwidthInfo;
				num = -1;
			}

			void IEnumerator.Reset()
			{
				num = -1;
			}

			/// <summary>
			/// Each pass increments first, so the first call starts at index 0. For an empty list,
			/// the index becomes 0, reaches Count, and the call returns false.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				while (true)
				{
					num++;
					if (num >= penwidthInfo.Count)
					{
						break;
					}
					if (penwidthInfo[num].IsCoverage)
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
					return ((IEnumerator<EntityConverter.IPenWidthConverter>)this).Current;
				}
			}

			EntityConverter.IPenWidthConverter IEnumerator<EntityConverter.IPenWidthConverter>.Current
			{
				get
				{
					// The converter is rebuilt on each read. A read at index -1 or at Count throws
					// from the list indexer.
					return new PenWidthConverter(penwidthInfo[num]);
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<EntityConverter.IPenWidthConverter>)this).GetEnumerator();
			}

			IEnumerator<EntityConverter.IPenWidthConverter> IEnumerable<EntityConverter.IPenWidthConverter>.GetEnumerator()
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
