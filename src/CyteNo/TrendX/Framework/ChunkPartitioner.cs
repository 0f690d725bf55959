using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// Creates partitioners that hand a sequence out in chunks: each partition takes the next chunk
	/// when it has used up its last one, and chunks grow from the smallest size to the largest.
	/// </summary>
	public static class ChunkPartitioner
	{
		/// <exception cref="ArgumentNullException"><paramref name="source"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The smallest size is below 1 or above the largest.</exception>
		public static Partitioner<T> Create<T>(IEnumerable<T> source, int minChunkSize, int maxChunkSize)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (minChunkSize < 1 || maxChunkSize < minChunkSize)
				throw new ArgumentOutOfRangeException("minChunkSize");
			return new ChunkedPartitioner<T>(source, minChunkSize, maxChunkSize);
		}

		private sealed class ChunkedPartitioner<T> : Partitioner<T>
		{
			private readonly object gate = new object();
			private readonly IEnumerable<T> source;
			private readonly int maxChunkSize;
			private int chunkSize;
			private IEnumerator<T> reader;

			public ChunkedPartitioner(IEnumerable<T> source, int minChunkSize, int maxChunkSize)
			{
				this.source = source;
				this.chunkSize = minChunkSize;
				this.maxChunkSize = maxChunkSize;
			}

			public override bool SupportsDynamicPartitions
			{
				get { return true; }
			}

			public override IList<IEnumerator<T>> GetPartitions(int partitionCount)
			{
				var partitions = new List<IEnumerator<T>>(partitionCount);
				var dynamicPartitions = this.GetDynamicPartitions();
				for (int i = 0; i < partitionCount; i++)
					partitions.Add(dynamicPartitions.GetEnumerator());
				return partitions;
			}

			/// <summary>
			/// Each enumerator of the result is one partition.
			/// </summary>
			public override IEnumerable<T> GetDynamicPartitions()
			{
				while (true)
				{
					var chunk = this.TakeChunk();
					if (chunk.Count == 0)
						yield break;
					foreach (var item in chunk)
						yield return item;
				}
			}

			private List<T> TakeChunk()
			{
				lock (this.gate)
				{
					if (this.reader == null)
						this.reader = this.source.GetEnumerator();
					var chunk = new List<T>(this.chunkSize);
					while (chunk.Count < this.chunkSize && this.reader.MoveNext())
						chunk.Add(this.reader.Current);
					this.chunkSize = System.Math.Min(this.chunkSize * 2, this.maxChunkSize);
					return chunk;
				}
			}
		}
	}
}
