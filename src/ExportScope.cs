using System;
using System.IO;

/// <summary>
/// Scratch bytes of the ArenaX 3D exporter for one export: a value is laid out as bytes that the caller
/// may change, and read back as a value.
/// </summary>
internal sealed class ExportScope : IDisposable
{
	private readonly MemoryStream stream = new MemoryStream(8);
	private readonly BinaryWriter writer;
	private readonly BinaryReader reader;

	public ExportScope()
	{
		this.writer = new BinaryWriter(this.stream);
		this.reader = new BinaryReader(this.stream);
	}

	/// <summary>The bytes of a value; changes made to the array are seen by the next <see cref="ReadSingle"/>.</summary>
	public byte[] GetBytes(float value)
	{
		this.stream.Position = 0;
		this.writer.Write(value);
		this.writer.Flush();
		return this.stream.GetBuffer();
	}

	/// <summary>The value of the bytes handed out last.</summary>
	public float ReadSingle()
	{
		this.stream.Position = 0;
		return this.reader.ReadSingle();
	}

	public void Dispose()
	{
		this.reader.Dispose();
		this.writer.Dispose();
	}
}
