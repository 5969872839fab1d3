/*
 * A WPF user control that shows a snapshot image kept as bytes in imageBuffer. Callers store data
 * with ImageCompleted and then call UpdateImage. The parameterless UpdateImage decodes the bytes
 * as an encoded image and sizes the view to 480x360 for 4:3 or 480x270 otherwise.
 * UpdateImage(Size) first reads the buffer as raw Bgr24 pixels and re-encodes it as JPEG. The
 * context-menu save writes the shown image's bytes to a file named from updateTime; on failure it
 * posts WM_CLOSE to one visible window owned by the main window's root, deletes a partly written
 * file and shows an error.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Selnevel.AdminTool.AdminViewer.Tool;
using Microsoft.Win32;

namespace Selnevel.AdminTool.AdminViewer.Control
{
    /// <summary>
    /// SnapShotControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SnapShotControl : System.Windows.Controls.UserControl
    {
        #region Win32API Define 
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern int EnumWindows(EnumerateWindowsCallback lpEnumFunc, int lParam);

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern int IsWindowVisible(IntPtr hWnd);

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr GetAncestor(IntPtr hwnd, int flags);

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr GetParent(IntPtr hwnd);

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        private delegate int EnumerateWindowsCallback(IntPtr hWnd, int lParam);
        #endregion

        /// <summary>
        /// Holds raw Bgr24 pixels or encoded image bytes, depending on which UpdateImage overload
        /// is called next.
        /// </summary>
        private byte[] imageBuffer;
        /// <summary>
        /// Set at every parameterless UpdateImage call, even if decoding then fails, and used for
        /// the suggested save file name.
        /// </summary>
        private DateTime updateTime = DateTime.MinValue;

        #region コンストラクタ
        public SnapShotControl()
        {
            InitializeComponent();
        }
        #endregion

        #region 表示制御関連

        /// <summary>
        /// スナップショットクローズ
        /// </summary>
        public void CloseCameraProcess()
        {
            this.imageBuffer = null;
            Control_Image_SnapShot.Source = null;
        }

        /// <summary>
        /// スナップショット ビットマップ画像 作成
        /// </summary>
        public void UpdateImage()
        {
            // Stamped before decoding, so a failed decode still changes the name offered on save.
            updateTime = DateTime.Now;

            try
            {
                //BitmapImageの作成
                BitmapImage bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                // The stream is left open because the save handler reads the bytes back through
                // StreamSource; a null buffer throws here and is caught, leaving the old image.
                bmpImage.StreamSource = new MemoryStream(this.imageBuffer);
                bmpImage.EndInit();

                //画像の表示
                //4:3ならサイズに差があるため変更
                if (bmpImage.PixelWidth == (bmpImage.PixelHeight / 3 * 4))
                {
                    this.Control_Image_SnapShot.Width = 480;
                    this.Control_Image_SnapShot.Height = 360;
                }
                else
                {
                    this.Control_Image_SnapShot.Width = 480;
                    this.Control_Image_SnapShot.Height = 270;
                }
                Control_Image_SnapShot.Source = bmpImage;
            }
            catch
            {
            }
        }

        /// <summary>
        /// スナップショット ビットマップ画像 作成
        /// </summary>
        public void UpdateImage(System.Windows.Size size)
        {
            // 見栄え対策で、最新データをスクリーンショットで取得して表示するのが目的
            BitmapSource bitmap;

            // ビットマップ元絵の作成
            try
            {
                // Stride is the buffer length divided by height, e.g. 921600 bytes at 640x480
                // gives 1920. A null buffer, a zero height or a size mismatch throws and returns
                // with the buffer unchanged.
                bitmap = BitmapSource.Create((int)size.Width
                             , (int)size.Height
                             , 96, 96
                             , PixelFormats.Bgr24
                             , null
                             , imageBuffer
                             , imageBuffer.Length / (int)size.Height);
            }
            catch
            {
                return;
            }

            // JPEG化
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            MemoryStream ms = new MemoryStream();

            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(ms);

            // MemoryStream.ToArray still works after Close, so the bytes can be read below.
            ms.Close();

            // 画像データの更新＜＝ストリーム名を固定できないので、ん時変更
            imageBuffer = null;
            imageBuffer = ms.ToArray();

            // The buffer now holds JPEG bytes, so the parameterless overload can decode it.
            this.UpdateImage();
        }

        public void ImageCompleted(int serialNumber, byte[] jpegImageData)
        {
            // serialNumber is not used.
            ImageCompleted(jpegImageData); // ポート、イメージ、シリアルナンバー毎に取得（現状はポート０からのデータのみなので、今は入っているデータを使う必要はありません）
        }

        public void ImageCompleted(byte[] jpegImageData)
        {
            // Only stores the reference; the display changes when UpdateImage is called.
            imageBuffer = jpegImageData;
        }

        private void Control_MenuItem_Save_Click(object sender, RoutedEventArgs e)
        {
            //画像が表示されていない場合は処理しない
            if (Control_Image_SnapShot.Source == null)
            {
                return;
            }

            // Relies on Source being a BitmapImage over a MemoryStream, as UpdateImage builds it;
            // ToArray copies all bytes whatever the stream position.
            byte[] imageBuffer = ((MemoryStream)((BitmapImage)Control_Image_SnapShot.Source).StreamSource).ToArray();
            string filePath = string.Empty;
            
            SaveFileDialog saveFileDialog = null;
            Stream myStream = null;
            try
            {
                //指定したフォーマットでファイル名を作成 ex.2013-0430-013208.jpg
                saveFileDialog = new SaveFileDialog()
                {
                    AddExtension = true
                   ,Filter = AdminViewerResource.GetResource("Other_SnapShotSaveFileDialogFilter") + "|*.jpg"
                   ,FileName = updateTime.ToString((string)AdminViewerResource.GetResource("Other_SnapShot_SaveFileNameFormat"), new CultureInfo("en-US")) + ".jpg"
                   ,DefaultExt = "jpg"
                };
                saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(SaveFileDialog_FileOk);

                // ShowDialog returns bool?; only an explicit false counts as cancel.
                if (saveFileDialog.ShowDialog() == false)
                {
                    return;
                }

                filePath = saveFileDialog.FileName;
                myStream = saveFileDialog.OpenFile();
                myStream.Write(imageBuffer, 0, imageBuffer.Length);
                myStream.Flush();
                myStream.Close();

            }
            catch
            {
                // Enumerates top-level windows to close a window left open by the failed save.
                EnumWindows(new EnumerateWindowsCallback(EnumerateWindowsForSaveError), 0);

                if (myStream != null)
                {
                    try
                    {
                        myStream.Close();
                        myStream = null;
                    }
                    catch
                    {
                        //SaveFileDialog→Closeで失敗
                        //その状況であれば使用していなかったファイルなので、データを無くしてクローズWindwosを実行後に削除
                        try
                        {
                            myStream.SetLength(0);
                            myStream.Close();
                        }
                        catch
                        {
                        }
                        myStream = null;
                    }

                    // The file is deleted only when it had been opened, so a file that existed
                    // before the dialog survives a failure to open it.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                
                //メッセージ表示
                if (App.Current != null)
                {
                    // The error is shown only when the application object exists.
                    AdminViewerMessageBox.ShowMessage(((App)App.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Error_SaveFileFailed);
                }
            }
        }

        /// <summary>
        /// ファイル名が260文字を超えたどうかをチェックする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SaveFileDialog f = sender as SaveFileDialog;
            // 260 is the Windows MAX_PATH limit; cancelling keeps the dialog open for another
            // name.
            if (f != null && f.FileName.Length >= 260)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returning 1 continues the enumeration; returning 0 stops it after the first window
        /// matched.
        /// </summary>
        private int EnumerateWindowsForSaveError(IntPtr hwnd, int lParam)
        {
            if (IsWindowVisible(hwnd) == 0)
            {
                return 1;
            }

            if(Application.Current == null || Application.Current.MainWindow == null)
            {
                return 1;
            }

            // Only visible windows whose parent or owner is the main window's root handle are
            // matched.
            if(GetParent(hwnd).Equals(GetAncestor(new WindowInteropHelper(Application.Current.MainWindow).Handle, 2)) == false) // GA_ROOT
            {
                return 1;
            }

            // SaveFileDialogは閉じるがここでできないので、ここで呼んでみる
            PostMessage(hwnd, 0x0010 // WM_CLOSE
                , IntPtr.Zero
                , IntPtr.Zero);

            // Stops after posting to the first match, so at most one window is asked to close.
            return 0;
        }
        #endregion
    }
}
