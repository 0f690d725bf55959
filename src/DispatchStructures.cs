using System;
using System.Runtime.InteropServices;

/// <summary>
/// Native holder of an automation (IDispatch) object, 4 bytes: the handle of the object at +0, 0
/// when it holds none. There is no COM here: the handle is a GCHandle of the object that
/// CreateObject made.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct DispatchObject
{
	/// <summary>Makes the holder keep <paramref name="target"/>; a null target leaves it empty.</summary>
	internal static unsafe DispatchObject* Hold(DispatchObject* holder, object target)
	{
		*(int*)holder = target == null ? 0 : (int)(IntPtr)GCHandle.Alloc(target);
		return holder;
	}

	internal static unsafe object Target(DispatchObject* holder)
	{
		int handle = *(int*)holder;
		return handle == 0 ? null : ((GCHandle)(IntPtr)handle).Target;
	}

	internal static unsafe void Release(DispatchObject* holder)
	{
		int handle = *(int*)holder;
		if (handle != 0)
		{
			((GCHandle)(IntPtr)handle).Free();
			*(int*)holder = 0;
		}
	}
}

/// <summary>
/// Native automation interface pointer, laid out as DispatchObject (the object's handle at +0).
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct DispatchInterface
{
}
