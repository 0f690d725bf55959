/*
 * Connects a command's native storage to EntityConverter. Open converts the storage's layers, line
 * types, pen widths and pen colors, in that order, using the command's parameters. Elements hands
 * out an element enumerator, and Close disposes it. The command is stored by the constructor and
 * read again on each call, so it must stay set until Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	[Obfuscation]
	internal sealed partial class _Import : ImportTools
	{
		private AvyeCommandBase command;

		private ElementEnumerator elementEnumrator;

		public _Import(AvyeCommandBase command)
		{
			this.command = command;
			elementEnumrator = null;
		}

		private void ClearReferences()
		{
			command = null;
			elementEnumrator = null;
		}

		bool ImportTools.Open()
		{
			ConverterParameters parameters;
			AvyeStorage nativeStorage = command.NativeStorage;
			parameters = command.Parameters;
			// Each table is wrapped in its own enumerator, which passes on only entries flagged
			// IsCoverage.
			EntityConverter.ConvertLayer(new LayerEnumerator(nativeStorage.Layers), parameters);
			EntityConverter.ConvertLinetype(new LinetypeEnumerator(nativeStorage.Linetypes), parameters);
			EntityConverter.ConvertPenWidth(new PenWidthEnumerator(nativeStorage.PenWidths), parameters);
			EntityConverter.ConvertPenColor(new PenColorEnumerator(nativeStorage.PenColors), parameters);
			return true;
		}

		bool ImportTools.Close()
		{
			ElementEnumerator elementEnumerator = this.elementEnumrator;
			if (elementEnumerator != null)
			{
				((IDisposable)elementEnumerator).Dispose();
				this.elementEnumrator = null;
			}
			return true;
		}

		IEnumerable<dcElement> ImportTools.Elements()
		{
			ElementEnumerator elementEnumerator = new ElementEnumerator(command);
			// Only the most recent enumerator is kept, so Close and Dispose release the one from
			// the latest Elements call.
			this.elementEnumrator = elementEnumerator;
			return elementEnumerator;
		}

		[HandleProcessCorruptedStateExceptions]
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				ElementEnumerator elementEnumerator = this.elementEnumrator;
				if (elementEnumerator != null)
				{
					((IDisposable)elementEnumerator).Dispose();
				}
				command = null;
				this.elementEnumrator = null;
			}
			else
			{
				// The false path only drops the references without disposing the enumerator.
				ClearReferences();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
