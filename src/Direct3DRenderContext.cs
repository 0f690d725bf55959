/*
 * Manages one Direct3D 9 device (plain or Ex) bound to a hidden window, plus a set of
 * RenderSurface listeners that draw through it. CreateResources picks an adapter and depth-stencil
 * format, creates the device, then builds shared unit-square and unit-cube vertex buffers;
 * DestroyResources tears these down in reverse. ResetDevice and NotifyDeviceLost make every
 * registered surface drop its device objects, and ResetDevice then rebuilds them.
 * BeginRegistration and EndRegistration bracket one surface's rendering under a lock that stays
 * held between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.VisualModel;

internal sealed class Direct3DRenderContext : DeviceRenderContextBase
{
	public VertexBuffer Vector2Buffer
	{
		get
		{
			return this.vector2Buffer;
		}
	}

	public VertexBuffer Vector3Buffer
	{
		get
		{
			return this.vector3Buffer;
		}
	}

	public VertexDeclaration Vector2Declaration
	{
		get
		{
			return this.vector2Declaration;
		}
	}

	public VertexDeclaration Vector3Declaration
	{
		get
		{
			return this.vector3Declaration;
		}
	}

	/// <summary>
	/// Only vector2Buffer is checked, so the four buffer and declaration fields are treated as
	/// created and released together.
	/// </summary>
	private void CreateVertexBuffers()
	{
		if (this.vector2Buffer != null)
		{
			return;
		}
		Device direct3D9Device = this.ActiveDevice;
		Vector2[] array = new Vector2[4];
		Vector3[] array2 = new Vector3[8];
		// Fills the corners of a unit square in row order: (0,0), (1,0), (0,1), (1,1).
		for (int i = 0; i < array.Length; i += 2)
		{
			for (int j = 0; j < 2; j++)
			{
				array[i + j].X = (float)j;
				array[i + j].Y = (float)(i / 2);
			}
		}
		// Index 2*l+k makes X vary fastest, then Y, then Z, e.g. l=3,k=1 gives index 7 = (1,1,1);
		// the eight entries are the corners of a unit cube.
		for (int k = 0; k < 2; k++)
		{
			for (int l = 0; l < 4; l++)
			{
				array2[2 * l + k].X = (float)k;
				array2[2 * l + k].Y = (float)(l % 2);
				array2[2 * l + k].Z = (float)(l / 2);
			}
		}
		Usage usages = Usage.WriteOnly;
		Pool pool = Pool.Default;
		this.vector2Buffer = VertexBuffer.Create<Vector2>(direct3D9Device, array, usages, pool);
		this.vector3Buffer = VertexBuffer.Create<Vector3>(direct3D9Device, array2, usages, pool);
		// Each declaration describes a single position element at stream 0, offset 0, matching the
		// Vector2 or Vector3 layout of its buffer.
		VertexElement[] elements = new VertexElement[]
		{
			new VertexElement(0, 0, DeclarationType.Float2, DeclarationUsage.Position, 0)
		};
		VertexElement[] elements2 = new VertexElement[]
		{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationUsage.Position, 0)
		};
		this.vector2Declaration = new VertexDeclaration(direct3D9Device, elements);
		this.vector3Declaration = new VertexDeclaration(direct3D9Device, elements2);
	}

	private void ReleaseVertexBuffers()
	{
		if (this.vector2Buffer != null)
		{
			this.vector2Buffer.Dispose();
			this.vector2Buffer = null;
		}
		if (this.vector3Buffer != null)
		{
			this.vector3Buffer.Dispose();
			this.vector3Buffer = null;
		}
		if (this.vector2Declaration != null)
		{
			this.vector2Declaration.Dispose();
			this.vector2Declaration = null;
		}
		if (this.vector3Declaration != null)
		{
			this.vector3Declaration.Dispose();
			this.vector3Declaration = null;
		}
	}

	private void RestoreResources()
	{
		this.CreateVertexBuffers();
	}

	private void ReleaseResources()
	{
		this.ReleaseVertexBuffers();
	}

	/// <summary>
	/// Probes once by creating and disposing a Direct3D object, then caches the outcome; any
	/// exception counts as unavailable.
	/// </summary>
	public static bool IsDirect3D9Available
	{
		get
		{
			if (Direct3DRenderContext.direct3D9Available == null)
			{
				try
				{
					Direct3D direct3D = Direct3D.Create();
					direct3D.Dispose();
					Direct3DRenderContext.direct3D9Available = new bool?(true);
				}
				catch
				{
					Direct3DRenderContext.direct3D9Available = new bool?(false);
				}
			}
			return Direct3DRenderContext.direct3D9Available.Value;
		}
	}

	public static bool IsDirect3DExAvailable
	{
		get
		{
			if (!Direct3DRenderContext.direct3DExAvailable.HasValue)
			{
				try
				{
					using (Direct3DEx direct3DEx = Direct3DEx.Create()) { }
					Direct3DRenderContext.direct3DExAvailable = new bool?(true);
				}
				catch
				{
					Direct3DRenderContext.direct3DExAvailable = new bool?(false);
				}
			}
			return Direct3DRenderContext.direct3DExAvailable.Value;
		}
	}

	/// <summary>
	/// Built once from each adapter's identifier description and cached; if enumeration throws, an
	/// empty list is cached instead.
	/// </summary>
	public static List<string> AdapterNames
	{
		get
		{
			if (Direct3DRenderContext.adapterNames == null)
			{
				try
				{
					using (Direct3D direct3D = Direct3D.Create())
					{
						Direct3DRenderContext.adapterNames = direct3D.Adapters.Select((Adapter adapter) => adapter.GetIdentifier(false).Description).ToList<string>();
					}
				}
				catch
				{
					Direct3DRenderContext.adapterNames = new List<string>();
				}
			}
			return Direct3DRenderContext.adapterNames;
		}
	}

	public Direct3D ActiveDirect3D
	{
		get
		{
			return this.direct3D;
		}
		private set
		{
			this.direct3D = value;
		}
	}

	public Device ActiveDevice
	{
		get
		{
			return this.device;
		}
		private set
		{
			this.device = value;
		}
	}

	public DeviceEx ActiveDeviceEx
	{
		get
		{
			return this.ActiveDevice as DeviceEx;
		}
	}

	/// <summary>
	/// Holds the depth-stencil format chosen in CreateResources, not the back buffer's own format,
	/// which is fixed at X8R8G8B8.
	/// </summary>
	public Format BackBufferFormat
	{
		get
		{
			return this.depthStencilFormat;
		}
		private set
		{
			this.depthStencilFormat = value;
		}
	}

	public bool HasDevice
	{
		get
		{
			return this.ActiveDevice != null;
		}
	}

	/// <summary>
	/// The surface is tracked so that later device resets and losses reach it; UnregisterListener
	/// both untracks and disposes it.
	/// </summary>
	public RenderSurface RegisterListener(uint width, uint height, bool option)
	{
		RenderSurface renderSurface = new RenderSurface(this, width, height, option);
		this.surfaces.Add(renderSurface);
		return renderSurface;
	}

	public void UnregisterListener(RenderSurface surface)
	{
		this.surfaces.Remove(surface);
		surface.Dispose();
	}

	/// <summary>
	/// The return values of CheckDeviceState and TestCooperativeLevel are not inspected, so this
	/// returns true whenever a device exists unless the call throws, which PrepareSurface turns
	/// into false.
	/// </summary>
	public bool IsDeviceReady()
	{
		DeviceEx deviceEx = this.ActiveDeviceEx;
		if (deviceEx != null)
		{
			deviceEx.CheckDeviceState(null);
			return true;
		}
		if (this.ActiveDevice != null)
		{
			this.ActiveDevice.TestCooperativeLevel();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Default-pool resources must be released before a Direct3D 9 reset, so surfaces drop theirs
	/// first, then the shared buffers; after the reset the buffers are rebuilt before surfaces try
	/// to recreate theirs.
	/// </summary>
	public void ResetDevice()
	{
		foreach (RenderSurface renderSurface in this.surfaces)
		{
			renderSurface.ResetOnFailure();
		}
		this.ReleaseResources();
		if (this.ActiveDeviceEx == null)
		{
			this.ActiveDevice.Reset(this.presentParameters);
		}
		else
		{
			this.ActiveDeviceEx.ResetEx(this.presentParameters);
		}
		this.RestoreResources();
		foreach (RenderSurface renderSurface2 in this.surfaces)
		{
			renderSurface2.TryCreate();
		}
	}

	public void NotifyDeviceLost()
	{
		foreach (RenderSurface renderSurface in this.surfaces)
		{
			renderSurface.ResetOnFailure();
		}
	}

	/// <summary>
	/// Any exception from the readiness check or BeginRender is swallowed and reported as false, so
	/// a lost device skips the frame rather than failing the caller.
	/// </summary>
	private bool PrepareSurface(RenderSurface surface, int width, int height)
	{
		if (this.ActiveDevice != null)
		{
			try
			{
				if (!this.IsDeviceReady())
				{
					return false;
				}
				surface.BeginRender(width, height);
				return true;
			}
			catch
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Exceptions are swallowed so that EndRegistration always reaches Monitor.Exit.
	/// </summary>
	private void FinishSurface(RenderSurface surface)
	{
		try
		{
			surface.EndRender();
		}
		catch
		{
		}
	}

	/// <summary>
	/// On success the lock stays held until EndRegistration, which must then be called on the same
	/// thread; on failure the lock is released here and EndRegistration must not be called.
	/// </summary>
	public bool BeginRegistration(RenderSurface surface, int width, int height)
	{
		Monitor.Enter(this.syncRoot);
		if (!this.PrepareSurface(surface, width, height))
		{
			Monitor.Exit(this.syncRoot);
			return false;
		}
		return true;
	}

	public void EndRegistration(RenderSurface surface)
	{
		this.FinishSurface(surface);
		Monitor.Exit(this.syncRoot);
	}

	/// <summary>
	/// Releases in dependency order: buffers before the device that owns them, and the device
	/// before its window and the Direct3D object.
	/// </summary>
	public override void DestroyResources()
	{
		this.ReleaseResources();
		if (this.ActiveDevice != null)
		{
			this.ActiveDevice.Dispose();
			this.ActiveDevice = null;
		}
		if (this.nullWindow != null)
		{
			this.nullWindow.Dispose();
			this.nullWindow = null;
		}
		if (this.ActiveDirect3D != null)
		{
			this.ActiveDirect3D.Dispose();
			this.ActiveDirect3D = null;
		}
	}

	public override void CreateResources()
	{
		if (CyteNo.TrendX.VisualModel.Devices.Direct3D9.RenderTargetDirect3D9.EnablesEx)
		{
			this.ActiveDirect3D = Direct3DEx.CreateSuitable();
		}
		else
		{
			this.ActiveDirect3D = Direct3D.Create();
		}
		// An index past the adapter count, e.g. 2 when only adapters 0 and 1 exist, falls back to
		// the default adapter.
		int num = CyteNo.TrendX.VisualModel.Devices.Direct3D9.RenderTargetDirect3D9.AdapterIndex;
		Adapter defaultAdapter;
		if (num < this.ActiveDirect3D.Adapters.Count)
		{
			defaultAdapter = this.ActiveDirect3D.Adapters[num];
		}
		else
		{
			defaultAdapter = this.ActiveDirect3D.DefaultAdapter;
		}
		// Takes the first format in this preference order that the hardware pairs with both
		// X8R8G8B8 and A8R8G8B8 render targets.
		this.BackBufferFormat = (from depthStencilFormat in new Format[]
		{
			Format.D32SingleLockable,
			Format.D32,
			Format.D32Lockable,
			Format.D24SingleS8,
			Format.D24S8,
			Format.D24X4S4,
			Format.D24X8,
			Format.D16,
			Format.D16Lockable,
			Format.D15S1
		}
		where defaultAdapter.CheckDepthStencilMatch(DeviceType.Hardware, Format.X8R8G8B8, Format.X8R8G8B8, depthStencilFormat) && defaultAdapter.CheckDepthStencilMatch(DeviceType.Hardware, Format.X8R8G8B8, Format.A8R8G8B8, depthStencilFormat)
		select depthStencilFormat).FirstOrDefault<Format>();
		// With no matching format no window or device is created, so HasDevice stays false.
		if (this.BackBufferFormat == Format.Unknown)
		{
			return;
		}
		this.nullWindow = Win32Window.CreateNullWindow();
		Caps caps = defaultAdapter.GetDeviceCaps(DeviceType.Hardware);
		DeviceCaps deviceCaps = caps.DeviceCaps;
		CreateFlags createFlags = CreateFlags.FpuPreserve | CreateFlags.Multithreaded;
		// Hardware vertex processing needs hardware T&L and a MaxVertexIndex above the 16-bit
		// range; e.g. 65535 selects software processing.
		createFlags |= (((deviceCaps & DeviceCaps.HWTransformAndLight) != 0 && caps.MaxVertexIndex > 65535U) ? CreateFlags.HardwareVertexProcessing : CreateFlags.SoftwareVertexProcessing);
		if ((deviceCaps & DeviceCaps.PureDevice) != 0)
		{
			createFlags |= CreateFlags.PureDevice;
		}
		this.presentParameters = new PresentationParameters();
		this.presentParameters.IsWindowed = true;
		this.presentParameters.BackBufferFormat = Format.X8R8G8B8;
		// The device's own back buffer is a windowed 1×1 surface on the hidden window.
		this.presentParameters.BackBufferHeight = (this.presentParameters.BackBufferWidth = 1U);
		this.presentParameters.SwapEffect = SwapEffect.Discard;
		if (this.ActiveDirect3D is Direct3DEx)
		{
			this.ActiveDevice = new DeviceEx((Direct3DEx)this.ActiveDirect3D, defaultAdapter, DeviceType.Hardware, this.nullWindow, createFlags, this.presentParameters, null);
		}
		else
		{
			this.ActiveDevice = new Device(this.ActiveDirect3D, defaultAdapter, DeviceType.Hardware, this.nullWindow, createFlags, this.presentParameters);
		}
		this.RestoreResources();
	}

	private VertexBuffer vector2Buffer;

	private VertexBuffer vector3Buffer;

	private VertexDeclaration vector2Declaration;

	private VertexDeclaration vector3Declaration;

	private static bool? direct3D9Available;

	private static bool? direct3DExAvailable;

	private static List<string> adapterNames;

	/// <summary>
	/// Registered surfaces that ResetDevice and NotifyDeviceLost iterate over.
	/// </summary>
	private readonly List<RenderSurface> surfaces = new List<RenderSurface>();

	private readonly object syncRoot = new object();

	private Win32Window nullWindow;

	private PresentationParameters presentParameters;

	private Direct3D direct3D;

	private Device device;

	private Format depthStencilFormat;
}
