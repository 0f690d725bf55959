/*
 * Creates an object from a type named by a string, first loading the assembly that holds it when
 * one is given. CreateInstance asks GetType for the type. GetType either loads the assembly
 * through LoadAssembly and looks the type up there, or, for an empty assembly string, resolves the
 * type name alone with Type.GetType. The lookups return null when the type is not found, and
 * CreateInstance then returns null without building anything.
 */
using System;
using System.Reflection;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 自動的にロードされない他のアセンブリを操作するクラス。
    /// </summary>
    internal class dcAssemblyManager
    {
        /// <summary>
        /// ロード済みアセンブリの中から、指定されたアセンブリを取得する
        /// </summary>
        /// <param name="assemblyName">アセンブリの名前([拡張子除く])</param>
        /// <returns>nullならロードされていない</returns>
        private static Assembly GetLoadedAssembly(string assemblyName)
        {
            Assembly assembly = null;
            foreach (Assembly targetAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Matching is on the simple name only, so version and culture are ignored and the
                // first loaded assembly with that name wins; with no match the method returns
                // null.
                if (assemblyName == targetAssembly.GetName().Name)
                {
                    assembly = targetAssembly;
                    break;
                }
            }
            return assembly;
        }

        /// <summary>
        /// 指定されたアセンブリをロードする
        /// </summary>
        /// <param name="codeBase">コードベース</param>
        /// <returns>失敗すればnull</returns>
        private static Assembly LoadAssembly(string codeBase)
        {
            // GetType never passes an empty string here, because it takes the Type.GetType path
            // for that case.
            if (codeBase.Length == 0)
                return null;
            var assemblyName = new AssemblyName();
            // A value without the separator from ConverterParameters.b counts as a bare file name,
            // so "X.dll" is joined to the application base directory by Path.Combine; a value with
            // it is used unchanged.
            assemblyName.CodeBase = codeBase.LastIndexOf(ConverterParameters.b(@"\", 18)) < 0
                                        ? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, codeBase)
                                        : codeBase;
            // AppDomain.Load throws when the file cannot be found or loaded, so that failure
            // surfaces as an exception rather than null.
            return AppDomain.CurrentDomain.Load(assemblyName);
        }

        /// <summary>
        /// 指定されたアセンブリから指定された型を取得する
        /// </summary>
        /// <param name="assemblyCodeBase">アセンブリのコードベース
        /// 空の場合は型の名前解決のみを試みる
        /// </param>
        /// <param name="strType">
        /// 型へのパス
        /// </param>
        /// <returns>失敗すればnull</returns>
        private static Type GetType(string assemblyCodeBase, string strType)
        {
            Type type = null;
            Assembly assembly = null;
            if (assemblyCodeBase.Length > 0)
            {
                assembly = LoadAssembly(assemblyCodeBase);
                if (assembly != null)
                    type = assembly.GetType(strType);
            }
            else
            {
                // 名前解決を試みる
                type = Type.GetType(strType);
            }
            return type;
        }

        /// <summary>
        /// 望む型のオブジェクトインスタンスを生成する
        /// </summary>
        /// <param name="strAssembly">アセンブリへのパス
        /// 				{パス区切りが含まれていなければBaseDirectoryを連結してロードを試みる}
        /// 				{空であれば型の名前解決のみを試みる}</param>
        /// <param name="strType">    文字列で表される型へのパス</param>
        /// <param name="objArgs">    コンストラクタに渡す引数の配列</param>
        /// <returns>失敗すればnull</returns>
        public static object CreateInstance(string strAssembly, string strType, object[] objArgs)
        {
            Type type = GetType(strAssembly, strType);
            var objValue = (object)null;
            if (type != null)
            {
                // A constructor is chosen to fit objArgs; when none fits, this throws instead of
                // leaving objValue null.
                objValue = Activator.CreateInstance(type, BindingFlags.CreateInstance, null, objArgs, null);
            }
            return objValue;
        }
    }
}
