// Stands in for the COM object model behind the native Direct3D 9 and D3DX 9 interfaces
// (IUnknown's AddRef and Release): a native interface pointer is a block of native memory that
// holds a handle to the object's kept state. A stand-in, not a device.
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal abstract unsafe class NativeObject
{
	internal const int Ok = 0;
	internal const int InvalidCall = unchecked((int)0x8876086C);
	internal const int NotAvailable = unchecked((int)0x8876086A);
	internal const int NoInterface = unchecked((int)0x80004002);

	private int references = 1;
	private IntPtr pointer;

	protected NativeObject()
	{
		this.pointer = Marshal.AllocHGlobal(IntPtr.Size);
		*(IntPtr*)this.pointer = GCHandle.ToIntPtr(GCHandle.Alloc(this));
	}

	/// <summary>
	/// The native interface pointer of this object; valid until the last Release.
	/// </summary>
	internal void* Pointer
	{
		get { return (void*)this.pointer; }
	}

	/// <summary>
	/// Finds the object behind the handle that a native interface struct holds.
	/// </summary>
	internal static T Of<T>(IntPtr handle) where T : NativeObject
	{
		return (T)GCHandle.FromIntPtr(handle).Target;
	}

	internal static T Of<T>(void* pointer) where T : NativeObject
	{
		return pointer == null ? null : Of<T>(*(IntPtr*)pointer);
	}

	internal uint AddRef()
	{
		return (uint)Interlocked.Increment(ref this.references);
	}

	internal uint Release()
	{
		var count = Interlocked.Decrement(ref this.references);
		if (count == 0)
		{
			GCHandle.FromIntPtr(*(IntPtr*)this.pointer).Free();
			Marshal.FreeHGlobal(this.pointer);
			this.pointer = IntPtr.Zero;
			this.OnFinalRelease();
		}
		return (uint)count;
	}

	/// <summary>
	/// Lets go of the objects that this one holds a reference to.
	/// </summary>
	protected virtual void OnFinalRelease()
	{
	}

	/// <summary>
	/// Keeps a reference to a new object in place of an old one, as a device does with what is
	/// bound to it.
	/// </summary>
	internal static void Exchange<T>(ref T kept, T value) where T : NativeObject
	{
		if (value != null)
		{
			value.AddRef();
		}
		if (kept != null)
		{
			kept.Release();
		}
		kept = value;
	}
}
