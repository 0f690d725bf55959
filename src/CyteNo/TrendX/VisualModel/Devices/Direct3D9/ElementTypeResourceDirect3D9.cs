using CyteNo.TrendX.Graphics.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// モデルが保持し、同じ型の描画フラグメントが共有する、Direct3D 9 のデバイスに依存する資源を表します。
	/// 資源は描画のたびに <see cref="Setup"/> で、描画するデバイスに合わせて作られます。
	/// </summary>
	public abstract class ElementTypeResourceDirect3D9 : ElementTypeResource
	{
		readonly object syncRoot = new object();
		ElementDrawFragmentContextDirect3D9 context;
		Device resourceDevice;

		/// <summary>描画している描画フラグメントのコンテキストを取得します。</summary>
		protected ElementDrawFragmentContextDirect3D9 Context
		{
			get { return this.context; }
		}

		/// <summary>描画しているデバイスを取得します。</summary>
		protected Device Device
		{
			get { return this.context.Device; }
		}

		/// <summary>
		/// 描画するコンテキストを設定し、資源がまだないか、別のデバイスのものなら作り直します。
		/// </summary>
		/// <param name="context">描画に使うコンテキスト。</param>
		public void Setup(ElementDrawFragmentContextDirect3D9 context)
		{
			lock (this.syncRoot)
			{
				this.context = context;
				var device = context.Device;
				if (this.resourceDevice == device)
					return;

				this.Destroy();
				this.CreateResource();
				this.resourceDevice = device;
			}
		}

		/// <summary>派生クラスで、デバイスに依存する資源を作成します。</summary>
		protected abstract void CreateResource();

		/// <summary>派生クラスで、デバイスに依存する資源を破棄します。</summary>
		protected abstract void DestroyResource();

		void Destroy()
		{
			if (this.resourceDevice == null)
				return;
			this.resourceDevice = null;
			this.DestroyResource();
		}

		/// <summary>Direct3D 9 の描画先の資源を解放するときに、デバイスに依存する資源を破棄します。</summary>
		protected override void OnResourceDispose(ResourceDisposeContext context)
		{
			if (!ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D9)))
				return;
			lock (this.syncRoot)
				this.Destroy();
		}
	}
}
