using System;
using System.Collections.Generic;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// Direct3D 11 と Direct2D で描画する描画先の基底を表します。すべての描画先がデバイスのコンテキストを共有します。
	/// </summary>
	public abstract class RenderTargetDirect3D112D : RenderTarget2D
	{
		private static readonly List<WeakReference> targets = new List<WeakReference>();

		/// <summary>既定のデバイス解像度で、新しい描画先を初期化します。</summary>
		protected RenderTargetDirect3D112D()
		{
			Register(this);
		}

		/// <summary>デバイス解像度を指定して、新しい描画先を初期化します。</summary>
		/// <param name="deviceResolution">デバイス解像度。</param>
		protected RenderTargetDirect3D112D(double deviceResolution)
			: base(deviceResolution)
		{
			Register(this);
		}

		/// <summary>Direct3D 11 の描画先が共有するデバイスのコンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return GetContext<DeviceRenderContext>(); }
		}

		/// <summary>
		/// デバイスのコンテキストが新しいデバイスを作り始めたことを受け取ります。それまでのデバイスで作った資源は使えなくなるので、描画先はそれを解放します。
		/// </summary>
		/// <param name="context">デバイスのコンテキスト。</param>
		internal static void AttachContext(DeviceRenderContext context)
		{
			foreach (RenderTargetDirect3D112D target in LiveTargets())
				target.OnDeviceChanged(context);
		}

		/// <summary>
		/// デバイスのコンテキストがデバイスを捨てたことを受け取ります。描画先は、そのデバイスで作った資源を解放します。
		/// </summary>
		/// <param name="context">デバイスのコンテキスト。</param>
		internal static void DetachContext(DeviceRenderContext context)
		{
			foreach (RenderTargetDirect3D112D target in LiveTargets())
				target.OnDeviceChanged(context);
		}

		/// <summary>派生クラスで、デバイスが作り直されるときに、前のデバイスで作った資源を解放します。</summary>
		/// <param name="context">デバイスのコンテキスト。</param>
		protected virtual void OnDeviceChanged(DeviceRenderContext context)
		{
		}

		private static void Register(RenderTargetDirect3D112D target)
		{
			lock (targets)
			{
				targets.RemoveAll(reference => !reference.IsAlive);
				targets.Add(new WeakReference(target));
			}
		}

		private static List<RenderTargetDirect3D112D> LiveTargets()
		{
			var live = new List<RenderTargetDirect3D112D>();
			lock (targets)
			{
				foreach (WeakReference reference in targets)
				{
					var target = reference.Target as RenderTargetDirect3D112D;
					if (target != null && !target.IsDisposed)
						live.Add(target);
				}
			}

			return live;
		}
	}
}
