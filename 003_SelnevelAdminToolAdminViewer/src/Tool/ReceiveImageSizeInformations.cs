/*
 * Keeps the delivery settings of each camera image stream and reports them as two lists, one for
 * JPEG and one for H.264. CameraInformationCompleted builds parameter names for streams 1 to N
 * from CAMERA_INFO_PARAMETERS, fetches all values in one array, and writes them into the
 * ReceiveImageInformation held for each stream. It then keeps the enabled streams, meaning
 * uncropped JPEG streams and all H.264 streams, and copies them into fresh arrays. The aspect mode
 * is derived from the first JPEG size, and ReceiveImageSizeInfoCompleted is raised only when the
 * lists differ from the last ones reported. A size string maps to Small, Middle or Large by its
 * position in one of three fixed lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Selnevel.Common.NetWork.WVHttp;


namespace Selnevel.AdminTool.AdminViewer.Tool
{
    /// <summary>
    /// 配信画像サイズ情報保持クラス
    /// </summary>
    public class ReceiveImageSizeInformations
    {
        /// <summary>
        /// 配信画像サイズ取得要求パラメータ
        /// </summary>
        private enum CameraInfoParameter
        {
            /// <summary>配信画像ステータス（on/off）</summary>
            ReceiveImageStatus,
            /// <summary>配信画像タイプ（JPEG/H.264）</summary>
            ReceiveImageType,
            /// <summary>配信画像サイズ</summary>
            ReceiveImageSize,
            /// <summary>配信画像クロップ指定（on／off）</summary>
            ReceiveImageIsCrop,
            /// <summary>配信画像FPS値上限</summary>
            ReceiveImageMaxFrameRate,
            /// <summary>配信画像FPS値下限</summary>
            ReceiveImageMinFrameRate,
        }

        /// <summary>
        /// カメラ配信画像サイズ情報要求用パラメータ
        /// </summary>
        private const string CAMERA_INFO_PARAMETERS = "w.{0}.status,w.{0}.type,w.{0}.size,w.{0}.crop,w.{0}.frate.max,w.{0}.frate.min";

        /// <summary>
        /// 配信画像サイズ情報取得完了デリゲート
        /// </summary>
        public ReceiveImageSizeInfoCompletedDelgate ReceiveImageSizeInfoCompleted;

        /// <summary>
        /// 配信画像サイズ情報取得完了デリゲート
        /// </summary>
        public delegate void ReceiveImageSizeInfoCompletedDelgate(ReceiveImageInformation[] jpegInfoList, ReceiveImageInformation[] h264InfoList, ReceiveImageType imageType);

        /// <summary>
        /// カメラ情報獲得時に渡されるデリゲートのパラメータ用
        /// </summary>
        private Type[] cameraInfoParametersType = new Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(int), typeof(int) };

        /// <summary>
        /// 配信画像種別情報
        /// </summary>
        public enum ReceiveImageCategory : int
        {
            /// <summary>なし</summary>
            None = -1,
            /// <summary>小</summary>
            Small,
            /// <summary>中</summary>
            Middle,
            /// <summary>大</summary>
            Large,
        }

        /// <summary>
        /// カメラの配信画像サイズカテゴリー
        /// </summary>
        public enum ReceiveImageType : int
        {
            /// <summary>なし</summary>
            None = -1,
            /// <summary>16：9</summary>
            FullHD,
            /// <summary>4：3高解像度</summary>
            HighDefinition,
            /// <summary>4：3低解像度</summary>
            QuadVGA,
        }

        /// <summary>
        /// Full HDモード用配信画像サイズリスト
        /// </summary>
        public static ReadOnlyCollection<string> FULL_HD_IMAGE_SIZE_LIST = Array.AsReadOnly(new string[]{
            "480x270",
            "960x540",
            "1920x1080",
        });

        /// <summary>
        /// High定義モード用配信画像サイズリスト
        /// </summary>
        public static ReadOnlyCollection<string> HIGH_DEFINITION_IMAGE_SIZE_LIST = Array.AsReadOnly(new string[]{
            "320x180",
            "640x360",
            "1280x720",
        });

        /// <summary>
        /// QuadVGAモード用配信画像サイズリスト
        /// </summary>
        public static ReadOnlyCollection<string> QUAD_VGA_IMAGE_SIZE_LIST = Array.AsReadOnly(new string[]{
            "320x240",
            "640x480",
            "1280x960",
        });

        /// <summary>
        /// カメラの配信画像サイズ情報
        /// </summary>
        public class ReceiveImageInformation
        {
            #region Property

            /// <summary>
            /// カメラの配信画像サイズの幅高さの値
            /// </summary>
            public Size ImageSizeValue { get; private set; }

            /// <summary>
            /// カメラの配信画像サイズ
            /// </summary>
            private string imageSize = string.Empty;

            /// <summary>
            /// JPEGであるかどうか
            /// </summary>
            public bool IsJpeg { get; set; }
            /// <summary>
            /// 配信画像ストリームが使用中かどうか
            /// </summary>
            public bool IsUsed { get; set; }
            /// <summary>
            /// クロッピング設定かどうか
            /// </summary>
            public bool DoCrop { get; set; }

            /// <summary>
            /// 配信画像種別（ReceiveImageCategoryの値）
            /// </summary>
            public ReceiveImageCategory Category { get; private set; }

            /// <summary>
            /// カメラの配信ストリーム番号
            /// </summary>
            public int StreamNumber { get; set; }

            /// <summary>
            /// 最大FPS
            /// </summary>
            public int MaxFrameRate { get; set; }

            /// <summary>
            /// 最小FPS
            /// </summary>
            public int MinFrameRate { get; set; }
            #endregion

            #region Method

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public ReceiveImageInformation()
            {
                // StreamNumber and both frame rates start at int.MinValue and keep that value
                // until a camera value is written. IsJpeg starts as true, so a stream with no type
                // reported is treated as JPEG.
                ImageSizeValue = Size.Empty;
                imageSize = string.Empty;
                IsJpeg = true;
                IsUsed = false;
                DoCrop = false;
                Category = ReceiveImageCategory.None;
                StreamNumber = int.MinValue;
                MaxFrameRate = int.MinValue;
                MinFrameRate = int.MinValue;
            }

            /// <summary>
            /// カメラの配信画像サイズ
            /// </summary>
            public string ImageSize
            {
                get { return imageSize; }
                // Setting the size also recomputes ImageSizeValue and Category. A null value gives
                // Size.Empty and None, while a string without exactly one 'x' gives a 0 by 0 Size.
                // For example, "960x540" becomes Size 960 by 540 with category Middle.
                set
                {
                    imageSize = value;
                    ImageSizeValue = imageSize == null ? Size.Empty : GetImageSizeValue(imageSize);
                    Category = imageSize == null ? ReceiveImageCategory.None : GetCategory(imageSize);
                }
            }

            /// <summary>
            /// プロパティの値のコピー
            /// </summary>
            public void Copy(ReceiveImageInformation baseInfo)
            {
                // Copies from this instance into the argument, not the other way round. Going
                // through the ImageSize setter makes the target recompute ImageSizeValue and
                // Category rather than copy them.
                baseInfo.ImageSize = this.imageSize;
                baseInfo.IsJpeg = this.IsJpeg;
                baseInfo.IsUsed = this.IsUsed;
                baseInfo.DoCrop = this.DoCrop;
                baseInfo.StreamNumber = this.StreamNumber;
                baseInfo.MaxFrameRate = this.MaxFrameRate;
                baseInfo.MinFrameRate = this.MinFrameRate;
                baseInfo.StreamNumber = this.StreamNumber;
            }

            /// <summary>
            /// 2つの値を比較し、同じであるかどうか
            /// </summary>
            public static bool IsArrayEqual(ReceiveImageInformation[] sourceList, ReceiveImageInformation[] targetList)
            {
                // Two null arrays count as equal, but a null array never equals a non-null one.
                if (sourceList == null && targetList == null)
                {
                    return true;
                }
                else if (sourceList == null || targetList == null)
                {
                    return false;
                }

                if (sourceList.Length != targetList.Length)
                {
                    return false;
                }

                bool isEqual = true;

                // Elements are compared position by position, so the same items in a different
                // order count as different; the loop stops at the first mismatch.
                for (var i = 0; i < sourceList.Length; i++)
                {
                    if (!IsEqualValue(sourceList[i], targetList[i]))
                    {
                        isEqual = false;
                        break;
                    }
                }

                return isEqual;
            }

            /// <summary>
            /// 各配信画像サイズ情報の値を比較
            /// </summary>
            public static bool IsEqualValue(ReceiveImageInformation source,
                                            ReceiveImageInformation target)
            {
                if (source == null && target == null)
                {
                    return true;
                }
                else if (source == null || target == null)
                {
                    return false;
                }
                // Every field is compared, including the derived size and category, so two items
                // are equal only if all values match.
                if (source.ImageSizeValue.Width != target.ImageSizeValue.Width
                 || source.ImageSizeValue.Height != target.ImageSizeValue.Height
                 || source.imageSize != target.imageSize
                 || source.IsJpeg != target.IsJpeg
                 || source.IsUsed != target.IsUsed
                 || source.DoCrop != target.DoCrop
                 || source.Category != target.Category
                 || source.MaxFrameRate != target.MaxFrameRate
                 || source.MinFrameRate != target.MinFrameRate
                 || source.StreamNumber != target.StreamNumber)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// 配信画像サイズの値を抽出
            /// </summary>
            /// <param name="sizeValue">配信画像サイズ文字列</param>
            /// <returns>配信画像サイズの幅高さ情報</returns>
            private Size GetImageSizeValue(string sizeValue)
            {
                // Splits on lowercase 'x' only, so "640X480" yields one part and returns a 0 by 0
                // Size. A non-numeric part makes int.Parse throw FormatException.
                string[] sizeValueList = sizeValue.Split('x');
                if (sizeValueList == null || sizeValueList.Length != 2)
                {
                    return default(Size);
                }
                return new Size()
                {
                    Width = int.Parse(sizeValueList[0]),
                    Height = int.Parse(sizeValueList[1])
                };
            }

            /// <summary>
            /// 該当する配信画像種別を取得
            /// </summary>
            /// <param name="categoryValue">配信画像サイズの値</param>
            private ReceiveImageCategory GetCategory(string categoryValue)
            {
                // The three lists share no entries, so at most one list can match and the list
                // order does not change the result.
                ReadOnlyCollection<string>[] modeList = new ReadOnlyCollection<string>[] { 
                                                                FULL_HD_IMAGE_SIZE_LIST, 
                                                                HIGH_DEFINITION_IMAGE_SIZE_LIST, 
                                                                QUAD_VGA_IMAGE_SIZE_LIST, 
                                                            };

                for (int i = 0; i < modeList.Length; i++)
                {
                    int index = modeList[i].IndexOf(categoryValue);
                    if (index != -1)
                    {
                        // The position inside the matching list becomes the category whatever the
                        // mode. For example, "640x480" is absent from the first two lists and at
                        // index 1 of the QuadVGA list, so it maps to Middle.
                        return (ReceiveImageCategory)index;
                    }
                }

                return ReceiveImageCategory.None;
            }

            #endregion
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="categorySize">配信画像ストリーム総数</param>
        public ReceiveImageSizeInformations(int categorySize)
        {
            // categorySize is the number of streams; 0 produces an empty array and no parameter
            // requests, and a negative value makes the array allocation throw.
            receiveImageSizeList = new ReceiveImageInformation[categorySize];
            for (int i = 0; i < receiveImageSizeList.Length; i++)
            {
                receiveImageSizeList[i] = new ReceiveImageInformation();
            }
        }

        /// <summary>
        /// 配信画像サイズ情報
        /// </summary>
        private ReceiveImageInformation[] receiveImageSizeList;
        /// <summary>
        /// These hold the copies last passed to ReceiveImageSizeInfoCompleted and stay null until
        /// the first report.
        /// </summary>
        private ReceiveImageInformation[] preJpgSizeList;
        private ReceiveImageInformation[] preH264SizeList;

        /// <summary>
        /// カメラから配信画像情報要求時の完了時に呼ばれるデリゲート
        /// </summary>
        public void CameraInformationCompleted(CameraInformation cameraInfo)
        {
            // Both arrays grow in step, six names and six types per stream, so each name has its
            // type at the same index. With two streams, for example, this gives twelve names from
            // "w.1.status" to "w.2.frate.min".
            string[] cameraInfoParameters = new string[] { };
            Type[] paramaterTypoeList = new Type[] { };

            for (int i = 1; i <= receiveImageSizeList.Length; i++)
            {
                cameraInfoParameters = cameraInfoParameters.Concat(string.Format(CAMERA_INFO_PARAMETERS, i).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                paramaterTypoeList = paramaterTypoeList.Concat(cameraInfoParametersType).ToArray();
            }
            CameraInformation.CameraOperator[] operatorList;

            // The result is read by position, so it must hold one slot per requested name in the
            // same order; a null slot means no value for that name.
            object[] cameraInformationList = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, paramaterTypoeList, out operatorList);
            // This is six, the number of CameraInfoParameter members; their order must match the
            // order of names in CAMERA_INFO_PARAMETERS and in cameraInfoParametersType, because j
            // is cast directly to the enum.
            int paramaterLength = Enum.GetNames(typeof(CameraInfoParameter)).Length;
            bool isReceiveImageSizeInfoChange = false;

            for (int i = 0; i < receiveImageSizeList.Length; i++)
            {
                //配信画像ストリームの番号を記録（1開始）
                receiveImageSizeList[i].StreamNumber = i + 1;

                for (int j = 0; j < paramaterLength; j++)
                {
                    // For example, stream 2 (i = 1) with the size parameter (j = 2) gives index 2
                    // + 1 * 6 = 8, which is "w.2.size".
                    int cameraInfoIndex = j + i * paramaterLength;
                    // A missing value leaves the field as set by an earlier call, so the
                    // per-stream objects keep state across calls.
                    if (cameraInformationList[cameraInfoIndex] == null)
                    { continue; }

                    switch ((CameraInfoParameter)j)
                    {
                        //配信画像ステータス
                        case CameraInfoParameter.ReceiveImageStatus:
                            // Only the exact string "enabled" marks the stream as in use; any
                            // other string clears the flag.
                            receiveImageSizeList[i].IsUsed = (string)cameraInformationList[cameraInfoIndex] == "enabled";
                            isReceiveImageSizeInfoChange = true;
                            break;

                        //配信画像タイプ
                        case CameraInfoParameter.ReceiveImageType:
                            // Only "jpg" counts as JPEG; any other string makes the stream count
                            // as H.264.
                            receiveImageSizeList[i].IsJpeg = (string)cameraInformationList[cameraInfoIndex] == "jpg";
                            isReceiveImageSizeInfoChange = true;
                            break;

                        //配信画像サイズ
                        case CameraInfoParameter.ReceiveImageSize:
                            receiveImageSizeList[i].ImageSize = (string)cameraInformationList[cameraInfoIndex];
                            isReceiveImageSizeInfoChange = true;
                            break;

                        //配信画像クロップ設定
                        case CameraInfoParameter.ReceiveImageIsCrop:
                            receiveImageSizeList[i].DoCrop = (string)cameraInformationList[cameraInfoIndex] == "on";
                            isReceiveImageSizeInfoChange = true;
                            break;

                        //配信FPS値上限
                        case CameraInfoParameter.ReceiveImageMaxFrameRate:
                            // This unboxes directly, so it depends on the value arriving as a
                            // boxed int, which the int entries in the type list request.
                            receiveImageSizeList[i].MaxFrameRate = (int)cameraInformationList[cameraInfoIndex];
                            isReceiveImageSizeInfoChange = true;
                            break;

                        //配信FPS値下限
                        case CameraInfoParameter.ReceiveImageMinFrameRate:
                            receiveImageSizeList[i].MinFrameRate = (int)cameraInformationList[cameraInfoIndex];
                            isReceiveImageSizeInfoChange = true;
                            break;

                    }
                }
            }

            // A report is considered only when at least one non-null value arrived in this call
            // and a handler is attached.
            if (isReceiveImageSizeInfoChange && ReceiveImageSizeInfoCompleted != null)
            {
                List<ReceiveImageInformation> jpgInfoList = new List<ReceiveImageInformation>();
                List<ReceiveImageInformation> h264InfoList = new List<ReceiveImageInformation>();
                for (var i = 0; i < receiveImageSizeList.Length; i++)
                {
                    // Streams that are not in use are dropped. Cropped JPEG streams are also left
                    // out, while H.264 streams are kept whatever their crop setting.
                    if (receiveImageSizeList[i].IsUsed)
                    {
                        if (receiveImageSizeList[i].IsJpeg)
                        {
                            if (!receiveImageSizeList[i].DoCrop)
                            {
                                jpgInfoList.Add(receiveImageSizeList[i]);
                            }
                        }
                        else
                        {
                            h264InfoList.Add(receiveImageSizeList[i]);
                        }
                    }
                }

                // The mode comes from the first uncropped JPEG stream, which is the lowest stream
                // number. It stays None when there is no such stream or its size is in none of the
                // three lists.
                Tool.ReceiveImageSizeInformations.ReceiveImageType imageMode = Tool.ReceiveImageSizeInformations.ReceiveImageType.None;
                if (jpgInfoList.Count > 0)
                {
                    if (ReceiveImageSizeInformations.FULL_HD_IMAGE_SIZE_LIST.Contains(jpgInfoList[0].ImageSize))
                    {
                        imageMode = Tool.ReceiveImageSizeInformations.ReceiveImageType.FullHD;
                    }
                    else if (ReceiveImageSizeInformations.HIGH_DEFINITION_IMAGE_SIZE_LIST.Contains(jpgInfoList[0].ImageSize))
                    {
                        imageMode = Tool.ReceiveImageSizeInformations.ReceiveImageType.HighDefinition;
                    }
                    else if (ReceiveImageSizeInformations.QUAD_VGA_IMAGE_SIZE_LIST.Contains(jpgInfoList[0].ImageSize))
                    {
                        imageMode = Tool.ReceiveImageSizeInformations.ReceiveImageType.QuadVGA;
                    }
                }

                // Fresh copies are handed out, so later writes to receiveImageSizeList change
                // neither the arrays given to subscribers nor the stored previous lists.
                ReceiveImageInformation[] tmpReceiveImageSizeInfoListJpeg = new ReceiveImageInformation[jpgInfoList.Count];
                for (int i = 0; i < tmpReceiveImageSizeInfoListJpeg.Length; i++)
                {
                    tmpReceiveImageSizeInfoListJpeg[i] = new ReceiveImageInformation();
                    jpgInfoList[i].Copy(tmpReceiveImageSizeInfoListJpeg[i]);
                }

                ReceiveImageInformation[] tmpReceiveImageSizeInfoListH264 = new ReceiveImageInformation[h264InfoList.Count];
                for (int i = 0; i < tmpReceiveImageSizeInfoListH264.Length; i++)
                {
                    tmpReceiveImageSizeInfoListH264[i] = new ReceiveImageInformation();
                    h264InfoList[i].Copy(tmpReceiveImageSizeInfoListH264[i]);
                }

                // Both previous lists are non-null only after a first report, so the first
                // qualifying call always reports. After that, identical lists suppress the
                // callback.
                if (preJpgSizeList != null 
                 && preH264SizeList != null 
                 && ReceiveImageInformation.IsArrayEqual(preJpgSizeList, tmpReceiveImageSizeInfoListJpeg) 
                 && ReceiveImageInformation.IsArrayEqual(preH264SizeList, tmpReceiveImageSizeInfoListH264))
                {
                    return;
                }
                ReceiveImageSizeInfoCompleted(tmpReceiveImageSizeInfoListJpeg, tmpReceiveImageSizeInfoListH264, imageMode);
                // The new lists are stored only after the callback returns, so they become the
                // baseline for the next comparison.
                preJpgSizeList = tmpReceiveImageSizeInfoListJpeg;
                preH264SizeList = tmpReceiveImageSizeInfoListH264;
            }
        }
    }
}
