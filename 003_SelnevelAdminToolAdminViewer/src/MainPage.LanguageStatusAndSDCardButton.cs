/*
 * Localizes the main page and keeps its status text and SD card launcher in step with the camera.
 * SetDisplayLang picks a display language, preferring the registry value over the argument, and
 * sets the UI culture. It then merges the resource dictionaries, retitles the tool windows and
 * builds the top-page and settings-page links before revealing the page. Mouse enter and leave
 * handlers swap the status message between a per-control help text and a camera summary built from
 * the shared currentCameraInformation, isConnected and isPTZCamera state. The SD card button
 * starts a second browser application, and a timer re-checks an exclusive-start conflict to decide
 * when the button is enabled again.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Selnevel.AdminTool.AdminCommon;
using Selnevel.AdminTool.AdminViewer.Control;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.Tools;
using Selnevel.Common.NetWork;
using Selnevel.Common.Control;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections.Generic;
using static Selnevel.Common.Tools.CLRInfo;

namespace Selnevel.AdminTool.AdminViewer
{
    public partial class MainPage : Page
    {
        #region メソッド

        #region パブリックメソッド

        /// <summary>
        /// 表示言語を設定します。
        /// </summary>
        /// <param name="langMode">表示言語</param>
        public void SetDisplayLang(string langMode)
        {
            // GUI表示言語を設定する
            if (Application.Current != null)
            {
                // ログインタブの表示言語をレジストリから取得
                string decideLangMode = LanguageModeOnRegistry.GetLanguageData();

                // レジストリの値がNULL空文字ではないか
                if (!string.IsNullOrEmpty(decideLangMode))
                {
                    // レジストリから取得した値を用いる
                    langMode = decideLangMode;
                }

                // 表示言語を決定する
                ((App)Application.Current).DisplayCulture = GetModeInSupportedLanguage(langMode);

                // UIカルチャを表示言語に合わせる
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(
                    ((App)Application.Current).DisplayCulture.Equals(ViewLanguage.ZH, StringComparison.CurrentCultureIgnoreCase)
                                                ? ViewLanguage.ZH_HANS : ((App)Application.Current).DisplayCulture);

                // Each resource set is first loaded from its satellite assembly. When that returns
                // null, the packaged XAML dictionary is merged instead. Every call appends to
                // MergedDictionaries. For keys defined more than once, WPF lets the dictionary
                // added later win, so the viewer, admin-common and common sets end up with the
                // common set taking precedence.
                ResourceDictionary mergedthemes = ResourceLoader.LoadResource("AdminViewerResources.resources.dll", "AdminViewerResources.baml");
                // The culture check in the else branch runs only when the satellite viewer
                // resources could not be loaded. A successful load keeps whatever culture was
                // chosen above.
                if (mergedthemes != null)
                {
                    ((App)Application.Current).Resources.MergedDictionaries.Add(mergedthemes);
                }
                else
                {
                    // 言語ファイルが取得できなかった場合には多言語データが格納されているGlobalModeToTwoLetteriseのデータを参照する
                    if (!ViewLanguage.IsGlobalModelTwoLetter(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()))
                    {
                        ((App)Application.Current).DisplayCulture = ViewLanguage.EN;
                        // Without satellite resources, a UI culture whose two-letter name is not
                        // in ViewLanguage's global list is forced to English. DisplayCulture is
                        // changed as well, so the links built below also use English.
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(ViewLanguage.EN);
                    }

                    ((App)Application.Current).Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/AdminViewerResources;component/AdminViewerResources.xaml") });
                }

                // Same load-or-fallback pattern as above, but with no culture adjustment for the
                // admin-common resources.
                mergedthemes = ResourceLoader.LoadResource("AdminCommonResources.resources.dll", "AdminCommonResources.baml");
                // A non-null result means the satellite load succeeded and that dictionary is
                // merged as is.
                if (mergedthemes != null)
                {
                    ((App)Application.Current).Resources.MergedDictionaries.Add(mergedthemes);
                }
                else
                {
                    ((App)Application.Current).Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/AdminCommonResources;component/AdminCommonResources.xaml") });
                }
                
                // Common resources are merged last. Any key they share with the earlier sets
                // resolves to their value.
                mergedthemes = ResourceLoader.LoadResource("Common.resources.dll", "CommonResources.baml");
                // The null check chooses between the loaded satellite dictionary and the packaged
                // CommonResources.xaml.
                if (mergedthemes != null)
                {
                    ((App)Application.Current).Resources.MergedDictionaries.Add(mergedthemes);
                }
                else
                {
                    ((App)Application.Current).Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/Common;component/CommonResources.xaml") });
                }

                ((App)Application.Current).MsgBoxEx.Caption = (string)AdminViewerResource.GetResource("Other_ApplicationName");

                // 太字斜体フォント対応
                TextFormattingModeSetup.SetTextFormattingMode(this);

                // タイトルバー
                WindowTitle = (string)AdminViewerResource.GetResource("Other_ApplicationName");

                // 設定画面へリンクボタン
                Control_Button_ToCameraSettingPage.ButtonText = (string)AdminViewerResource.GetResource("Other_SettingPageButton");

                // トップページへリンクボタン
                Control_Button_ToTopPage.ButtonText = (string)AdminViewerResource.GetResource("Other_TopPageButton");

                // Eula（使用許諾書）コントロールの表示言語を設定
                eulaControl.SetDisplayLang();

                // 音声受信ウィンドウ
                recvAudioWindow.Title = (string)AdminViewerResource.GetResource("Other_RecvAudio");

                // 音声送信ウィンドウ
                sendAudioWindow.Title = (string)AdminViewerResource.GetResource("Other_SendAudio");

                // 音声送信コントロール
                sendAudioControl.SetDisplayLang();

                // スナップショット
                snapShotWindow.Title = (string)AdminViewerResource.GetResource("Other_SnapShot");

                // パノラマ
                panoramaWindow.Title = (string)AdminViewerResource.GetResource("Other_Panorama");

                // デジタルPTZ
                digitalPTZWindow.Title = (string)AdminViewerResource.GetResource("Other_DigitalPTZ");

                // ビューワPTZ
                viewerPTZWindow.Title = (string)AdminViewerResource.GetResource("Other_ViewerPTZ");

                // ビデオ情報
                eventWindow.Title = (string)AdminViewerResource.GetResource("Other_Event");

                // ビデオ情報コントロール
                eventControl.SetDisplayLang();

                // 管理者コントロール
                adminControlsWindow.Title = (string)AdminViewerResource.GetResource("Other_AdminControl");

                // 管理者コントロールコントロール
                adminControls.SetDisplayLang();

                // カメラコントロール
                cameraControlWindow.Title = (string)AdminViewerResource.GetResource("Other_CameraControl");

                // 昼夜フォーカス
                dayNightFocusWindow.Title = (string)AdminViewerResource.GetResource("Other_DayNightFocus");

                // カスタムメモリ設定
                customMemorySettingWindow.Title = (string)AdminViewerResource.GetResource("Other_CustomMemorySettingTitle");

                // カスタムメモリ設定コントロール
                customMemorySettingControl.SetDisplayLang();

                // カスタムメモリ－自動操作設定
                customMemoryAutoSettingWindow.Title = (string)AdminViewerResource.GetResource("Other_AutoControlSettingTitle");

                // カスタムメモリ－自動操作設定コントロール
                customMemoryAutoSettingControl.SetDisplayLang();

                // BrowserInteropHelper.Source is set only when the page runs hosted as a browser
                // application. Outside a browser no link targets are built, but the page is still
                // made visible.
                if (BrowserInteropHelper.Source != null)
                {
                    // 管理者設定（カメラ設定）画面のURLから、カメラのルートアドレスを取得する
                    string topPageFileName = string.Empty;
                    // A file URI means the page was launched from local files, so the top page is
                    // a per-language HTML file rather than a server query.
                    if (BrowserInteropHelper.Source.IsFile)
                    {
                        // For English the plain index page is used. Any other culture is
                        // lower-cased into the file name, e.g. a DisplayCulture of "FR" gives
                        // "/index-fr.html". The English comparison ignores case.
                        topPageFileName = ((App)Application.Current).DisplayCulture.Equals(ViewLanguage.EN, StringComparison.CurrentCultureIgnoreCase) ? 
                                                        "/index.html" : 
                                                        "/index-" + ((App)Application.Current).DisplayCulture.ToLower() + ".html";
                    }
                    else
                    {
                        // Served from a camera, the language travels as a query instead, e.g.
                        // "/?lang=fr".
                        topPageFileName = "/?lang=" + ((App)Application.Current).DisplayCulture;
                    }

                    // ローカル起動時は実行環境のバージョンに応じたxbapのパスをトップページに置き換える
                    if (BrowserInteropHelper.Source.IsFile)
                    {
                        // The runtime major version selects which application file name in the
                        // current URI is replaced by the top-page name. Only the top-page link is
                        // set for local runs; the settings-page link keeps its previous value.
                        if (CLRInfo.GetRuntimeMajorVersion() >= 4)
                        {
                            Control_Button_ToTopPage.NavigateUri = new Uri(BrowserInteropHelper.Source.AbsoluteUri.Replace("/application/adminviewer40.xbap", topPageFileName));
                        }
                        else
                        {
                            // Runtimes older than 4 look for the file name without the "40"
                            // suffix. The replacement works the same way as in the branch above.
                            Control_Button_ToTopPage.NavigateUri = new Uri(BrowserInteropHelper.Source.AbsoluteUri.Replace("/application/adminviewer.xbap", topPageFileName));
                        }
                    }
                    else
                    {
                        Control_Button_ToCameraSettingPage.NavigateUri = new Uri(BrowserInteropHelper.Source.GetLeftPart(UriPartial.Authority) + "/admin/index.html?lang=" + ((App)Application.Current).DisplayCulture);

                        // トップページへのリンク先
                        Control_Button_ToTopPage.NavigateUri = new Uri(BrowserInteropHelper.Source.GetLeftPart(UriPartial.Authority) + topPageFileName);
                    }
                }

                // ローカライズ実行後に部品を表示する
                Control_ScrollViewer_Main.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 表示言語設定を保存する
        /// </summary>
        /// <param name="langMode">表示言語</param>
        public void KeepLangMode(string langMode)
        {
            // 表示言語はGUI表示言語が初期化した後でないと設定できない
            if (Application.Current != null)
            {
                ((App)Application.Current).IsKeepStartingSetup = true;
                // An empty or null argument is stored as the current UI culture name.
                // IsKeepStartingSetup is raised before the registry write, and nothing happens at
                // all when there is no running Application.
                LanguageModeOnRegistry.SetLanguageData(GetModeInSupportedLanguage(langMode));
            }
        }

        /// <summary>
        /// 表示言語が指定されていればそのまま返し 指定が無ければ現在のUIカルチャ名を返す
        /// </summary>
        /// <param name="langMode">表示言語</param>
        private string GetModeInSupportedLanguage(string langMode)
        {
            // Null and empty are treated alike. When called from SetDisplayLang, this runs before
            // the UI culture is changed, so it returns the culture in effect at the time of the
            // call, e.g. "ja-JP".
            if (string.IsNullOrEmpty(langMode))
            {
                // nullを返却せず現在のローカル情報を返却
                return Thread.CurrentThread.CurrentUICulture.Name;
            }

            // Any non-empty value is returned unchecked, so an unsupported code passes straight
            // through to DisplayCulture and CultureInfo.GetCultureInfo.
            return langMode;
        }
        #endregion

        #region プライベートメソッド

        #region 一般
        /// <summary>
        /// ステータスメッセージ部にカメラ情報を表示します。
        /// </summary>
        private void SetStatusMessageFpsPTZISInformation()
        {
            // カメラ情報表示
            if (isConnected)
            {
                // カメラ情報
                // オフライン以外ならFPS、PTZが表示できる
                // フレームレート
                string message = string.Format((string)AdminViewerResource.GetResource("Information_CameraInformationFPS"),
                                                 DoubleForVBAdminTools.ConvertString(this.frameRate, true).TrimEnd('0').TrimEnd('.'));
                // Pan, tilt and zoom are held in hundredths, and int.MinValue marks an unknown
                // value whose part is skipped. Example: a Pan of 4550 is divided to 45.5,
                // formatted, then trailing zeros and dot trimmed, so "45.50" shows as "45.5".
                if (isPTZCamera)
                {
                    // PTZの場合はパン,チルト,ズームが表示される
                    if (currentCameraInformation.Pan != int.MinValue)
                    {
                        // パン
                        message += " " + string.Format((string)AdminViewerResource.GetResource("Information_CameraInformationPan"),
                                                        DoubleForVBAdminTools.ConvertString(currentCameraInformation.Pan / 100.0d, true).TrimEnd('0').TrimEnd('.'));
                    }
                    // Each axis is checked on its own, so a camera reporting only pan and zoom
                    // shows just those two parts.
                    if (currentCameraInformation.Tilt != int.MinValue)
                    {
                        // チルト
                        message += " " + string.Format((string)AdminViewerResource.GetResource("Information_CameraInformationTilt"),
                                                        DoubleForVBAdminTools.ConvertString(currentCameraInformation.Tilt / 100.0d, true).TrimEnd('0').TrimEnd('.'));
                    }
                    // Zoom uses the same hundredths scaling and int.MinValue sentinel as pan and
                    // tilt.
                    if (currentCameraInformation.Zoom != int.MinValue)
                    {
                        // ズーム
                        message += " " + string.Format((string)AdminViewerResource.GetResource("Information_CameraInformationZoom"),
                                                        DoubleForVBAdminTools.ConvertString(currentCameraInformation.Zoom / 100.0d, true).TrimEnd('0').TrimEnd('.'));
                    }
                }
                else
                {
                    // 非PTZでデジタルPTZ中はFIX時の表示か
                    if (currentCameraInformation.CropMode == CurrentCameraInformation.CropModeList.DigitalPTZ
                        && currentCameraInformation.IsFillDigitalPTZ)
                    {
                        // FIX時は「パン」「チルト」「ズーム」の値を表示する
                        message += " " + string.Format((string)AdminViewerResource.GetResource("Information_CameraInformationPan"),
                                                        DoubleForVBAdminTools.ConvertString(currentCameraInformation.DigitalPTZPan / 100.0d, true).TrimEnd('0').TrimEnd('.'));
                        // On a non-PTZ camera, the digital PTZ values are shown only in DigitalPTZ
                        // crop mode with IsFillDigitalPTZ set. All three parts are then appended
                        // together with no sentinel check.
                        message += " " + string.Format((string)AdminViewerResource.GetResource("Information_CameraInformationTilt"),
                                                        DoubleForVBAdminTools.ConvertString(currentCameraInformation.DigitalPTZTilt / 100.0d, true).TrimEnd('0').TrimEnd('.'));
                        // Digital zoom is also divided by 100 before formatting, like the other
                        // digital values.
                        message += " " + string.Format((string)AdminViewerResource.GetResource("Information_CameraInformationZoom"),
                                                        DoubleForVBAdminTools.ConvertString(currentCameraInformation.DigitalPTZZoom / 100.0d, true).TrimEnd('0').TrimEnd('.'));
                    }
                }

                // IS状態
                string isString = string.Empty;
                // Off
                if (currentCameraInformation.IS == CurrentCameraInformation.ISType.Off)
                {
                    // Offの情報を追加
                    isString += " " + (string)AdminViewerResource.GetResource("Other_ISTypeOff");
                }
                else if (currentCameraInformation.IS == CurrentCameraInformation.ISType.On1)
                {
                    // Onの情報を追加
                    isString += " " + (string)AdminViewerResource.GetResource("Other_ISTypeOn1");
                }
                else if (currentCameraInformation.IS == CurrentCameraInformation.ISType.On2)
                {
                    // Onの情報を追加
                    isString += " " + (string)AdminViewerResource.GetResource("Other_ISTypeOn2");
                }

                // isString stays empty when IS is none of Off, On1 or On2, and then the IS part is
                // left out. Otherwise the value already starts with a space from the branches
                // above.
                if (!string.IsNullOrEmpty(isString))
                {
                    // The IS text is placed into the resource format string, and the result is
                    // appended after the FPS and position parts.
                    message += " " + string.Format((string)AdminViewerResource.GetResource("Information_CameraInformationIS"), isString);
                }

                // 情報を表示
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_CameraInformation, message);
                // 常時表示する状態表示部のメッセージとして情報を表示
                SetStatusBarText(message);
            }
        }

        /// <summary>
        /// 状態表示部にメッセージを設定する
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void SetStatusBarText(string message)
        {
            // A null message is turned into an empty string so the helper always receives text.
            if (message == null)
            {
                // An empty string is passed on so a null message still clears the bar text.
                message = string.Empty;
            }

            // Any exception from the status bar helper is swallowed, so a failed status bar update
            // never stops the caller. The status message control has already been updated by then.
            try
            {
                // Called after SetStatusMessage in SetStatusMessageFpsPTZISInformation, so both
                // displays carry the same text.
                XbapFTHelper.SetStatusBarText(message);
            }
            catch
            {
            }
        }

        #endregion 一般

        #region カーソル位置によるメッセージ再表示

        /// <summary>
        /// マウスがコントロールに入った場合に、そのコントロールの説明を表示します。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクト</param>
        /// <param name="e">イベント</param>
        private void Control_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // 発生元がグリッドの場合はその名前で判定する
            Grid senderGrid = sender as Grid;
            // Most hover targets are grids that are identified by name. Non-grid senders are
            // matched by type plus name, and the first matching branch wins.
            string gridName = (senderGrid != null) ? senderGrid.Name : null;

            // The SD card status control is matched by both type and name. The help code shown
            // here is fixed for that control.
            if (sender is SDCardMountStateControl && ((SDCardMountStateControl)sender).Name == Control_UserControl_SDCardStatus.Name)
            {
                // These branches only set the help text. Control_MouseLeave later replaces it with
                // the camera summary.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_SDCardMountStatus);
            }
            else if (senderGrid != null && gridName == Control_Grid_ReceiveImageSize.Name)
            {
                // Receive image size grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_ReceiveImageSize);
            }
            else if (senderGrid != null && gridName == Control_Grid_DisplayImageSize.Name)
            {
                // Display image size grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_DisplayImageSize);
            }
            else if (senderGrid != null && gridName == Control_Grid_FullScreen.Name)
            {
                // Full screen grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_FullScreen);
            }
            else if (senderGrid != null && gridName == Control_Grid_Reconnect.Name)
            {
                // Reconnect grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Reconnect);
            }
            else if (senderGrid != null && gridName == Control_Grid_RecvAudio.Name)
            {
                // Audio receive grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_RecvAudio);
            }
            else if (senderGrid != null && gridName == Control_Grid_SendAudio.Name)
            {
                // Audio send grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_SendAudio);
            }
            else if (senderGrid != null && gridName == Control_Grid_SnapShot.Name)
            {
                // Snapshot grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_SnapShot);
            }
            else if (senderGrid != null && gridName == Control_Grid_SDCardRec.Name)
            {
                // Each grid name maps to one fixed message code; here recording to the SD card.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_RecToSD);
            }
            else if (senderGrid != null && gridName == Control_Grid_Zoom.Name)
            {
                // Zoom grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Zoom);
            }
            else if (senderGrid != null && gridName == Control_Grid_BacklightRevision.Name)
            {
                // Backlight grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_BacklightRevision);
            }
            else if (senderGrid != null && gridName == Control_Grid_ControlRight.Name)
            {
                // Control right grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_ControlRight);
            }
            else if (sender is StatusMessageControl && ((StatusMessageControl)sender).Name == Control_UserControl_StatusMessage.Name)
            {
                // Hovering the status message control itself shows a help text about that area.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_StatusMessage);
            }
            else if (sender is Control.VideoControl && ((Control.VideoControl)sender).Name == Control_UserControl_Video.Name)
            {
                // 映像表示部はカメラ種別と操作状態に応じて説明を切り替える
                if (!isPTZCamera)
                {
                    // The video area help depends on state, checked in this order: FIX cameras
                    // first, then PTZ cameras without control right, then box-zoom mode, and
                    // otherwise vector drag.
                    Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Video_FIX);
                }
                else if (!currentCameraInformation.IsControlRight)
                {
                    // A PTZ camera without control right gets the plain PTZ text whatever the
                    // current operation mode.
                    Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Video_PTZ);
                }
                else if (Control_UserControl_Video.CurrentOperationMode == Control.VideoControl.OperationMode.BoxZoom)
                {
                    // Box zoom is reported only when control right is held and the video control
                    // is in BoxZoom mode.
                    Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Video_BoxZoom);
                }
                else
                {
                    // Every other mode with control right falls through to the vector drag text.
                    Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Video_VectorDrag);
                }
            }
            else if ((senderGrid != null && gridName == Control_Grid_Panorama.Name) || sender is Control.PanoramaControl)
            {
                // The panorama help is shown for the panorama grid or for any PanoramaControl
                // sender, whatever its name.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Panorama);
            }
            else if (senderGrid != null && gridName == Control_Grid_Preset.Name)
            {
                // Preset grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Preset);
            }
            else if (senderGrid != null && gridName == Control_Grid_HomePosition.Name)
            {
                // Home position grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_HomePosition);
            }
            else if (senderGrid != null && gridName == Control_Grid_DigitalPTZ.Name)
            {
                // Digital PTZ grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_DigitalPTZ);
            }
            else if (senderGrid != null && gridName == Control_Grid_ViewerPTZ.Name)
            {
                // Viewer PTZ grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_ViewerPTZ);
            }
            else if (senderGrid != null && gridName == Control_Grid_VectorDragBoxZoom.Name)
            {
                // Vector drag and box zoom selector grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_VectorDragBoxZoom);
            }
            else if (senderGrid != null && gridName == Control_Grid_Event.Name)
            {
                // Event grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_Event);
            }
            else if (senderGrid != null && gridName == Control_Grid_AdminControls.Name)
            {
                // Admin controls grid.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_AdminControl);
            }
            else if (senderGrid != null && gridName == Control_Grid_SDCardUtility.Name)
            {
                // A sender that matches no branch leaves the current status message untouched.
                Control_UserControl_StatusMessage.SetStatusMessage(StatusMessageControl.StatusMessageCode.Information_SDCardUtility);
            }
        }

        /// <summary>
        /// マウスがコントロールから出た場合の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクト</param>
        /// <param name="e">イベント</param>
        private void Control_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving any control puts back the camera summary. When not connected, this sets
            // nothing, so the last help text stays.
            SetStatusMessageFpsPTZISInformation();
        }
        #endregion
        #endregion

        #region スクロールバー状態
        /// <summary>
        /// コンテンツ部のスクロール状態を取得する
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクト</param>
        /// <param name="e">イベント</param>
        private void Control_ScrollViewer_Main_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // 画面縮小により隠された部分を表示させるためスクロールバーの位置に応じて位置を変更する
            Control_StackPanel_JumpPageButtons.Margin = new Thickness(Math.Max((Control_ScrollViewer_Main.HorizontalOffset + Control_ScrollViewer_Main.ViewportWidth - Control_StackPanel_JumpPageButtons.ActualWidth - 16), 16), 8, 0, 0);
        }
        #endregion

        #region SDカード有効ボタン
        /// <summary>
        /// SDカード書き込み読み込みボタンのクリックイベント
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクト</param>
        /// <param name="e">イベント</param>
        private void Control_Button_SDCardUtility_Click(object sender, RoutedEventArgs e)
        {
            // All conditions must hold: a running Application, browser hosting, and connection
            // data with non-empty host, user and password. Otherwise the click does nothing except
            // mark the event handled.
            if (Application.Current != null && BrowserInteropHelper.Source != null && currentCameraInformation.ConnectData != null &&
                !string.IsNullOrEmpty(currentCameraInformation.ConnectData.HostName) &&
                !string.IsNullOrEmpty(currentCameraInformation.ConnectData.UserName) &&
                !string.IsNullOrEmpty(currentCameraInformation.ConnectData.Password) )
            {
                // Setting the flag and refreshing right away disables the button whatever the
                // conflict check returns, which keeps the launcher from being started twice.
                isRecordOpening = true;
                // With isRecordOpening true, the refresh below leaves the button disabled whatever
                // CheckConflict returns.
                SetEnableSDCardUtilityButton();
                // 接続情報の保持
                currentCameraInformation.ConnectData.CamType = (isPTZCamera ? ConnectionData.CameraType.PTZ : ConnectionData.CameraType.FIX);
                // CamType is filled in before SetConnectionData, so the saved connection data
                // carries the camera type.
                currentCameraInformation.ConnectData.SetConnectionData();
                // 表示言語を保存する
                LanguageModeOnRegistry.SetLanguageData(((App)Application.Current).DisplayCulture);

                // 起動するxbapファイル名
                string Record_HTMLFileName = string.Empty;
                // 起動URLの作成
                string sdCardURL = null;
                // .NET4環境の場合
                if (Selnevel.Common.Tools.CLRInfo.GetRuntimeMajorVersion() >= 4)
                {
                    // .NET 4環境下では、管理者設定画面のURLから、アドレスを取得する
                    sdCardURL = BrowserInteropHelper.Source.AbsoluteUri.Replace("adminviewer40.xbap", Record_HTMLFileName = "record40.xbap");
                }
                // 従来の環境の場合
                else
                {
                    // 従来の環境下では、管理者設定画面のURLから、アドレスを取得する
                    sdCardURL = BrowserInteropHelper.Source.AbsoluteUri.Replace("adminviewer.xbap", Record_HTMLFileName = "record.xbap");
                }
                // ローカル実行の場合でなければ言語を付加して更新する
                if (!BrowserInteropHelper.Source.IsFile)
                {
                    // The language query is added only for server URLs. Local file URLs get no
                    // query here, which is why the pid separator below depends on IsFile.
                    sdCardURL += "?lang=" + ((App)Application.Current).DisplayCulture;
                }
                // The process ID, window size and search timer are prepared only when the browser
                // opens pop-ups in a new window. The hyperlink navigation further down happens in
                // either case.
                if (BrowserSettingStatus.GetPopupsUseNewWindow() == BrowserSettingStatus.WindowPopupType.New)
                {
                    //
                    // 起動先から本プロセスを識別できるようにプロセスIDをURLに付加する
                    //
                    string processId = Process.GetCurrentProcess().Id.ToString();

                    // パラメーター取得
                    string serverIP = currentCameraInformation.ConnectData.HostName;
                    // A host ending in ']' is a bracketed address without a port and is kept
                    // whole. Any other host containing a colon has everything from its last colon
                    // removed.
                    if (!serverIP.EndsWith("]"))
                    {
                        // Splitting on ':' only counts the colons; the trimming itself uses
                        // LastIndexOf.
                        string[] serverIPArray = serverIP.Split(':');
                        if (2 <= serverIPArray.Length)
                        {
                            // IPアドレス v4 として見えるのでポート部分を落として捨てる
                            serverIP = serverIP.Remove(serverIP.LastIndexOf(':'));
                        }
                    }

                    sdCardURL += (BrowserInteropHelper.Source.IsFile) ? "?" : "&";
                    // The pid value is also placed in the timer Tag below, so both carry the same
                    // ID.
                    sdCardURL += "pid=" + processId;

                    //
                    // 起動先ウィンドウのサイズ（高DPI環境では補正する）
                    //
                    int width = (int)AdminViewerResource.GetResource("Other_Width_Record");
                    // The base window size comes from resources and is cast straight to int.
                    int height = (int)AdminViewerResource.GetResource("Other_Height_Record");
                    // 96 is the default when GetDpi does not change the values.
                    float dpiX = 96.0f, dpiY = 96.0f;
                    // GetDpi writes the DPI of the main window through the ref arguments.
                    XbapFTHelper.GetDpi(((App)Application.Current).MainWindow, ref dpiX, ref dpiY);
                    // Scaling applies only when both axes are at least 120 DPI. Other settings
                    // keep the resource size.
                    if (120.0f <= dpiX && 120.0f <= dpiY)
                    {
                        // Sizes are scaled by 1.25, rounded up, and given fixed extra pixels: a
                        // width of 800 becomes 1003 and a height of 600 becomes 758.
                        width = (int)(Math.Ceiling(width * 1.25)) + 3;
                        // Height gets 8 extra pixels after scaling, while width gets 3.
                        height = (int)(Math.Ceiling(height * 1.25)) + 8;
                    }

                    //
                    // ブラウザーがフルスクリーン表示でない場合のみ
                    // 起動先ウィンドウの検索を行う
                    //
                    object fullScreen = RegistryControlForVBAdminTools.ReadRegistryValue(REGISTRY_SUB_KEY_NAME_IEMAIN, REGISTRY_KEY_FULLSCREEN);
                    // The window search is skipped only when the registry value is a string equal
                    // to "yes", ignoring case. A missing or non-string value counts as not full
                    // screen.
                    if ((false == (fullScreen is string))
                        || !((string)fullScreen).Equals("yes", StringComparison.OrdinalIgnoreCase))
                    {
                        //
                        // ウィンドウ検索タイマーに検索条件を渡して起動する
                        //
                        this.searchWindowTimerForRecord.Tag = new object[] {
                        Record_HTMLFileName,
                        processId,
                        (string)AdminViewerResource.GetResource("Other_RecordApplicationName"),
                        serverIP,
                        width,
                        height
                    };
                        // Tag is set before Start, holding six entries in this fixed order: file
                        // name, process ID, application name, server address, width and height.
                        // Anything reading the Tag depends on that order.
                        this.searchWindowTimerForRecord.Start();
                    }
                }
                // The built URL is opened by clicking the hidden hyperlink, which lets the browser
                // handle navigation and pop-up placement.
                Control_Hyperlink_SDCardUtility.NavigateUri = new Uri(sdCardURL);
                // DoClick fires the navigation right after the search timer has been started.
                Control_Hyperlink_SDCardUtility.DoClick();
            }
            // The click is marked handled even when the preconditions fail, so it does not travel
            // further up the element tree.
            e.Handled = true;
        }
        /// <summary>
        /// Timer tick handler that re-evaluates the SD card button on each tick.
        /// </summary>
        private void CheckMutexTimer(object sender, EventArgs e)
        {
            // Each tick repeats the conflict check, which lets the button become enabled again
            // once the recording launcher's state changes.
            SetEnableSDCardUtilityButton();
        }
        /// <summary>
        /// Enables the SD card button only when CheckConflict returns true and no launch is
        /// pending. While a launch is pending, one false result clears the flag. A later true
        /// result then re-enables the button.
        /// </summary>
        private void SetEnableSDCardUtilityButton()
        {
            // A new ExclusiveStartControl is created for every check and closed with End before
            // returning.
            var ex = new Selnevel.Common.Tools.ExclusiveStartControl();
            // The check is made for the AdminViewerOpenRecord name, and its result is used both to
            // clear the pending flag and to enable the button.
            var enable = ex.CheckConflict(Selnevel.Common.Tools.ExclusiveStartControl.AdminToolsNames.AdminViewerOpenRecord);
            // The pending flag is only ever cleared here, never set, so a true result leaves an
            // existing launch pending.
            if (isRecordOpening)
            {
                // Example: pending with CheckConflict false clears the flag, but the button stays
                // disabled on this tick.
                isRecordOpening = enable;
            }
            // The button is enabled only for a true result with no launch pending.
            Control_Button_SDCardUtility.IsEnabled = (enable) && (!isRecordOpening);
            // End is called after the check but outside any try block, so it is skipped if
            // CheckConflict throws.
            ex.End();
        }
        #endregion
        #endregion
    }
}
