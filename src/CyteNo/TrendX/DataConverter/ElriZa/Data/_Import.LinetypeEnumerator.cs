/*
 * Steps through a list of line types and yields a LinetypeConverter only for entries whose
 * IsCoverage flag is true. Because GetEnumerator calls Reset and returns this instance, the
 * sequence and the cursor share one index, and each new loop rewinds it to -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class LinetypeEnumerator : IEnumerator<EntityConverter.ILinetypeConverter>, IDisposable, IEnumerable<EntityConverter.ILinetypeConverter>, IEnumerator, IEnumerable
		{
			private List<AvyeLineType> lineTypeInfo;

			private int num;

			public LinetypeEnumerator(List<AvyeLineType> lineTypeInfo)
			{
				this.lineTypeInfo = lineTypeInfo;
				num = -1;
			}

			void IEnumerator.Reset()
			{
				num = -1;
			}

			/// <summary>
			/// Each call first increments, then skips uncovered entries. Once the index reaches
			/// Count, the call returns false, and later calls keep returning false.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				while (true)
				{
					num++;
					if (num >= lineTypeInfo.Count)
					{
						break;
					}
					if (lineTypeInfo[num].IsCoverage)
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
					return ((IEnumerator<EntityConverter.ILinetypeConverter>)this).Current;
				}
			}

			EntityConverter.ILinetypeConverter IEnumerator<EntityConverter.ILinetypeConverter>.Current
			{
				get
				{
					// Every read wraps the current entry in a fresh converter. Reading before
					// MoveNext, or after it has returned false, indexes out of range and throws.
					return new LinetypeConverter(lineTypeInfo[num]);
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<EntityConverter.ILinetypeConverter>)this).GetEnumerator();
			}

			IEnumerator<EntityConverter.ILinetypeConverter> IEnumerable<EntityConverter.ILinetypeConverter>.GetEnumerator()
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
