using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel;
using Xunit;

namespace CyteNo.TrendX.Tests.Devices
{
	public class DeviceResourceTests
	{
		// A key like the devices' dash keys: equal by IEquatable only, no GetHashCode override.
		sealed class ArrayKey : IEquatable<ArrayKey>
		{
			public readonly float[] Values;
			public ArrayKey(params float[] values) { this.Values = values; }
			public bool Equals(ArrayKey other) { return this.Values.SequenceEqual(other.Values); }
		}

		// A cached value that gives its slot back when it is disposed, as the dash textures do.
		sealed class SlotValue : ResourceCacherValue
		{
			readonly Queue<int> freeSlots;
			public readonly int Slot;
			public SlotValue(Queue<int> freeSlots) { this.freeSlots = freeSlots; this.Slot = freeSlots.Dequeue(); }
			protected override void Dispose(bool disposing) { this.freeSlots.Enqueue(this.Slot); }
		}

		sealed class CountingImage : DeviceImage
		{
			public int Disposed;
			protected override void Dispose(bool disposing) { this.Disposed++; }
		}

		[Fact]
		public void CacherKeepsRecentValuesAndFreesTheLeastRecentlyUsedBeforeCreating()
		{
			var slots = new Queue<int>(new[] { 1, 2 });
			var cacher = new ResourceCacher<ArrayKey, SlotValue>(2, key => new SlotValue(slots));

			var a = cacher.GetValue(new ArrayKey(4, 2));
			var b = cacher.GetValue(new ArrayKey(1, 1));
			Assert.Same(a, cacher.GetValue(new ArrayKey(4, 2)));

			// b is the least recently used: its slot is freed and handed to the new value.
			var c = cacher.GetValue(new ArrayKey(3));
			Assert.Equal(b.Slot, c.Slot);
			Assert.Same(a, cacher.GetValue(new ArrayKey(4, 2)));
			Assert.NotSame(b, cacher.GetValue(new ArrayKey(1, 1), key => new SlotValue(slots)));

			cacher.Dispose();
			Assert.Equal(2, slots.Count);
		}

		[Fact]
		public void ImageResourceIsDisposedWhenTheLastKeepIsReleased()
		{
			var image = new CountingImage();
			var resource = new DeviceImageResource<CountingImage>(image);
			resource.Keep();
			Assert.True(resource.Keep());

			resource.Unkeep();
			Assert.Same(image, resource.Image);
			Assert.Equal(0, image.Disposed);

			resource.Unkeep();
			Assert.Equal(1, image.Disposed);
			Assert.Null(resource.Image);
			Assert.False(resource.Keep());
		}

		[Fact]
		public void IntervalCheckerTriggersOncePerInterval()
		{
			var checker = new IntervalTimeChecker(50);
			Assert.False(checker.Triggers());
			System.Threading.Thread.Sleep(60);
			Assert.True(checker.Triggers());
			Assert.False(checker.Triggers());
		}
	}
}
