/*
 * Exception that can wrap an inner cause. Its protected constructor rebuilds an instance from
 * SerializationInfo, which runtime serialization of a Serializable type needs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;

[Serializable]
class NestedModuleLoadException : Exception
{
    protected NestedModuleLoadException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext) : base (serializationInfo, streamingContext)
    { }

    public NestedModuleLoadException(string message, Exception innerException) : base(message, innerException)
    { }

    public NestedModuleLoadException(string message) : base (message)
    { }

    /// <summary>
    /// Nested exception message. 
    /// </summary>
    public const String NestedExceptionMessage = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
}
