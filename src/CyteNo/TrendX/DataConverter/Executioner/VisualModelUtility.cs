/*
 * Post-import helpers for a model. ExportBitmap renders the model to a square JPEG file through a
 * temporary 2D view. SetEffectiveAreaAndScale copies the main block's bounds and the import's root
 * scale onto the model.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using VisualModelCommon = CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    class VisualModelUtility
    {
        #region Methods
        /// <summary>
        /// Returns NOERROR on success, or -301 with the message and stack trace in errStr if any
        /// step throws. An existing file at path is overwritten.
        /// </summary>
        internal static int ExportBitmap(Model model, string path, ref string errStr, int pixcelSize)
        {
            errStr = "";
            try
            {
                // スナップショット取得用のビューをモデルに追加する
                // スナップショットは表示を変更しないとインポートだけでは適切に表示されないため
                View2D viewTemp = new View2D();
                viewTemp.ElementRenderOrder = VisualModel.ElementRenderOrder.Top;
                viewTemp.RenderTarget = new ControlRenderTargetWpf2D();
                viewTemp.Camera = new Camera2D();
                // Bounds and the snapshot are taken from Views[0], which is the temporary view
                // only if the model had no views before this call.
                model.Views.Add(viewTemp);
                viewTemp.SectionKey = 0u;
                Math.Geometry2D.Rect2D rect2d = model.Views[0].GetSnapshotContentBounds(model.ElementBlocks.Main, true);

                //Y:X = 1:1 に調整する。

                if (rect2d.Size.X > rect2d.Size.Y)
                {
                    // The shorter side grows evenly about its centre. With width 200 and height
                    // 100, adjust is 50, Origin.Y drops by 50 and the height becomes 200.
                    double adjust = (rect2d.Size.X - rect2d.Size.Y) / 2;
                    rect2d.Origin.Y -= adjust;
                    rect2d.Size.Y = rect2d.Size.X;
                }
                else if(rect2d.Size.X < rect2d.Size.Y)
                {
                    double adjust = (rect2d.Size.Y - rect2d.Size.X) / 2;
                    rect2d.Origin.X -= adjust;
                    rect2d.Size.X = rect2d.Size.Y;
                }

                // The bitmap is pixcelSize pixels wide and pixcelSize pixels high.
                BitmapSource bmp =
                    model.Views[0].CreateSnapshotBitmap( pixcelSize , pixcelSize , true );

                BitmapFrame frame = BitmapFrame.Create(bmp);
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(frame);
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    // The temporary view is removed only after the save succeeds.
                    encoder.Save(stream);
                }
                // 一時的に追加したビューを消去する
                model.Views.Remove(viewTemp);
            }
            catch (Exception ex)
            {
                errStr = ex.Message + "\r\n" + ex.StackTrace;
                return -301;
            }
            return ConverterExecuteErrorInfo.NOERROR;
        }




        /// <summary>
        /// VisualModel の有効エリアを 適切な値にする
        /// </summary>
        /// <param name="model">VisualModel</param>
        internal static void SetEffectiveAreaAndScale(Model model, ConverterParameters param)
        {
            // Sets the home area to the main block's bounds in section 0 and copies the root scale
            // from param.Model. model.EffectiveArea is not changed here.
            Math.Geometry3D.Rect3D rect3 = model.ElementBlocks.Main.GetBounds(model.SectionMap[0u],
                                                                               VisualModel.ElementBoundsType.Default, null);

            model.HomeArea.Rect = rect3;
            model.FigureMap.RootScale = param.Model.FigureMap.RootScale;

        }
        #endregion
    }
}
