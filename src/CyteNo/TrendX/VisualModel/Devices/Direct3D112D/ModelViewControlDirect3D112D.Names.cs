using System;
using CyteNo.TrendX.Graphics.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	partial class ModelViewControlDirect3D112D
	{
		/// <summary>
		/// 隠された文字列を元に戻すための呼び出しです。文字列は解読せず、与えられたものをそのまま返します。
		/// </summary>
		/// <param name="text">文字列。</param>
		/// <param name="key">文字列を隠したときの鍵。</param>
		internal static string ConvertCharacters(string text, int key)
		{
			return text;
		}

		/// <summary>エフェクトの種類と、それを使う型から、埋め込まれたエフェクトの資源の名前を求めます。</summary>
		/// <param name="type">エフェクトを使う型。</param>
		/// <param name="prefix">エフェクトの種類。</param>
		internal static string GetFullEffectFileName(Type type, EffectTypePrefix prefix)
		{
			return "Effects." + prefix + "." + type.Name + ".fxo";
		}

		/// <summary>頂点の要素のセマンティクス名です。</summary>
		internal static class VertexAttributeNames
		{
			/// <summary>文字のテクスチャを置く位置。</summary>
			public const string TextPosition = "POSITION";

			/// <summary>文字のテクスチャの座標。</summary>
			public const string TextCoordinate = "TEXCOORD";
		}

		/// <summary>エフェクトの定数とテクスチャの変数の名前です。</summary>
		internal sealed class EffectConstantNames
		{
			/// <summary>名前の集まりです。</summary>
			public static readonly EffectConstantNames _ = new EffectConstantNames();

			private EffectConstantNames()
			{
			}

			/// <summary>スプライトのエフェクトの名前を取得します。</summary>
			public SpriteEffectNames SpriteEffect
			{
				get { return SpriteEffectNames.Instance; }
			}

			/// <summary>スプライトのエフェクトの名前です。</summary>
			internal sealed class SpriteEffectNames
			{
				internal static readonly SpriteEffectNames Instance = new SpriteEffectNames();

				/// <summary>共通の定数バッファの名前。</summary>
				public string ConstantData
				{
					get { return typeof(ElementDrawFragmentContextDirect3D112D.CommonParameter).Name; }
				}

				/// <summary>文字のテクスチャの変数の名前。</summary>
				public string SpriteTexture
				{
					get { return "SpriteTexture"; }
				}
			}
		}
	}
}
