/*
 * Holds the image work shared by the two image states: shrinking each received JPEG frame to a 480
 * by 270 bitmap buffer, painting the selected rule's detection-area blocks into that buffer, and
 * forwarding the four display-mode calls to a drawing sub-state. That sub-state lives in one
 * static field, so every instance of either image state reads and replaces the same object.
 */
using System.Windows;
using Selnevel.Common.Tools;
using Selnevel.Intelligent.Image;
using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.View;

namespace Selnevel.Intelligent
{
    public partial class MainPage
    {
        /// <summary>
        /// インテリジェントの画像の状態
        /// </summary>
        internal class AbstractIntelligentState : AbstractMainPageState
        {
            /// <summary>
            /// Static and shared: IntelligentStateRunning's constructor sets it, and the DrawArea
            /// calls made on the rebooting state reach it too, so a display choice made while
            /// rebooting carries into running. It stays null until a running state has been
            /// constructed.
            /// </summary>
            protected static IDrawArea innerState;

            internal AbstractIntelligentState(MainPage mainPage)
                : base(mainPage)
            {
            }

            /// <summary>
            /// JPEGバッファをリサイズする。
            /// </summary>
            /// <param name="data">
            /// Jpegデータ。
            /// </param>
            /// <returns>
            /// リサイズしたビットマップのバイト列。
            /// </returns>
            protected byte[] GetJpegImage(byte[] data)
            {
                // Both bitmaps are disposed after conversion; the returned bytes come from
                // ConvertBitmapToByteArray and are later painted on and handed to
                // MainPage.setImageToVideoControl.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(new System.IO.MemoryStream(data));

                System.Drawing.Bitmap smallBmp = IntelligentImageDataHelper.ResizeBitmap(bmp, 480, 270);

                byte[] decodedData = IntelligentImageDataHelper.ConvertBitmapToByteArray(smallBmp);

                bmp.Dispose();
                smallBmp.Dispose();

                return decodedData;
            }

            /// <summary>
            /// 検知エリアを描く
            /// </summary>
            /// <param name="rule">設定値パラメータ</param>
            /// <param name="decodedData">デコードした結果</param>
            protected void DrawDetectArea(IntelligentRuleParameter rule, byte[] decodedData)
            {
                // Blocks are painted only when a show mode other than None is chosen, a rule is
                // selected, Ctrl is not reported by CtrlKeyOnChecked and the video control's
                // isShowBlock flag is set; they are written straight into decodedData, shifted by
                // the block service's HorizontalOffset.
                if ((int)IntelligentSettingToolValue.ShowMode.None != mainPage.Control_UserControl_Video.ShowMode
                    && null != rule
                    && !mainPage.Control_UserControl_Video.CtrlKeyOnChecked()
                    && null != rule
                    && mainPage.Control_UserControl_Video.isShowBlock)
                {
                    DetectProgressControl.ConvertBlockEx(rule.PolyLengths,
                                                                        rule.PixelBlockPoints,
                                                                        rule.PolyFills,
                                                                        decodedData,
                                                                        ViewConverter.ToColor(rule.Color, rule.RuleNo),
                                                                        mainPage.drawDetectedBlock.HorizontalOffset);
                }
            }

            public virtual void DrawAreaSelected()
            {
                innerState.DrawAreaSelected();
            }

            public void DrawAreaAll()
            {
                innerState.DrawAreaAll();
            }

            public void DrawAreaSameKind()
            {
                innerState.DrawAreaSameKind();
            }

            public void DrawAreaNothing()
            {
                innerState.DrawAreaNothing();
            }
        }
    }
}
