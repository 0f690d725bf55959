namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Collections.Generic;
	using System.Linq;

	public sealed partial class ImageMap
	{
		/// <summary>
		/// モデルの要素 (図面、部品、記号) とそのマテリアルが使っている画像の番号を返します。
		/// </summary>
		public HashSet<uint> GetKeys()
		{
			var keys = new HashSet<uint>();
			var materials = new List<Material>();
			var blocks = this.model.ElementBlocks;
			foreach (var block in new[] { blocks.Main, blocks.Part, blocks.Symbol })
			{
				var iterator = new ElementIterator(block);
				while (iterator.SeekNext())
				{
					iterator.Operate(new GetImageKeysElementOperation(keys));
					iterator.Operate(new GetMaterial2DElementOperation(materials, false));
					iterator.Operate(new GetMaterial3DElementOperation(materials, false));
				}
			}
			keys.UnionWith(materials.Where(material => material != null).SelectMany(material => material.GetImageKeys()));
			return keys;
		}
	}
}
