// A stand-in for the Windows API Code Pack DirectX library: a renderer is not rebuilt. Objects keep
// what they were created with; drawing, presenting and state-setting calls do nothing.
namespace Microsoft.WindowsAPICodePack.DirectX
{
	using System;
	using System.Collections.Generic;

	/// <summary>The root of the library's objects under the name the callers cast to: it is released by Dispose.</summary>
	public abstract class DirectUnknown : IDisposable
	{
		public abstract void Dispose();
	}

	/// <summary>The base of every object that the library creates: it is released by Dispose.</summary>
	public abstract class DirectObject : DirectUnknown
	{
		static readonly Dictionary<IntPtr, DirectObject> shared = new Dictionary<IntPtr, DirectObject>();
		static long nextHandle = 0x1000;

		/// <summary>The object that this one is another interface of, or null.</summary>
		internal DirectObject Source { get; private set; }

		internal bool IsDisposed { get; private set; }

		/// <summary>Hands out another interface of the same object; the stand-in's interfaces share what their source keeps.</summary>
		public T QueryInterface<T>() where T : DirectObject
		{
			if (this is T same) return same;
			var result = (T)Activator.CreateInstance(typeof(T), true);
			result.Source = this.Source ?? this;
			return result;
		}

		/// <summary>A handle by which another device opens this object (see OpenSharedResource).</summary>
		internal IntPtr Share()
		{
			var root = this.Source ?? this;
			lock (shared)
			{
				foreach (var pair in shared) if (pair.Value == root) return pair.Key;
				var handle = new IntPtr(++nextHandle);
				shared.Add(handle, root);
				return handle;
			}
		}

		internal static DirectObject OpenShared(IntPtr handle)
		{
			lock (shared)
			{
				DirectObject found;
				if (!shared.TryGetValue(handle, out found)) throw new ArgumentException("No shared resource has this handle.", "handle");
				return found;
			}
		}

		public override void Dispose()
		{
			if (this.IsDisposed) return;
			this.IsDisposed = true;
			lock (shared)
			{
				foreach (var pair in shared) if (pair.Value == this) { shared.Remove(pair.Key); break; }
			}
			this.Release();
		}

		/// <summary>Frees what the object holds; most hold only managed state.</summary>
		internal virtual void Release() { }
	}
}
