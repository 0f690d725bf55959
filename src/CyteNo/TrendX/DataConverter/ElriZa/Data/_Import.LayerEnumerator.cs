/*
 * Walks a list of layers and yields a LayerConverter for each layer whose IsCoverage flag is set,
 * skipping the rest. The object is its own enumerable: GetEnumerator rewinds the index to -1 and
 * returns this, so every foreach starts again from the first layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class LayerEnumerator : IEnumerator<EntityConverter.ILayerConverter>, IDisposable, IEnumerable<EntityConverter.ILayerConverter>, IEnumerator, IEnumerable
		{
			private List<AvyeLayer> layerInfo;

			private int num;

			public LayerEnumerator(List<AvyeLayer> layerInfo)
			{
				this.layerInfo = layerInfo;
				num = -1;
			}

			void IEnumerator.Reset()
			{
				num = -1;
			}

			/// <summary>
			/// For flags false, true, false, the first call stops at index 1 and returns true. The
			/// second call runs to index 3 and returns false.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				while (true)
				{
					num++;
					if (num >= layerInfo.Count)
					{
						break;
					}
					if (layerInfo[num].IsCoverage)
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
					return ((IEnumerator<EntityConverter.ILayerConverter>)this).Current;
				}
			}

			EntityConverter.ILayerConverter IEnumerator<EntityConverter.ILayerConverter>.Current
			{
				get
				{
					// A new converter is built on every read. Before the first MoveNext the index
					// is -1, and the list indexer throws.
					return new LayerConverter(layerInfo[num]);
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<EntityConverter.ILayerConverter>)this).GetEnumerator();
			}

			IEnumerator<EntityConverter.ILayerConverter> IEnumerable<EntityConverter.ILayerConverter>.GetEnumerator()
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
