using System;

namespace CyteNo.TrendX.Framework
{
	/// <summary>
	/// Counts nested update modes: updating lasts from the first Begin to the End that matches it.
	/// </summary>
	public sealed class UpdateProcess
	{
		private int depth;

		public bool IsUpdating
		{
			get { return this.depth != 0; }
		}

		public void Begin()
		{
			this.depth++;
		}

		/// <exception cref="InvalidOperationException">No update mode is open.</exception>
		public void End()
		{
			if (this.depth == 0)
				throw new InvalidOperationException();
			this.depth--;
		}
	}
}
