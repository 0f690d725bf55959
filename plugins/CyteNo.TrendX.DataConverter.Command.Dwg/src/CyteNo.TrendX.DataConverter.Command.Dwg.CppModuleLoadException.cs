/*
 * Exception type whose three constructors forward unchanged to Exception; NestedExceptionMessage
 * is a fixed, newline-terminated text available to code that raises it.
 */
using System;
using System.Runtime.Serialization;

[global::System.Serializable]
internal class CppModuleLoadException : Exception
	{
		public const string NestedExceptionMessage = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		/// <summary>
		/// Used by serialization to rebuild the exception from stored data.
		/// </summary>
		protected CppModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public CppModuleLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public CppModuleLoadException(string message) : base(message)
		{
		}
	}
