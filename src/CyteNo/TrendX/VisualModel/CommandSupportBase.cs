using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// コマンドマネージャに加えて、コマンドの設定や選択された要素の情報をコマンドと UI に提供する補助機能を表します。
	/// </summary>
	public abstract class CommandSupportBase
	{
		CommandManager manager;

		/// <summary>補助機能を持つコマンドマネージャを取得します。</summary>
		public CommandManager Manager
		{
			get { return this.manager; }
		}

		/// <summary>コマンドマネージャのモデルを取得します。</summary>
		public Model Model
		{
			get { return this.manager != null ? this.manager.Model : null; }
		}

		internal void Attach(CommandManager manager)
		{
			this.manager = manager;
			this.OnManagerAttached();
		}

		/// <summary>派生クラスで、コマンドマネージャに加えられたときの処理を行います。</summary>
		protected virtual void OnManagerAttached()
		{
		}

		/// <summary>コマンドマネージャが持つ設定を取得します。</summary>
		/// <typeparam name="T">設定の型。</typeparam>
		public T GetParameter<T>() where T : CommandParameter
		{
			return this.manager.GetParameter<T>();
		}

		/// <summary>コマンドマネージャが持つ設定を型で取得します。</summary>
		/// <param name="type">設定の型（<see cref="CommandParameter"/> の派生クラス）。</param>
		public CommandParameter GetParameter(Type type)
		{
			return this.manager.GetParameter(type);
		}

		/// <summary>派生クラスで、入力に使う 2D 座標系を求めます。既定では座標系を持ちません。</summary>
		/// <param name="point">入力位置（断面座標系）。分からない場合は <see langword="null"/>。</param>
		protected virtual CoordinateSystem2D? GetActiveCoordinateSystem2D(Vector2? point)
		{
			return null;
		}

		internal CoordinateSystem2D? QueryActiveCoordinateSystem2D(Vector2? point)
		{
			return this.GetActiveCoordinateSystem2D(point);
		}
	}
}
