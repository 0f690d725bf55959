using System;
using System.Runtime.Serialization;

#region ConstructorNotFoundException

/// <summary>
/// The exception that is thrown when a further exception occurs after the primary
/// exception that caused a C++ module to fail to load.
/// </summary>
[Serializable]
internal class ConstructorNotFoundException : Exception
{
  /// <summary>
  /// No constructor applies this text by default, so callers must pass it in as the message. It
  /// ends with a newline, so any text appended after it starts on a new line. Because it is const,
  /// its value is copied into calling assemblies when they compile.
  /// </summary>
  public const String MESSAGE = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

  /// <summary>
  /// Initializes a new instance of the ConstructorNotFoundException class with serialized data. 
  /// </summary>
  protected ConstructorNotFoundException( SerializationInfo info, StreamingContext context ) : base( info, context )
  {
  }

  /// <summary>
  /// Initializes a new instance of the ConstructorNotFoundException class with a specified error message 
  /// and a reference to the inner exception that is the cause of this exception.
  /// </summary>
  /// <param name="message">The error message that explains the reason for the exception.</param>
  /// <param name="innerException">The exception that is the cause of the current exception.</param>
  public ConstructorNotFoundException( String message, Exception innerException ) : 
    base( message, innerException )
  {
  }
      
  /// <summary>
  /// Initializes a new instance of the ConstructorNotFoundException class with a specified error message.
  /// </summary>
  /// <param name="message">The error message that explains the reason for the exception.</param>
  public ConstructorNotFoundException( String message ) : 
    base( message )
  {
  }
}
#endregion // ConstructorNotFoundException
