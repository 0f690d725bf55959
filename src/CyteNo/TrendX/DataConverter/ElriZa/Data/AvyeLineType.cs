/*
 * Holds one line type's name, dash segments, count and length; Number tells how many of the eight
 * preallocated Segment entries become dash values.
 */
using System;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{

    /// <summary>
	/// 線種
	/// </summary>
	public class AvyeLineType : NativeMetaObject, IDisposable
    {
		public string Name;
		public double[] Segment;
		public int Number = 0;
		public double Length = 0;

		public AvyeLineType()
		{
			Segment = new double[8];
		}

        ~AvyeLineType()
		{
			Dispose(false);
        }

		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
