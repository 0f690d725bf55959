using System;
using System.Runtime.InteropServices;
using System.Windows;
using CyteNo.TrendX.Framework.Interop;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using SampleDescription = Microsoft.WindowsAPICodePack.DirectX.Graphics.SampleDescription;

/// <summary>
/// Wraps often used Map/Unmap code into a single place.
/// </summary>
static internal class DeviceContextExtensions {
    /// <summary>
    /// Locks the resource.
    /// </summary>
    static public IntPtr MapResource(this DeviceContext context, D3DResource resource, bool useNoOverwrite) {
        // true maps with WriteNoOverwrite, which keeps the current contents; false maps with
        // WriteDiscard, which gives fresh memory.
        var theMap = (useNoOverwrite) ? Map.WriteNoOverwrite : Map.WriteDiscard;
        var mapOptions = default(MapOptions);

        // Always maps subresource 0 and returns only the data pointer, so the row pitch is not
        // reported to callers.
        MappedSubresource mappedResource = context.Map(resource, 0, theMap, mapOptions);

        return mappedResource.Data;
    }

    /// <summary>
    /// Unlocks the resource.
    /// </summary>
    static public void UnmapResource(this DeviceContext context, D3DResource resource) {
        context.Unmap(resource, 0);
    }

    /// <summary>
    /// Copies srcPitch elements of elementSize bytes. The copy starts srcOffsetStep elements into
    /// source and lands destStep elements into destination. Example: elementSize 16, destStep 2,
    /// srcOffsetStep 1, srcPitch 3 copies 48 bytes from source byte 16 to destination byte 32.
    /// </summary>
    static private void Copy(uint elementSize, IntPtr destination, uint destStep, Object source, uint srcOffsetStep, uint srcPitch) {
        // Pinning boxes a struct argument, so the address points at the boxed copy; an array
        // argument is pinned in place.
        var sourceGchandle = GCHandle.Alloc(source, GCHandleType.Pinned);

        try {
            // These products are uint and are not range-checked, so a very large step wraps around
            // instead of throwing.
            var destinationOffset = elementSize * destStep;
            var sourceOffset = elementSize * srcOffsetStep;
            var pieceBufferSize = elementSize * srcPitch;
            var sourcePtr = sourceGchandle.AddrOfPinnedObject();
            var destPtr = destination;

            if (sourceOffset != 0)
                sourcePtr = new IntPtr(sourcePtr.ToInt64() + sourceOffset);

            if (destinationOffset != 0)
                destPtr = new IntPtr(destPtr.ToInt64() + destinationOffset);

            // Nothing here checks that the range fits the mapped resource or the source array;
            // callers must keep destStep plus srcPitch within both.
            InteropMemoryUtility.Copy(sourcePtr, destPtr, pieceBufferSize);
        }
        finally {
            sourceGchandle.Free();
        }
    }

    static private void Copy<T>(IntPtr destination, uint destStep, T source) where T : struct {
        {
            // Uses the marshalled size, which can differ from the managed size for structs with
            // layout or marshalling attributes.
            var sourcePieceBufferSize = (uint)Marshal.SizeOf(typeof(T));

            Copy(sourcePieceBufferSize, destination, destStep, source, 0, 1);
        }
    }

    static private void Copy<T>(IntPtr destination, uint destStep, T[] source, uint srcOffsetStep, uint srcPitch) where T : struct {
        {
            var sourcePieceBufferSize = (uint)Marshal.SizeOf(typeof(T));

            Copy(sourcePieceBufferSize, destination, destStep, source, srcOffsetStep, srcPitch);
        }
    }

    /// <summary>
    /// Updates the resource in one operation. Not to be used to update the same resource multiple times per frame - memory is not discarded.
    /// </summary>
    static public void UpdateResource<T>(this DeviceContext context, D3DResource resource, uint destStep, T source, bool useNoOverwrite) where T : struct {
        {
            var destination = context.MapResource(resource, useNoOverwrite);
            try {
                Copy(destination, destStep, source);
            }
            finally {
                // Unmap runs even when the copy throws, so the resource is never left mapped.
                context.UnmapResource(resource);
            }

            return;
        }
    }

    /// <summary>
    /// Updates the resource in one operation. Not to be used to update the same resource multiple times per frame - memory is not discarded.
    /// </summary>
    static public void UpdateResource<T>(this DeviceContext context, D3DResource resource, uint destStep, T[] source, uint srcOffsetStep, uint srcPitch, bool useNoOverwrite) where T : struct {
        var destination = context.MapResource(resource, useNoOverwrite);
        try {
            {
                Copy(destination, destStep, source, srcOffsetStep, srcPitch);
            }
        }
        finally {
            context.UnmapResource(resource);
        }
    }

    /// <summary>
    /// Updates the resource in one operation. Not to be used to update the same resource multiple times per frame - memory is not discarded.
    /// </summary>
    static public void UpdateResource<T>(this DeviceContext context, D3DResource resource, T source, bool useNoOverwrite) where T : struct {
        {
            UpdateResource(context, resource, 0, source, useNoOverwrite);
        }
    }

    /// <summary>
    /// Updates the resource in one operation. Not to be used to update the same resource multiple times per frame - memory is not discarded.
    /// </summary>
    static public void UpdateResource<T>(this DeviceContext context, D3DResource resource, uint destStep, T[] source, bool useNoOverwrite) where T : struct {
        {
            // Copies the whole array, starting at element destStep of the resource.
            UpdateResource(context, resource, destStep, source, 0, (uint)source.Length, useNoOverwrite);
        }
    }

    /// <summary>
    /// Updates the resource in one operation. Not to be used to update the same resource multiple times per frame - memory is not discarded.
    /// </summary>
    static public void UpdateResource<T>(this DeviceContext context, D3DResource resource, T[] source, uint srcOffsetStep, uint srcPitch, bool useNoOverwrite) where T : struct {
        UpdateResource(context, resource, 0, source, srcOffsetStep, srcPitch, useNoOverwrite);
    }

    /// <summary>
    /// Updates the resource in one operation. Not to be used to update the same resource multiple times per frame - memory is not discarded.
    /// </summary>
    static public void UpdateResource<T>(this DeviceContext context, D3DResource resource, T[] source, bool useNoOverwrite) where T : struct {
        {
            UpdateResource(context, resource, 0, source, 0, (uint)source.Length, useNoOverwrite);
        }
    }
}
