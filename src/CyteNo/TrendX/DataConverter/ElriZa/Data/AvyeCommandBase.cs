using System;

namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// 変換コマンドの基底クラスです。ElriZa の図面を読み書きするコマンド (Jww, Dwg, Tcd) はこのクラスから派生します。
	/// </summary>
	public abstract class AvyeCommandBase : AbstractCommand, IDisposable
	{
		private ConverterParameters parameters;

		private AvyeStorage nativeStorage;

		protected AvyeCommandBase(IProgressHelper progressHelper)
			: base(progressHelper)
		{
		}

		/// <summary>
		/// The drawing read by the last import, null before it.
		/// </summary>
		internal AvyeStorage NativeStorage
		{
			get { return this.nativeStorage; }
		}

		internal ConverterParameters Parameters
		{
			get { return this.parameters; }
		}

		/// <summary>
		/// Keeps the parameters; a conversion needs a target path and a model to read into or to
		/// write from.
		/// </summary>
		public override bool ParseParameters(ConverterParameters parametervalues)
		{
			if (parametervalues == null || parametervalues.Model == null || string.IsNullOrEmpty(parametervalues.TargetPath))
			{
				return false;
			}
			this.parameters = parametervalues;
			return true;
		}

		/// <summary>
		/// Reads the drawing at the target path; null when it can't be opened. The drawing's scale and
		/// effective area go to the parameters.
		/// </summary>
		public override unsafe ImportTools GetImportTools()
		{
			this.DestroyData();
			this.nativeStorage = AvyeStorage.Open(this.parameters.TargetPath);
			if (this.nativeStorage == null)
			{
				return null;
			}
			global::AvySupplement* supplement = this.nativeStorage.Supplement();
			this.parameters.ConvertScale = supplement->Scale;
			this.parameters.EffectiveArea2DRect = new double[] { supplement->AreaX, supplement->AreaY, supplement->AreaWidth, supplement->AreaHeight };
			return new _Import(this);
		}

		/// <summary>
		/// Writes the model's tables and the elements given to the drawing at the target path.
		/// </summary>
		public override ExportTools GetExportTools()
		{
			return new _Export(this);
		}

		/// <summary>
		/// Lets go of the drawing read last.
		/// </summary>
		protected void DestroyData()
		{
			if (this.nativeStorage != null)
			{
				this.nativeStorage.Dispose();
				this.nativeStorage = null;
			}
		}

		/// <summary>
		/// The finalizing half of the derived commands' Dispose(false): lets go of the drawing.
		/// </summary>
		protected new void Finalize()
		{
			this.DestroyData();
		}

		public abstract void Dispose();
	}
}
