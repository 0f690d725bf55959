using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 再描画の要求（内容と、内容ごとの範囲）を表します。
	/// </summary>
	public sealed class UpdateRenderParameter
	{
		readonly List<UpdateRenderContent> contents = new List<UpdateRenderContent>();
		readonly Dictionary<UpdateRenderContent, Rect3D?> bounds = new Dictionary<UpdateRenderContent, Rect3D?>();

		/// <summary>要求された内容を、要求された順に取得します。</summary>
		public IEnumerable<UpdateRenderContent> Contents
		{
			get { return this.contents; }
		}

		/// <summary>内容の全体の再描画を要求します。</summary>
		/// <param name="content">再描画する内容。</param>
		public void Add(UpdateRenderContent content)
		{
			this.Add(content, null);
		}

		/// <summary>内容の範囲の再描画を要求します。同じ内容が何度も要求されると範囲は結合されます。</summary>
		/// <param name="content">再描画する内容。</param>
		/// <param name="bounds">再描画する範囲（断面座標系）。<see langword="null"/> なら全体。</param>
		public void Add(UpdateRenderContent content, Rect3D? bounds)
		{
			Rect3D? current;
			if (!this.bounds.TryGetValue(content, out current))
			{
				this.contents.Add(content);
				this.bounds.Add(content, bounds);
				return;
			}

			if (current.HasValue && bounds.HasValue)
				this.bounds[content] = Rect3D.Unite(current.Value, bounds.Value);
			else
				this.bounds[content] = null;
		}

		/// <summary>別の要求をこの要求へ加えます。</summary>
		/// <param name="other">加える要求。</param>
		public void Add(UpdateRenderParameter other)
		{
			foreach (var content in other.contents)
				this.Add(content, other.bounds[content]);
		}

		/// <summary>内容が要求されているかどうかを取得します。<see cref="UpdateRenderContent.All"/> はすべての内容を含みます。</summary>
		/// <param name="content">調べる内容。</param>
		public bool Contains(UpdateRenderContent content)
		{
			return this.bounds.ContainsKey(content) || this.bounds.ContainsKey(UpdateRenderContent.All);
		}

		/// <summary>内容の再描画範囲を取得します。全体の場合と、要求されていない場合は <see langword="null"/>。</summary>
		/// <param name="content">調べる内容。</param>
		public Rect3D? GetBounds(UpdateRenderContent content)
		{
			Rect3D? result;
			if (this.bounds.TryGetValue(UpdateRenderContent.All, out result) && !result.HasValue)
				return null;
			return this.bounds.TryGetValue(content, out result) ? result : null;
		}

		/// <summary>何も要求されていないかどうかを取得します。</summary>
		public bool IsEmpty
		{
			get { return !this.contents.Any(); }
		}
	}
}
