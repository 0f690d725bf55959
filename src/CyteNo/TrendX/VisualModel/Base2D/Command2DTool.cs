namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 2D コマンドの共通の処理（2D の補助機能と効果の取得、図形への挿入と 3D ビューからの入力の判断）を提供します。
	/// </summary>
	/// <remarks>
	/// 図形と 3D ビューからの入力への対応は、コマンドの効果（<see cref="CommandEffect2D"/>）が既定の値を持ち、コマンドが上書きできます。
	/// </remarks>
	public sealed class Command2DTool
	{
		readonly Command command;
		bool? supportsFigureDependent;
		bool? supportsFigureIndependent;

		/// <summary>コマンドを指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="command">処理を提供するコマンド。</param>
		public Command2DTool(Command command)
		{
			this.command = command;
		}

		/// <summary>2D の補助機能を取得します。</summary>
		public CommandSupport2D Support2D
		{
			get { return this.command.GetSupport<CommandSupport2D>(); }
		}

		/// <summary>入力を受けている 2D ビューを取得します。2D ビューでない場合は <see langword="null"/>。</summary>
		public View2D View2D
		{
			get { return this.command.View as View2D; }
		}

		/// <summary>2D のモデル拡張を取得します。</summary>
		public ModelExtension2D ModelExtension2D
		{
			get { return this.command.Model.GetExtension<ModelExtension2D>(); }
		}

		/// <summary>2D の効果を取得します。</summary>
		public CommandEffect2D Effect2D
		{
			get { return this.command.Effect as CommandEffect2D; }
		}

		/// <summary>3D ビューからの入力を受け付けるかどうかを取得します。</summary>
		public bool SupportsView3DInput
		{
			get
			{
				var effect = this.Effect2D;
				return effect != null && effect.SupportsView3DInput;
			}
		}

		/// <summary>3D ビューからの入力を挿入する断面のキーを取得します。</summary>
		public uint? View3DInputSectionKey
		{
			get
			{
				var effect = this.Effect2D;
				return effect != null ? effect.View3DInputSectionKey : null;
			}
		}

		/// <summary>図形に依存した（図形の座標系の）要素を扱えるかどうかを取得または設定します。</summary>
		public bool SupportsFigureDependent
		{
			get
			{
				if (this.supportsFigureDependent.HasValue)
					return this.supportsFigureDependent.Value;
				var effect = this.Effect2D;
				return effect != null && effect.SupportsFigureDependent;
			}
			set { this.supportsFigureDependent = value; }
		}

		/// <summary>図形から独立した要素を扱えるかどうかを取得または設定します。</summary>
		public bool SupportsFigureIndependent
		{
			get
			{
				if (this.supportsFigureIndependent.HasValue)
					return this.supportsFigureIndependent.Value;
				var effect = this.Effect2D;
				return effect != null && effect.SupportsFigureIndependent;
			}
			set { this.supportsFigureIndependent = value; }
		}

		/// <summary>図形に依存した要素を扱えて、図形が選ばれているかどうかを取得します。</summary>
		public bool ActuallySupportsFigureDependent
		{
			get
			{
				if (!this.SupportsFigureDependent)
					return false;
				var support = this.Support2D;
				return support != null && support.ActiveFigureKey.HasValue;
			}
		}

		/// <summary>図形から独立した要素を扱えるかどうかを取得します。</summary>
		public bool ActuallySupportsFigureIndependent
		{
			get { return this.SupportsFigureIndependent; }
		}

		/// <summary>要素を図形に挿入するかどうか（図形が選ばれていて、図形から独立させる指定がないかどうか）を取得します。</summary>
		public bool ActuallySupportsFigure
		{
			get
			{
				if (!this.ActuallySupportsFigureDependent)
					return false;
				if (!this.ActuallySupportsFigureIndependent)
					return true;
				return !this.Support2D.InsertParameter.FigureIndependent;
			}
		}

		/// <summary>
		/// コマンドの状態を更新します。2D ビューでないビューからの入力は、対応していれば 3D 入力用の断面へ挿入します。
		/// </summary>
		public void UpdateState()
		{
			this.UpdateInputSection();
		}

		/// <summary>入力位置が変わったときに、入力を受けるビューに合わせて入力の断面を更新します。</summary>
		public void UpdatePosition()
		{
			this.UpdateInputSection();
		}

		/// <summary>図形マップが変わったメッセージで、入力の断面を更新します。</summary>
		public void ProcessMessage()
		{
			if (this.command.State.Message == CommandMessage.FigureMapChanged)
				this.UpdateInputSection();
		}

		void UpdateInputSection()
		{
			var view = this.command.View;
			if (view == null || view is View2D || !this.SupportsView3DInput)
				return;
			this.command.State.InputSection = this.View3DInputSectionKey;
		}
	}
}
