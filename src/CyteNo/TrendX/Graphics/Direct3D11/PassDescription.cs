namespace CyteNo.TrendX.Graphics.Direct3D11
{
	using System;

	/// <summary>パスの入力シグネチャです。</summary>
	public struct PassDescription
	{
		internal PassDescription(IntPtr inputSignature, uint inputSignatureSize)
		{
			this.IAInputSignature = inputSignature;
			this.IAInputSignatureSize = inputSignatureSize;
		}

		public IntPtr IAInputSignature { get; private set; }

		public uint IAInputSignatureSize { get; private set; }
	}
}
