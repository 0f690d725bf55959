namespace XamlGeneratedNamespace
{
	using System;
	using System.Globalization;
	using System.Reflection;
	using System.Windows.Markup;

	/// <summary>
	/// The helper that WPF's markup compiler writes for XAML that names internal types. It is held
	/// here once, since the project's files also call <see cref="DecodeString"/>.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class GeneratedInternalTypeHelper : InternalTypeHelper
	{
		/// <summary>
		/// Hands back the text it was given: the project's hidden strings are not decoded.
		/// </summary>
		public static string DecodeString(string text, int key)
		{
			return text;
		}

		/// <summary>
		/// Hands back the name it was given: the project's hidden strings are not decoded.
		/// </summary>
		public static string Get(string name, int key)
		{
			return name;
		}

		protected override object CreateInstance(Type type, CultureInfo culture)
		{
			return Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance, null, null, culture);
		}

		protected override object GetPropertyValue(PropertyInfo propertyInfo, object target, CultureInfo culture)
		{
			return propertyInfo.GetValue(target, BindingFlags.Default, null, null, culture);
		}

		protected override void SetPropertyValue(PropertyInfo propertyInfo, object target, object value, CultureInfo culture)
		{
			propertyInfo.SetValue(target, value, BindingFlags.Default, null, null, culture);
		}

		protected override Delegate CreateDelegate(Type delegateType, object target, string handler)
		{
			return (Delegate)target.GetType().InvokeMember("_CreateDelegate", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, target, new object[] { delegateType, handler }, null);
		}

		protected override void AddEventHandler(EventInfo eventInfo, object target, Delegate handler)
		{
			eventInfo.AddEventHandler(target, handler);
		}
	}
}
