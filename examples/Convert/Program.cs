using System;
using CyteNo.TrendX.DataConverter.Executioner;

namespace CyteNo.TrendX.Examples.Convert
{
	/// <summary>
	/// Converts a drawing (.jww, .dwg, .ecd/.rcd/.tcd, .avy) with an optional attribute file into an
	/// ArenaX 2D file, and prints the result code and the error strings.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("usage: Convert.exe input-drawing [attribute-file] output-file");
				return 1;
			}
			var configuration = new ConverterConfiguration
			{
				InputFilePath = args[0],
				ConvertAttributePath = args.Length > 2 ? args[1] : "",
				OutputDataPath = args[args.Length - 1],
			};
			string readError = "", imageError = "", exportError = "";
			int result = ConverterExecutioner.Execute(configuration, ref readError, ref imageError, ref exportError);
			Console.WriteLine("result: " + result);
			Console.WriteLine("read error: " + readError);
			Console.WriteLine("image error: " + imageError);
			Console.WriteLine("export error: " + exportError);
			return result == ConverterExecuteErrorInfo.NOERROR ? 0 : 2;
		}
	}
}
