namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	/// <summary>
	/// 要素の種類ごとに一つあるファクトリーの基底クラスです。要素を生成し、その種類のふるまいを持ちます。
	/// ファクトリーは名前で引くことができ、文書の読み込みはこの名前から要素を生成します。
	/// </summary>
	public abstract class ElementFactory
	{
		private static readonly Dictionary<string, ElementFactory> factories = new Dictionary<string, ElementFactory>();
		private static readonly HashSet<Assembly> scannedAssemblies = new HashSet<Assembly>();

		/// <summary>
		/// ファクトリーを初期化し、名前で引けるように登録します。
		/// </summary>
		protected ElementFactory()
		{
			lock (factories) {
				factories[this.Name] = this;
			}
		}

		/// <summary>この種類の要素のふるまいを取得または設定します。</summary>
		public ElementBehavior Behavior { get; protected set; }

		/// <summary>
		/// ファクトリーの名前を取得します。文書の中で要素の種類を表します。ファクトリーの型名から
		/// 末尾の "Factory" を除いたものです。
		/// </summary>
		public virtual string Name
		{
			get
			{
				string name = this.GetType().Name;
				return name.EndsWith("Factory", StringComparison.Ordinal) ? name.Substring(0, name.Length - "Factory".Length) : name;
			}
		}

		/// <summary>この種類の要素を生成します。</summary>
		public abstract Element CreateElement();

		/// <summary>
		/// この種類の要素を選んだときに、要素ごとに設定を編集する画面の部品を作ります。既定では持ちません (null)。
		/// </summary>
		public virtual UI.CommandUI[] CreateIndividualUIs()
		{
			return null;
		}

		/// <summary>
		/// この種類の要素が共通の設定 (フォント、マテリアルなど) を編集する画面の部品を返します。既定では持ちません (null)。
		/// </summary>
		public virtual UI.GeneralElementUI[] GetGeneralUIs()
		{
			return null;
		}

		/// <summary>
		/// 名前からファクトリーを取得します。まだ登録されていなければ、読み込まれているアセンブリから
		/// 静的な Instance プロパティを持つファクトリーの型を探して登録します。
		/// </summary>
		/// <returns>見つからなければ null。</returns>
		public static ElementFactory FromName(string name)
		{
			ElementFactory factory;
			lock (factories) {
				if (factories.TryGetValue(name, out factory))
					return factory;
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				lock (scannedAssemblies) {
					if (!scannedAssemblies.Add(assembly))
						continue;
				}
				Type[] types;
				try {
					types = assembly.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (Type type in types) {
					if (type == null || type.IsAbstract || !IsFactoryType(type))
						continue;
					PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
					if (instance != null && typeof(ElementFactory).IsAssignableFrom(instance.PropertyType))
						instance.GetValue(null, null);
				}
			}
			lock (factories) {
				factories.TryGetValue(name, out factory);
			}
			return factory;
		}

		/// <summary>型が要素のファクトリーかどうかを返します。読み込めない型 (ない参照に依るもの) は除きます。</summary>
		private static bool IsFactoryType(Type type)
		{
			try {
				return typeof(ElementFactory).IsAssignableFrom(type);
			} catch (TypeLoadException) {
				return false;
			} catch (System.IO.FileNotFoundException) {
				return false;
			}
		}
	}
}
