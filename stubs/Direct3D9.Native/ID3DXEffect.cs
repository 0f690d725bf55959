// Stands in for the native interface ID3DXEffect (d3dx9effect.h). A stand-in, not a shader
// compiler: an effect hands out a handle for each parameter and technique asked for by name or
// index, and checks the calls that set values on them; each technique has one pass; Begin, the
// pass and CommitChanges draw nothing.
using System;
using System.Collections.Generic;

internal sealed class EffectObject : NativeObject
{
	internal readonly Dictionary<string, IntPtr> Handles = new Dictionary<string, IntPtr>();
	internal IntPtr Technique;
	internal bool Begun;
	internal int Pass = -1;

	internal IntPtr Handle(string key)
	{
		IntPtr handle;
		if (!this.Handles.TryGetValue(key, out handle))
		{
			handle = new IntPtr(this.Handles.Count + 1);
			this.Handles.Add(key, handle);
		}
		return handle;
	}
}

public unsafe struct ID3DXEffect
{
	private IntPtr handle;

	private EffectObject Object
	{
		get { return NativeObject.Of<EffectObject>(this.handle); }
	}

	public uint Release()
	{
		return this.Object.Release();
	}

	public IntPtr GetParameterByName(IntPtr parent, string name)
	{
		return this.Object.Handle("parameter " + parent + "." + name);
	}

	public IntPtr GetTechniqueByName(string name)
	{
		return this.Object.Handle("technique " + name);
	}

	public IntPtr GetTechnique(uint index)
	{
		return this.Object.Handle("technique #" + index);
	}

	public int GetTechniqueDesc(IntPtr technique, out D3DXTECHNIQUE_DESC description)
	{
		description = new D3DXTECHNIQUE_DESC { Passes = 1u };
		return technique == IntPtr.Zero ? NativeObject.InvalidCall : NativeObject.Ok;
	}

	public int SetTechnique(IntPtr technique)
	{
		if (technique == IntPtr.Zero)
		{
			return NativeObject.InvalidCall;
		}
		this.Object.Technique = technique;
		return NativeObject.Ok;
	}

	public int SetValue(IntPtr parameter, void* data, uint bytes)
	{
		return parameter == IntPtr.Zero || data == null ? NativeObject.InvalidCall : NativeObject.Ok;
	}

	public int SetTexture(IntPtr parameter, IDirect3DTexture9* texture)
	{
		return parameter == IntPtr.Zero ? NativeObject.InvalidCall : NativeObject.Ok;
	}

	public int Begin(out uint passes, uint flags)
	{
		var effect = this.Object;
		passes = 0;
		if (effect.Begun || effect.Technique == IntPtr.Zero)
		{
			return NativeObject.InvalidCall;
		}
		effect.Begun = true;
		passes = 1u;
		return NativeObject.Ok;
	}

	public int BeginPass(uint pass)
	{
		var effect = this.Object;
		if (!effect.Begun || effect.Pass >= 0 || pass >= 1u)
		{
			return NativeObject.InvalidCall;
		}
		effect.Pass = (int)pass;
		return NativeObject.Ok;
	}

	public int CommitChanges()
	{
		return this.Object.Begun ? NativeObject.Ok : NativeObject.InvalidCall;
	}

	public int EndPass()
	{
		var effect = this.Object;
		if (effect.Pass < 0)
		{
			return NativeObject.InvalidCall;
		}
		effect.Pass = -1;
		return NativeObject.Ok;
	}

	public int End()
	{
		var effect = this.Object;
		if (!effect.Begun || effect.Pass >= 0)
		{
			return NativeObject.InvalidCall;
		}
		effect.Begun = false;
		return NativeObject.Ok;
	}
}
