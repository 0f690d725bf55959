/*
 * Holds two helpers for Direct3D 11 drawing: an abstract draw context that carries an element
 * model down to its subclasses, and a disposable lock that serialises use of a device context.
 */
using System;
using System.Threading;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;



abstract class BlockDrawContext : ElementDrawContextDirect3D112D
{
    readonly ElementModel _model;

    public BlockDrawContext(RenderTarget2D rt, ElementDrawMethod drawMethod, ElementModel model)
        : base(rt, drawMethod, false)
    {
        _model = model;
    }

    protected ElementModel Model
    { get { return _model; } }
}

struct DeviceContextLock : IDisposable
{
    readonly Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DeviceContext _context;
    readonly bool _lockTaken;

    internal DeviceContextLock(Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DeviceContext context)
    {
        _context = context;
        _lockTaken = false;
        // Monitor.Enter with a ref flag records whether the lock was actually acquired, and
        // Dispose exits only in that case; use it in a using block so that the exit runs.
        Monitor.Enter(_context, ref _lockTaken);
    }

    public Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DeviceContext Context
    { get { return _context; } }

    void IDisposable.Dispose()
    {
        if (_lockTaken)
            Monitor.Exit(_context);

        GC.SuppressFinalize(this);
    }
}
