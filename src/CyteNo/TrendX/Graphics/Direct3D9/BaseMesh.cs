/*
 * Holds a native mesh pointer given at construction and exposes it internally; flag helpers clear
 * the bits outside a fixed mask only for DeviceEx devices, and Dispose follows the standard
 * pattern.
 */
using System;

namespace CyteNo.TrendX.Graphics.Direct3D9;

public partial class BaseMesh : System.IDisposable
{
    private unsafe ID3DXBaseMesh* dg;

    internal unsafe ID3DXBaseMesh* ComPointer => dg;

    internal unsafe BaseMesh(ID3DXBaseMesh* x)
    {
        dg = x;
    }

    public MeshFlags GetMeshFlagsEx(MeshFlags flags)
    {
        MeshFlags result = flags;
        // An exact type match is used, so a subclass of DeviceEx keeps its flags unmasked.
        if (this.Device.GetType() == typeof(DeviceEx))
        {
            result = flags & (MeshFlags)4294966751u;
        }

        return result;
    }

    public static MeshFlags GetMeshFlagsEx(Device device, MeshFlags flags)
    {
        // The static form applies the same exact-type rule to a device passed in, without needing
        // a mesh instance.
        if ((object)device.GetType() == typeof(DeviceEx))
        {
            flags = flags &(MeshFlags) 4294966751u;
        }

        return flags;
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
