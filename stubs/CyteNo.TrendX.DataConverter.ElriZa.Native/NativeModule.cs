// Stand-in for the native drawing reader and writer of the ElriZa data converter: the entry points
// that 013's Module1 reached through DllImport (element type tags, Allocate) and the element
// iterator. It parses no drawing file: a drawing opens empty, unless this process saved one under
// the same path, whose entries it hands back as they were given. Saving draws and writes nothing.
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Commands that RunCommand carries out on a native context.
/// </summary>
public enum NativeCommandKind
{
	/// <summary>Rewinds an element iterator to the first entry.</summary>
	Reset,
	/// <summary>Ends an element iterator.</summary>
	Release,
}

/// <summary>
/// A native object that takes commands (the head of every iterator).
/// </summary>
public struct NativeContext
{
	public int Drawing;
}

/// <summary>
/// Walks the entries of a drawing: the drawing and the next position.
/// </summary>
public struct NativeElementIterator
{
	public int Drawing;
	public int Position;
	public int IsReleased;
}

/// <summary>
/// A drawing: its element entries (EntrySize bytes each: depth, type, body, header) and its tables,
/// each a count and a pointer to the records.
/// </summary>
public struct AvyeData
{
	public const int EntrySize = 24;
	public int Count;
	public int Entries;
	public int Capacity;
	public int Supplement;
	public int LayerCount;
	public int Layers;
	public int LinetypeCount;
	public int Linetypes;
	public int PenWidthCount;
	public int PenWidths;
	public int PenColorCount;
	public int PenColors;
}

/// <summary>
/// Settings of a drawing that hold for all its elements: the scale, the effective area (x, y,
/// width, height), the terminal sizes of the dimension style (arrow, dot, slash, square, triangle)
/// and a fill colour that replaces the own colour of solid areas when IsFillColorFixed is set.
/// </summary>
public struct AvySupplement
{
	public double Scale;
	public double AreaX;
	public double AreaY;
	public double AreaWidth;
	public double AreaHeight;
	public double ArrowSize;
	public double DotSize;
	public double SlashSize;
	public double SquareSize;
	public double TriangleSize;
	public int IsFillColorFixed;
	public uint FillColor;
}

public static unsafe class NativeModule
{
	private static readonly byte* typeTags = (byte*)LowMemory.Allocate(64);
	private static readonly Dictionary<string, IntPtr> saved = new Dictionary<string, IntPtr>();

	public static void* Allocate(uint size) { return LowMemory.Allocate(size); }

	/// <summary>The tag that marks entries of element type <paramref name="number"/>.</summary>
	public static byte* ElementType(int number) { return typeTags + number; }

	/// <summary>
	/// The drawing at <paramref name="path"/>: the one this process saved there, else an empty
	/// drawing when the file exists, else null.
	/// </summary>
	public static AvyeData* Open(string path)
	{
		if (string.IsNullOrEmpty(path))
			return null;
		string key = Path.GetFullPath(path);
		lock (saved)
		{
			IntPtr drawing;
			if (saved.TryGetValue(key, out drawing))
				return (AvyeData*)drawing;
		}
		return File.Exists(path) ? Create() : null;
	}

	/// <summary>A new empty drawing with default settings.</summary>
	public static AvyeData* Create()
	{
		AvyeData* drawing = (AvyeData*)LowMemory.Allocate((uint)sizeof(AvyeData));
		AvySupplement* supplement = (AvySupplement*)LowMemory.Allocate((uint)sizeof(AvySupplement));
		supplement->Scale = 1.0;
		drawing->Supplement = (int)supplement;
		return drawing;
	}

	/// <summary>
	/// Appends an element: the body and the header are copied, pointers inside them are kept as
	/// they are.
	/// </summary>
	public static void AddEntry(AvyeData* drawing, void* type, void* body, uint bodySize, void* header, uint headerSize, int depth)
	{
		if (drawing->Count == drawing->Capacity)
		{
			int capacity = drawing->Capacity == 0 ? 16 : drawing->Capacity * 2;
			byte* entries = (byte*)LowMemory.Allocate((uint)(capacity * AvyeData.EntrySize));
			Buffer.MemoryCopy((void*)drawing->Entries, entries, capacity * AvyeData.EntrySize, drawing->Count * AvyeData.EntrySize);
			drawing->Entries = (int)entries;
			drawing->Capacity = capacity;
		}
		int* entry = (int*)(drawing->Entries + drawing->Count * AvyeData.EntrySize);
		byte* copy = (byte*)LowMemory.Allocate(bodySize);
		Buffer.MemoryCopy(body, copy, bodySize, bodySize);
		entry[0] = depth;
		entry[1] = (int)type;
		entry[2] = (int)copy;
		Buffer.MemoryCopy(header, entry + 3, AvyeData.EntrySize - 12, Math.Min(headerSize, AvyeData.EntrySize - 12));
		drawing->Count++;
	}

	/// <summary>Keeps the drawing for later opens of the same path; no file is written.</summary>
	public static void Save(AvyeData* drawing, string path)
	{
		lock (saved)
			saved[Path.GetFullPath(path)] = (IntPtr)drawing;
	}

	public static NativeElementIterator* CreateIterator(AvyeData* drawing)
	{
		NativeElementIterator* iterator = (NativeElementIterator*)LowMemory.Allocate((uint)sizeof(NativeElementIterator));
		iterator->Drawing = (int)drawing;
		return iterator;
	}

	/// <summary>The next entry, or null past the last one or after Release.</summary>
	public static void* Next(NativeElementIterator* iterator)
	{
		AvyeData* drawing = (AvyeData*)iterator->Drawing;
		if (iterator->IsReleased != 0 || iterator->Position >= drawing->Count)
			return null;
		return (byte*)drawing->Entries + iterator->Position++ * AvyeData.EntrySize;
	}

	public static void RunCommand(NativeContext* context, NativeCommandKind command)
	{
		NativeElementIterator* iterator = (NativeElementIterator*)context;
		switch (command)
		{
			case NativeCommandKind.Reset:
				iterator->Position = 0;
				break;
			case NativeCommandKind.Release:
				iterator->IsReleased = 1;
				break;
		}
	}
}
