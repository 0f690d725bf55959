namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// モデルが持つ、要素の型ごとの描画の資源です。描画は複数のスレッドから求めることがあります。
	/// </summary>
	public sealed class ElementTypeResourceCollection
	{
		private readonly Dictionary<Type, ElementTypeResource> items = new Dictionary<Type, ElementTypeResource>();

		internal ElementTypeResourceCollection()
		{
		}

		/// <summary>型の資源を返します。初めて求められたときに作ります。</summary>
		public T GetItem<T>() where T : ElementTypeResource, new()
		{
			lock (this.items) {
				ElementTypeResource item;
				if (!this.items.TryGetValue(typeof(T), out item)) {
					item = new T();
					this.items.Add(typeof(T), item);
				}
				return (T)item;
			}
		}

		/// <summary>指定した描画先の資源を、すべての型の資源で解放します。</summary>
		/// <param name="context">資源を解放する描画先。null ならすべて。</param>
		public void DisposeResources(ResourceDisposeContext context)
		{
			ElementTypeResource[] resources;
			lock (this.items)
				resources = this.items.Values.ToArray();
			foreach (ElementTypeResource resource in resources)
				resource.DisposeResources(context);
		}
	}
}
