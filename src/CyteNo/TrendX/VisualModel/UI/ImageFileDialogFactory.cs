/*
 * Creates open and save dialogs for image files and picks each dialog's starting folder by falling
 * back from an explicit folder, to a remembered last folder, to the user's Pictures folder. The
 * remembered folder is one static value shared by every caller, and it changes only through the
 * CurrentDirectory setter or SetCurrentDirectory. So a caller must pass the closed dialog to
 * SetCurrentDirectory for later dialogs to start where the user left off. Save dialogs first try
 * the folder of a given default file path before using that fallback chain.
 */
using System;
using System.IO;

using CyteNo.TrendX.Controls;



namespace CyteNo.TrendX.VisualModel.UI

{

	/// <summary>

	/// ファイルダイアログのファクトリメソッドを提供します

	/// </summary>

	public static class ImageFileDialogFactory

	{

		/// <summary>
		/// Backing store for CurrentDirectory; it stays null until something assigns it.
		/// </summary>
		static string _defaultCurrent;



		/// <summary>
		/// With a null argument and CurrentDirectory set to "C:\img", this returns "C:\img"; if
		/// both are null or empty, it returns the Pictures folder.
		/// </summary>
		static string GetDefaultDirectory(string initialDirectory)

		{

			if (!string.IsNullOrEmpty(initialDirectory))

				return initialDirectory;

			if (!string.IsNullOrEmpty(CurrentDirectory))

				return CurrentDirectory;



			return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

		}



		/// <summary>

		/// 最後に開いたフォルダのパスを取得または設定します

		/// </summary>

		public static string CurrentDirectory

		{

			get { return _defaultCurrent; }

			set { _defaultCurrent = value; }

		}



		/// <summary>

		/// OpenFileDialogを作成します

		/// </summary>

		/// <param name="initialDirectory">表示するフォルダ</param>

		/// <returns>作成したダイアログ</returns>

		public static OpenFileDialog CreateOpenDialog(string initialDirectory)

		{

			initialDirectory = GetDefaultDirectory(initialDirectory);



			return new OpenFileDialog()

			{

				Title = CURRENT.NATIVE.DISPLAY_VIS.DLG.IMAGEOPEN.TITLE,

				InitialDirectory = initialDirectory,

				Filter = CURRENT.NATIVE.DISPLAY_VIS.DLG.IMAGEOPEN.FILTER,

				DereferenceLinks = true,

				RestoreDirectory = true,

			};

		}



		/// <summary>

		/// OpenFileDialogを作成します

		/// </summary>

		public static OpenFileDialog CreateOpenDialog()

		{

			return CreateOpenDialog(null);

		}



		/// <summary>

		/// SaveFileDialogを作成します

		/// </summary>

		/// <param name="path">既定のファイルパス</param>

		/// <param name="initialDirectory">表示するディレクトリ</param>

		/// <returns>作成したダイアログ</returns>

		public static SaveFileDialog CreateSaveDialog(

			string path,

			string initialDirectory)

		{

			// This is used only when no folder is given; for example, path "C:\a\b.png" gives
			// "C:\a".
			if (string.IsNullOrEmpty(initialDirectory))

			{

				if (!string.IsNullOrEmpty(path))

					initialDirectory = Path.GetDirectoryName(path);

				else

					initialDirectory = GetDefaultDirectory(initialDirectory);

			}



			return new SaveFileDialog()

			{

				Title = CURRENT.NATIVE.DISPLAY_VIS.DLG.IMAGESAVE.TITLE,

				InitialDirectory = initialDirectory,

				Filter = CURRENT.NATIVE.DISPLAY_VIS.DLG.IMAGESAVE.FILTER,

				DereferenceLinks = true,

				RestoreDirectory = true,

			};

		}



		/// <summary>

		/// SaveFileDialogを作成します

		/// </summary>

		/// <param name="path">既定のファイルパス</param>

		/// <returns>作成したダイアログ</returns>

		public static SaveFileDialog CreateSaveDialog(string path)

		{

			return CreateSaveDialog(path, null);

		}



		/// <summary>

		/// 最後に開いたフォルダを更新します

		/// </summary>

		/// <param name="dialog">対象のダイアログ</param>

		public static void SetCurrentDirectory(IFileDialog dialog)

		{

			// An empty selection returns early and leaves the remembered folder unchanged.
			if (dialog.FileNames.Length == 0)

				return;



			// When several files are selected, only the first one decides the folder.
			var path = dialog.FileNames[0];

			if (string.IsNullOrEmpty(path))

				return;



			// For example, "C:\img\a.png" stores "C:\img".
			CurrentDirectory = Path.GetDirectoryName(path);

		}

	}

}
