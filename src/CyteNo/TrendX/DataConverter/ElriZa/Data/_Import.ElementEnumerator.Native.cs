using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	internal sealed partial class _Import
	{
		private sealed partial class ElementEnumerator
		{
			/// <summary>
			/// The element converter that Module1.CollectElement works on (layout: ᩃ).
			/// </summary>
			private unsafe ᩃ* converter;

			/// <summary>
			/// Prepares the converter for the drawing of the command: the parameters and the element
			/// list are reached through handles kept in it, the dimension style and the fixed fill
			/// colour come from the drawing, and meta elements (groups, figures) are skipped when the
			/// parameters ignore them.
			/// </summary>
			public unsafe ElementEnumerator(AvyeCommandBase command)
			{
				this.command = command;
				elements = new List<dcElement>();
				AvyeStorage storage = command.NativeStorage;
				m_itr = global::NativeModule.CreateIterator(storage.Data());
				converter = (ᩃ*)Module1.Allocate((uint)sizeof(ᩃ));
				byte* bytes = (byte*)converter;
				Module1.CreateParametersRoot((aj.ᜀ*)(bytes + 12), command.Parameters);
				*(int*)(bytes + 52) = (int)(IntPtr)GCHandle.Alloc(elements);
				global::AvySupplement* supplement = storage.Supplement();
				double* style = (double*)(bytes + 62);
				style[1] = supplement->ArrowSize;
				style[2] = supplement->DotSize;
				style[3] = supplement->SlashSize;
				style[4] = supplement->SquareSize;
				style[5] = supplement->TriangleSize;
				bytes[28] = supplement->IsFillColorFixed != 0 ? (byte)1 : (byte)0;
				*(uint*)(bytes + 32) = supplement->FillColor;
				bytes[60] = command.Parameters.IsMetaElementIgnored ? (byte)1 : (byte)0;
			}

			/// <summary>
			/// Converts native entries until one gives an element; false when the drawing has no
			/// more entries.
			/// </summary>
			unsafe bool IEnumerator.MoveNext()
			{
				byte* bytes = (byte*)converter;
				while (elements.Count == 0)
				{
					byte* entry = (byte*)global::NativeModule.Next(m_itr);
					if (entry == null)
					{
						return false;
					}
					// The entry's depth and header become the converter's for this element.
					*(int*)(bytes + 56) = *(int*)entry;
					Buffer.MemoryCopy(entry + 12, bytes + 38, 12, 12);
					Module1.CollectElement(converter, (bs.ᜀ*)entry);
				}
				return true;
			}

			private unsafe void ReleaseResources()
			{
				if (converter != null)
				{
					Module1.ReleaseParameters((aj.ᜀ*)((byte*)converter + 12));
					Module1.FreeElementList((bt*)((byte*)converter + 52));
					global::NativeModule.RunCommand((global::NativeContext*)(void*)m_itr, global::NativeCommandKind.Release);
					converter = null;
				}
				ClearReferences();
			}
		}
	}
}
