/*
 * Shows the four custom memory slots of a camera and registers the camera's current state into a
 * chosen slot. The host passes fresh camera data to CameraInformationCompleted. It records control
 * right and the pan, tilt and zoom values and limits, and on its first call it decides whether PTZ
 * is available and starts reading slot 1. Each finished camera command comes back through
 * ControlCameraCompleted, which chains the reads of slots 2 to 4, chains the registration steps
 * and rereads a slot after it is written. Shared flags keep these steps in order, and
 * CloseCameraProcess resets them so the next camera data counts as a first load.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Selnevel.AdminTool.AdminViewer.Tool;
using Selnevel.Common.NetWork.WVHttp;

using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.AdminViewer.Control
{
	/**
	 * カメラ制御　カスタムメモリ設定のコントロールです 
	 * <para>作成日：2014/09/05</para>
	 */
	public partial class CustomMemorySettingControl : UserControl
	{
		/// <summary>頂点取得時　カメラ情報格納用クラス</summary>
		private CurrentCameraInformation currentCameraInformation = new CurrentCameraInformation();
		/// <summary>カスタムメモリの現在設定値格納用</summary>
		private OperateDayNightCameraControlParameter[] customMemoryInfomations;
		/// <summary>カスタムメモリ情報表示用格納データ</summary>
		private ObservableCollection<CustomMemoryItem> settingDataList = new ObservableCollection<CustomMemoryItem>();

		/// <summary>カメラ情報取得文字列(SVシリーズ)</summary>
		private String[] cameraInfoParameters =new string[] {
			"s.control",
			"c.1.pan",
			"c.1.pan.max",
			"c.1.pan.min",
			"c.1.pan.limit.min",
			"c.1.tilt",
			"c.1.tilt.max",
			"c.1.tilt.min",
			"c.1.tilt.limit.min",
			"c.1.zoom",
			"c.1.zoom.max",
			"c.1.zoom.min",
			"c.1.focus"
		};

		/// <summary>
		/// cameraInfoParametersで取得したカメラ情報の並びの順のクラス型
		/// </summary>
		private Type[] cameraInfoParametersType = new Type[] {
			typeof(string),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(string)
		};

		/// <summary>カメラ情報取得インデックス</summary>
		private enum CameraInfoParameter
		{
			/// <summary>
			/// Each member is the index of the matching entry in cameraInfoParameters and
			/// cameraInfoParametersType, and CameraInformationCompleted casts the array index to
			/// this enum. An entry that is added or moved must change all three lists at the same
			/// position. Otherwise a value lands in the wrong field, or the int unboxing fails.
			/// </summary>
			ControlRight,
			Pan,
			PanControlLimitMax,
			PanControlLimitMin,
			PanMovableLimitMin,
			Tilt,
			TiltControlLimitMax,
			TiltControlLimitMin,
			TiltMovableLimitMin,
			Zoom,
			ZoomControlLimitMax,
			ZoomControlLimitMin,
			Focus
		}

		#region プロパティ
		/// <summary>自動制御設定子コントロールの表示状態プロパティ</summary>
		public bool IsOpenCustomMemoryAutoControlSetting
		{
			// The toggle's checked state is the only storage for this property. Assigning it
			// changes the toggle without notifying the host, because only the Click handler
			// invokes OpenCloseAutoSettingControl.
			get { return Control_ToggleButton_CustomMemoryAutoSettingButton.IsChecked.Value; }
			set { Control_ToggleButton_CustomMemoryAutoSettingButton.IsChecked = value; }
		}

		private bool onCurrentPTZ
		{
			// True when the user asked to store the current pan, tilt and zoom with the slot. It
			// decides which command the register click sends and what follows when a
			// CustomMemoryRegister completes.
			get { return Control_CheckBox_CustomMemoryCurrentPTZ.IsChecked.Value; }
			set { Control_CheckBox_CustomMemoryCurrentPTZ.IsChecked = value; }
		}

		private bool isUsedPTZ
		{
			// The checkbox's visibility doubles as the PTZ flag, so no separate field exists.
			// False uses Hidden rather than Collapsed, which keeps the checkbox's layout space.
			// Because the setter touches a control, CameraInformationCompleted sets it inside
			// Dispatcher.Invoke.
			get { return Control_CheckBox_CustomMemoryCurrentPTZ.Visibility == Visibility.Visible; }
			set
			{
				if (value)
				{
					Control_CheckBox_CustomMemoryCurrentPTZ.Visibility = Visibility.Visible;
				}
				else
				{
					Control_CheckBox_CustomMemoryCurrentPTZ.Visibility = Visibility.Hidden;
				}
			}
		}
		#endregion


		/// <summary>クリックした位置格納用</summary>
		private Point clickPoint = new Point(-1d, -1d);
		/// <summary>カメラ情報取得後、操作が可能であるかどうか</summary>
		private bool isControlRight = false;
		/// <summary>
		/// Set when a CustomMemorySetting command completes. After the first round of reads, the
		/// next GetCustomMemory reply only clears this flag instead of redrawing the list.
		/// </summary>
		private bool isCustomMemoryApply = false;
		/// <summary>
		/// True until the first CameraInformationCompleted call, which is the only call that
		/// detects PTZ support and starts reading the slots. CloseCameraProcess sets it back to
		/// true.
		/// </summary>
		private bool isFirstLoad = true;
		/// <summary>
		/// True while the slots are read one after another after the first load. During that time
		/// each GetCustomMemory reply requests the next slot instead of redrawing the list.
		/// </summary>
		private bool isFirstGetCustomMemory = true;
		/// <summary>フォーカスが使われているかどうか</summary>
		private bool isUsedFocus = false;

		#region デリゲート
		/// <summary>
		/// [デリゲート] 自動制御設定子画面を開閉することを要求する時のデリゲートです。
		/// </summary>
		/// <param name="isOpen">子画面を開くか？</param>
		/// <param name="offset">クリックした位置</param>
		public delegate void OpenCloseAutoSettingControlDelegate(bool isOpen, Point offset);
		/// <summary>
		/// Invoked by the auto-setting toggle with its new checked state and the last click
		/// position relative to MainPage. When it is null, the toggle click has no further effect.
		/// </summary>
		public OpenCloseAutoSettingControlDelegate OpenCloseAutoSettingControl;

		/// <summary>
		/// [デリゲート] カメラ制御要求する時のデリゲートです。
		/// </summary>
		public MainPage.ControlCameraDelegate ControlCamera;
		#endregion


		#region カスタムメモリページ表示名称
		/// <summary>ページタイトル表記切替</summary>
		public void SetDisplayLang()
		{
			// The resource is a format string that takes the slot number. The combo is rebuilt
			// with entries for slots 1 to 4, so item index i stands for ParamNum i + 1 throughout
			// this control.
			string strED = (string)AdminViewerResource.GetResource("Other_CustomMemorySettingItem");
			// Clearing Items drops the selection, so the index is saved first and restored after
			// the rebuild.
			int selectedIndex = Control_ComboBox_CustomMemory_RegistDestination.SelectedIndex;
			Control_ComboBox_CustomMemory_RegistDestination.Items.Clear();
			for (int index = 1; index <= 4; index++)
			{
				Control_ComboBox_CustomMemory_RegistDestination.Items.Add(String.Format(strED, index));
			}
			Control_ComboBox_CustomMemory_RegistDestination.SelectedIndex = selectedIndex;

			// With no selection SelectedIndex is -1, so the title is formatted with 0; with index
			// 2 the title shows slot 3.
			Control_Label_CustomMemorySettingTitle.Content = String.Format((string)AdminViewerResource.GetResource("Other_CustomMemorySettingItem"), Control_ComboBox_CustomMemory_RegistDestination.SelectedIndex + 1);
		}
		#endregion


		/**
		 * [コントローラ] コンストラクタ（初期化） 
		 * <para>作成日：2014/09/05</para>
		 */
		public CustomMemorySettingControl()
		{
			InitializeComponent();
			Control_ListView_CustomMemorySettingValue.DataContext = settingDataList;
		}

		#region カメラ処理終了時
		/**
		* [FLOW] カメラ処理終了時
		* <para>カメラ処理終了時の処理 </para>
		* 
		* <para>作成日：2014/09/05</para>
		*/
		public void CloseCameraProcess()
		{
			// Restoring every flag to its initial value makes the next CameraInformationCompleted
			// act as a first load: PTZ support is detected again and the slots are reread in
			// sequence. The slot array is kept until that first load replaces it.
			isFirstLoad = true;
			isUsedPTZ = false;
			isUsedFocus = false;
			isFirstGetCustomMemory = true;
			this.clickPoint = new Point(-1.0, -1.0);
			this.isControlRight = false;
			this.isCustomMemoryApply = false;

			// A fresh object keeps the limits of the previous session out of the range check in
			// the register click.
			this.currentCameraInformation = new CurrentCameraInformation();
			
			// カスタムメモリ登録先選択
			Control_CheckBox_CustomMemoryCurrentPTZ.IsChecked = false;
			// Index -1 clears the selection, and the SelectionChanged handler returns early for
			// it, so the list is not redrawn from old slot data.
			Control_ComboBox_CustomMemory_RegistDestination.SelectedIndex = -1;

			// isControlRight is now false, so this disables the register button.
			SetButtonStatus();
		}
		#endregion


		#region カメラ情報取得完了時の処理
		/**
		* [FLOW] カメラ情報取得完了時の処理
		* <para>カメラ情報取得完了時の処理 </para>
		* @param cameraInfo ：カメラの情報格納クラス
		* 
		* <para>作成日：2014/09/05</para>
		*/
		public void CameraInformationCompleted(CameraInformation cameraInfo)
		{
			// 取得した最新の情報を取得する
			CameraInformation.CameraOperator[] tmpOperator;
			// Asks for the latest values of the keys in cameraInfoParameters, converted to the
			// types in cameraInfoParametersType. The result has one entry per key, in the same
			// order, which the switch below relies on.
			Object[] tmpInformationArray = cameraInfo.GetLastCameraInformationArray(
				this.cameraInfoParameters,
				this.cameraInfoParametersType,
				out tmpOperator);

			for (int index = 0; index < tmpInformationArray.Length; index++)
			{
				// Null entries are skipped, so their fields keep the value from an earlier call or
				// from the fresh CurrentCameraInformation.
				if (tmpInformationArray[index] != null)
				{
					switch ((CameraInfoParameter)index)
					{
						case CameraInfoParameter.ControlRight:
							// Control right holds whenever the returned string contains enabled.
							// SetButtonStatus touches a control, so it runs through
							// Dispatcher.Invoke, which waits until the UI thread has run it.
							this.isControlRight = ((String)tmpInformationArray[index]).Contains("enabled");
							this.Dispatcher.Invoke(new Action(() =>
							{
								SetButtonStatus();
							}));
							break;
						case CameraInfoParameter.Pan:
							// These int casts unbox the values that cameraInfoParametersType
							// requested as int for these positions.
							this.currentCameraInformation.Pan = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.PanControlLimitMax:
							this.currentCameraInformation.PanControlLimitMax = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.PanControlLimitMin:
							this.currentCameraInformation.PanControlLimitMin = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.PanMovableLimitMin:
							this.currentCameraInformation.PanMovableLimitMin = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.Tilt:
							this.currentCameraInformation.Tilt = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.TiltControlLimitMax:
							this.currentCameraInformation.TiltControlLimitMax = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.TiltControlLimitMin:
							this.currentCameraInformation.TiltControlLimitMin = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.TiltMovableLimitMin:
							this.currentCameraInformation.TiltMovableLimitMin = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.Zoom:
							this.currentCameraInformation.Zoom = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.ZoomControlLimitMax:
							this.currentCameraInformation.ZoomControlLimitMax = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.ZoomControlLimitMin:
							this.currentCameraInformation.ZoomControlLimitMin = (int)tmpInformationArray[index];
							break;
						case CameraInfoParameter.Focus:
							// Only the presence of a focus value matters here. It turns on the
							// focus row in the list, and only CloseCameraProcess turns it off
							// again.
							this.isUsedFocus = true;
							break;
						default:
							break;
					}
				}
			}


			// 初回取得時はこちら
			if (this.isFirstLoad)
			{
				// Cleared before any other work, so later camera updates only refresh values and
				// never restart the slot reads.
				this.isFirstLoad = false;
				this.Dispatcher.Invoke(new Action(() => 
					{
						// PTZ counts as available only when both movable minimums were reported; a
						// value still at Int32.MinValue is treated as missing.
						if (this.currentCameraInformation.PanMovableLimitMin != Int32.MinValue &&
							this.currentCameraInformation.TiltMovableLimitMin != Int32.MinValue)
						{
							this.isUsedPTZ = true;
						}
						else
						{
							// PTZ制御対象機種でない
							this.isUsedPTZ = false;
						}
					}));

				// カメラ情報を取得したら、カスタムメモリ設定を取得
				if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
				{
					// A new four-slot array, matching the combo's four entries, is created before
					// slot 1 is requested. ControlCameraCompleted stores each reply at ParamNum -
					// 1 and then asks for the next slot until all four are in.
					this.customMemoryInfomations = new OperateDayNightCameraControlParameter[4];
					((App)Application.Current).WVHttpMan.ControlCamera(false, 
						new OperateDayNightCameraControlParameter() 
						{
							ParamNum = 1,
							Command = OperateDayNightCameraControlParameter.CommandList.GetCustomMemory
						});
				}
			}

		}
		#endregion



		#region カメラ制御完了時の処理
		/**
		* [FLOW] カメラ制御完了時の処理
		* <para>カメラ制御完了時の処理 </para>
		* 
		* <para>作成日：2014/09/05</para>
		*/
		public void ControlCameraCompleted(OperateDayNightCameraControlParameter controlCameraParam)
		{
			// Replies for slots outside 1 to 4 are dropped before any flag or array access, which
			// keeps ParamNum - 1 inside the four-slot array. Such replies also skip the button
			// refresh at the end.
			if(controlCameraParam.ParamNum < 1 || 4 < controlCameraParam.ParamNum)
			{
				return;
			}

			#region カスタムメモリ設定完了時
			if (controlCameraParam.Command == OperateDayNightCameraControlParameter.CommandList.CustomMemorySetting)
			{
                // Marks that the next reread follows an applied setting, so that GetCustomMemory
                // reply is consumed without redrawing the list.
                this.isCustomMemoryApply = true;
			}
			#endregion
			#region カスタムメモリ登録時
			else if (controlCameraParam.Command == OperateDayNightCameraControlParameter.CommandList.CustomMemoryRegister)
			{
				// 画角を登録する設定であった場合は、画角を含めたカスタムメモリ登録を続けて行う
				if (onCurrentPTZ)
				{
					// Registration with the current view takes two commands. This
					// CustomMemoryRegister has finished, so CustomMemoryRegisterNotPTZ is now sent
					// for the same slot, and its completion shows the save message and rereads the
					// slot.
					OperateDayNightCameraControlParameter retParam = new OperateDayNightCameraControlParameter()
					{
						Command = OperateDayNightCameraControlParameter.CommandList.CustomMemoryRegisterNotPTZ,
						ParamNum = controlCameraParam.ParamNum
					};

					// The command is sent only while the host delegate is set and control right is
					// held. Otherwise the chain stops here and no save message appears.
					if (this.ControlCamera != null && this.isControlRight)
					{
						this.ControlCamera(false, retParam);
					}
				}
				// 画角を登録する設定でない場合は、自前でカスタムメモリ情報を再取得する
				else
				{
					// 設定完了メッセージ表示＆情報再取得
					AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Information_CustomMemorySetting_SaveSusccess);
					// Without the view step the registration is complete, so the slot is reread
					// directly through the application's WVHttpMan rather than through the
					// ControlCamera delegate.
					if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
					{
						((App)Application.Current).WVHttpMan.ControlCamera(false,
							new OperateDayNightCameraControlParameter()
							{
								ParamNum = controlCameraParam.ParamNum,
								Command = OperateDayNightCameraControlParameter.CommandList.GetCustomMemory
							});
					}
				}
			}
			#endregion
			#region カスタムメモリ設定を行ったｰｰ通常登録時
			else if (controlCameraParam.Command == OperateDayNightCameraControlParameter.CommandList.CustomMemoryRegisterNotPTZ)
			{
				// 保存完了メッセージ表示＆情報再取得
				AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Information_CustomMemorySetting_SaveSusccess);
				// The second step of a registration with the current view has finished, so the
				// same slot is reread and the list shows what the camera stored.
				if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
				{
					((App)Application.Current).WVHttpMan.ControlCamera(false,
						new OperateDayNightCameraControlParameter()
						{
							ParamNum = controlCameraParam.ParamNum,
							Command = OperateDayNightCameraControlParameter.CommandList.GetCustomMemory
						});
				}
			}
			#endregion

			#region 画角操作時
			else if (controlCameraParam.Command == OperateDayNightCameraControlParameter.CommandList.IsPTZOperation)
			{
				// The register click sends IsPTZOperation when PTZ exists but the current view is
				// not to be stored. Once it finishes, CustomMemoryRegister is sent for the same
				// slot. Since onCurrentPTZ is false, that completion takes the branch without the
				// view: it shows the message and rereads.
				OperateDayNightCameraControlParameter retParam = new OperateDayNightCameraControlParameter()
				{
					ParamNum = controlCameraParam.ParamNum,
					Command = OperateDayNightCameraControlParameter.CommandList.CustomMemoryRegister
				};

				if (this.ControlCamera != null && this.isControlRight)
				{
					this.ControlCamera(false, retParam);
				}
			}
			#endregion

			#region カスタムメモリ情報取得時
			else if (controlCameraParam.Command == OperateDayNightCameraControlParameter.CommandList.GetCustomMemory)
			{
				// カスタムメモリ情報を格納
                this.customMemoryInfomations[controlCameraParam.ParamNum - 1] = controlCameraParam;

				// 初回のみ　次の命令を打つ処理
				if (this.isFirstGetCustomMemory)
				{
					// First round only: the reply for slot n requests slot n + 1 while n + 1 is at
					// most the array length of four. For example, the reply for slot 2 requests
					// slot 3, and the reply for slot 4 ends the round.
					if (controlCameraParam.ParamNum + 1 <= this.customMemoryInfomations.Length)
					{
						OperateDayNightCameraControlParameter retParam = new OperateDayNightCameraControlParameter()
						{
							ParamNum = controlCameraParam.ParamNum + 1,
							Command = OperateDayNightCameraControlParameter.CommandList.GetCustomMemory
						};

						if (Application.Current != null && ((App)Application.Current).WVHttpMan != null)
						{
							((App)Application.Current).WVHttpMan.ControlCamera(false, retParam);
						}
					}
					// 取得できないものはなしで終了
					else
					{
						// From now on, GetCustomMemory replies redraw the list unless an applied
						// setting is pending.
						this.isFirstGetCustomMemory = false;

						// カスタムメモリ登録先選択
						this.Dispatcher.Invoke(new Action(() => 
						{
							// If the index actually changes, SelectionChanged also sets the title
							// and draws slot 1. The explicit call below draws slot 1 even when the
							// index was already 0.
							Control_ComboBox_CustomMemory_RegistDestination.SelectedIndex = 0;
							SetCustomMemorySetting(this.customMemoryInfomations[0]);
						}));
					}
				}
                else if (this.isCustomMemoryApply == false)
                {
					this.Dispatcher.Invoke(new Action(() => 
					{
						// Redraws the list from the slot that was just reread, which is the slot
						// selected when the register button was clicked.
						SetCustomMemorySetting(this.customMemoryInfomations[controlCameraParam.ParamNum - 1]);
					}));
                }
                else
                {
                    // Consumes the flag set by a CustomMemorySetting completion, so only one
                    // reread goes undrawn.
                    this.isCustomMemoryApply = false;
                }
			}
			#endregion

			// Runs for every reply for slots 1 to 4. It re-enables the register button that the
			// click disabled, as long as control right is held.
			this.Dispatcher.Invoke(new Action(() =>
				{
					SetButtonStatus();
				}));
		}
		#endregion
		

		#region 自動制御設定の文言をセット
		/// <summary>
		/// 現在の自動制御設定を表示する
		/// </summary>
		public void SetAutoControlSetting(CustomMemoryInfomation.AutoControlSetting status)
		{
			// A status value without a case leaves the label empty.
			String message = "";

			switch (status)
			{
				///--------------------
				/// 使わない
				///--------------------
				case CustomMemoryInfomation.AutoControlSetting.NotUse:
					message = (String)AdminViewerResource.GetResource("Other_AutoControlSetting_NotUse");
					break;
				///--------------------
				/// 使う　昼夜連動
				///--------------------
				case CustomMemoryInfomation.AutoControlSetting.DayNightChenged:
					message = (String)AdminViewerResource.GetResource("Other_AutoControlSetting_Use_DayNightChanged");
					break;
				///--------------------
				/// 使う　時間幹深
				///--------------------	
				case CustomMemoryInfomation.AutoControlSetting.Timer:
					message = (String)AdminViewerResource.GetResource("Other_AutoControlSetting_Use_Timer");
					break;

			}


			Control_Label_CurrentAutoControlSetting.Content = message;
		}
		#endregion						


		#region ボタン渡すボタンの状態
		/// <summary>
		/// 登録ボタンの有効・無効分け
		/// </summary>
		private void SetButtonStatus()
		{
			// 制御権を持っていない場合は、登録を不可にする
			if (this.isControlRight)
			{
				// The register button follows control right alone. Callers that may run off the UI
				// thread reach this method through the Dispatcher.
				Control_Button_CustomMemoryRegist.IsEnabled = true;
			}
			else
			{
				Control_Button_CustomMemoryRegist.IsEnabled = false;
			}
		}
		#endregion

		#region 現在のカスタムメモリ設定の視認のボタンクリック
		/// <summary>自動制御設定子画面の開閉ボタン</summary>
		private void Control_ToggleButton_CustomMemoryAutoSettingButton_Click(object sender, RoutedEventArgs e)
		{
			// The host receives the toggle's new checked state and the point recorded by the
			// preview mouse-up handler. That point stays at (-1, -1) until a mouse click has been
			// seen, for example when the toggle is first used from the keyboard.
			if (OpenCloseAutoSettingControl != null)
			{
				OpenCloseAutoSettingControl(Control_ToggleButton_CustomMemoryAutoSettingButton.IsChecked.Value, clickPoint);
			}
		}
		/// <summary>メインページの表示内容を取得するために、クリックされた座標を保管しておく</summary>
		private void Control_ToggleButton_CustomMemoryAutoSettingButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The tunneling preview mouse-up runs before the toggle raises Click on release, so
			// clickPoint already holds this click's position when the Click handler passes it on.
			// The point is recorded only when the main window shows a MainPage.
			if (Application.Current != null && Application.Current.MainWindow != null && 
				Application.Current.MainWindow.Content is MainPage)
			{
				this.clickPoint = e.GetPosition((MainPage)Application.Current.MainWindow.Content);
			}
		} 
		#endregion


		#region カスタムメモリ登録ボタンの押下
		/// <summary>
		/// カスタムメモリ結果ボタンの押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Button_CustomMemoryRegist_Click(object sender, RoutedEventArgs e)
		{
			// 画角を登録する場合は、制限範囲外であればメッセージでOKを押していないと登録ができないようにする
			if (this.isUsedPTZ && this.onCurrentPTZ)
			{
				// 画角に制限がかかっていたら
				if (this.currentCameraInformation.Pan < this.currentCameraInformation.PanControlLimitMin ||
					this.currentCameraInformation.PanControlLimitMax < this.currentCameraInformation.Pan ||
					this.currentCameraInformation.Tilt < this.currentCameraInformation.TiltControlLimitMin ||
					this.currentCameraInformation.TiltControlLimitMax < this.currentCameraInformation.Tilt ||
					this.currentCameraInformation.Zoom < this.currentCameraInformation.ZoomControlLimitMin ||
					this.currentCameraInformation.ZoomControlLimitMax < this.currentCameraInformation.Zoom)
				{
					// 問い合わせを行い、「いいえ」であれば制御を停止する
					if (AdminViewerMessageBox.ShowMessage(((App)Application.Current).MsgBoxEx, AdminViewerMessageBox.MessageCode.Information_CustomMemorySetting_ViewRestriction) == MessageBoxResult.No)
					{
						// Reached only when the current view is to be stored and pan, tilt or zoom
						// lies outside its control limits, for example pan 500 with
						// PanControlLimitMax 400. Answering No cancels the registration; any other
						// answer goes on to register.
						return;
					}
				}
			}

			OperateDayNightCameraControlParameter controlParam = new OperateDayNightCameraControlParameter();
			// Combo index i means slot i + 1, the same numbering that ControlCameraCompleted
			// checks against 1 to 4.
			controlParam.ParamNum = Control_ComboBox_CustomMemory_RegistDestination.SelectedIndex + 1;

			// PTZを使う設定の場合
			if (this.isUsedPTZ && this.onCurrentPTZ == false)
			{
				// PTZが使われている場合は、登録行うかチェック処理を動かす
				controlParam.Command = OperateDayNightCameraControlParameter.CommandList.IsPTZOperation;
			}
			else
			{
				// カメラに現在の情報を取得して、登録する
				controlParam.Command = OperateDayNightCameraControlParameter.CommandList.CustomMemoryRegister;
			}

			// With PTZ but without storing the view, IsPTZOperation goes first and its completion
			// sends CustomMemoryRegister; otherwise CustomMemoryRegister is sent at once. Nothing
			// is sent without the delegate or control right, and the button then stays enabled.
			if (this.ControlCamera != null && this.isControlRight)
			{
				this.ControlCamera(false, controlParam);
				// The button stays disabled until a reply for slots 1 to 4 reaches SetButtonStatus
				// at the end of ControlCameraCompleted.
				this.Dispatcher.Invoke(new Action(() => 
				{
					// 新たにメモリを取得するまでボタンを押下できないようにする
					this.Control_Button_CustomMemoryRegist.IsEnabled = false;
				}));
			}
		}
		#endregion


		#region 表示データの作成
		/// <summary>
		/// 表示データの作成
		/// </summary>
		/// <param name="param"></param>
		private void SetCustomMemorySetting(OperateDayNightCameraControlParameter param)
		{
			// The list is rebuilt from scratch for the given slot. Rows appear in the order of the
			// Add calls below, and settings that do not apply in the slot's current modes get an
			// empty value.
			Control_ListView_CustomMemorySettingValue.Items.Clear();

			// PTZがあるなしで表示項目が変わる
			if (this.isUsedPTZ)
			{
				#region PTZありの場合
				// Pan, tilt and zoom rows exist only when PTZ was detected at first load.
				Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationPan"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Pan) });
				Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationTilt"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Tilt) });
				Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationZoom"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Zoom) });
				#endregion
			} 


			#region PTZ問わない設定
			// The rows from here on are added for every camera, except for the focus row.
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationSmartShadeMode"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Shade) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationSmartShadeLevel"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.ShadeLevel) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationHazeMode"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Defog) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationHazeLevel"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.DefogLevel) });

			if (isUsedFocus)
			{
				// The focus row appears only when the camera data included a focus value.
				Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationFocusMode"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Focus) });
			}
			
			// The exposure mode decides which of the shutter speed and slow shutter rows gets a
			// value; the other row stays empty.
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationExposure"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Exposure) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationExposureCompensation"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Brightness) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationMeteringMode"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.PhotometryMode) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationShutterSpeed"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.ShutterSpeed) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationSlowShutter"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.SlowShutter) });

			// The white balance row and both gain rows are empty when the slot's DayNight is Off.
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.WhiteBalance) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationRGain"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.RGain) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationBGain"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.BGain) });

			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationNoiseReduction"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.NoiseReduction) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationSharpness"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.ApertureCompensation) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationSaturation"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.Saturation) });
			Control_ListView_CustomMemorySettingValue.Items.Add(new CustomMemoryItem() { Title = (string)AdminViewerResource.GetResource("Other_SettingConfirmationNightVision"), Value = GetStringFromCustomMemInfo(param, CustomMemInfoList.DayNightSetting) });
			#endregion

		}

		/// <summary>取得パラメータの種類格納用の配列の並び順のEnum</summary>
		private enum CustomMemInfoList
		{
			/// <summary>
			/// These values only select a case in GetStringFromCustomMemInfo. The displayed order
			/// comes from SetCustomMemorySetting, so reordering this enum changes nothing on
			/// screen.
			/// </summary>
			Pan,							// 通常ー画角
			Tilt,							// 通常ー傾き
			Zoom,							// 通常ーズーム
			Shade,							// 逆光補正ー設定モード
			ShadeLevel,						// 逆光補正ー補正レベル
			Defog,							// ヘイズ補正ー設定モード
			DefogLevel,						// ヘイズ補正ー補正レベル
			Focus,							// フォーカスー設定モード
			Exposure,						// 露出ー設定モード
			Brightness,						// 露出ー補正値レベル
			PhotometryMode,					// 露出ー測光モード
			ShutterSpeed,					// 露出ーシャッタースピード
			SlowShutter,					// 露出ーシースロー設定モード
			WhiteBalance,					// NIGHTモードー白バランスー色温度モード
			RGain,							// NIGHTモードー白バランスー白バランスゲイン設定ーRゲイン
			BGain,							// NIGHTモードー白バランスー白バランスゲイン設定ーBゲイン
			NoiseReduction,					// ノイズフィルター
			ApertureCompensation,			// 画像の鮮鋭度
			Saturation,						// 画像の彩度
			DayNightSetting					// 日中夜設定
		}
		/// <summary>
		/// カメラ制御情報から表記用の文言を取得する
		/// </summary>
		/// <param name="param">カメラ制御</param>
		/// <param name="mode">取得する値の指定</param>
		/// <returns></returns>
		private string GetStringFromCustomMemInfo(OperateDayNightCameraControlParameter param, CustomMemInfoList mode)
		{
			// Every case starts from an empty string and keeps it when the value is missing or
			// does not apply, so such rows show no text.
			string result = "";

			switch (mode)
			{
				case CustomMemInfoList.Pan:
					// Int32.MinValue marks a missing value. Otherwise the stored value is divided
					// by 100, so 1234 is formatted from 12.34.
					result = (param.ResultPan == Int32.MinValue) ? "" : DoubleForVBAdminTools.ConvertString(param.ResultPan / 100.0, true);
					break;
				case CustomMemInfoList.Tilt:
					result = (param.ResultTilt == Int32.MinValue) ? "" : DoubleForVBAdminTools.ConvertString(param.ResultTilt / 100.0, true);
					break;
				case CustomMemInfoList.Zoom:
					result = (param.ResultZoom == Int32.MinValue) ? "" : DoubleForVBAdminTools.ConvertString(param.ResultZoom / 100.0, true);
					break;
				case CustomMemInfoList.Shade:
					switch (param.Shade)
					{
						case OperateDayNightCameraControlParameter.ShadeCorrectionMode.Auto:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationSmartShade_Auto");
							break;
						case OperateDayNightCameraControlParameter.ShadeCorrectionMode.Manual:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationSmartShade_Manual");
							break;
						case OperateDayNightCameraControlParameter.ShadeCorrectionMode.Off:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationSmartShade_NotUse");
							break;
						default:
							result = "";
							break;
					}
					break;
				case CustomMemInfoList.ShadeLevel:
					if (param.Shade == OperateDayNightCameraControlParameter.ShadeCorrectionMode.Manual &&
						0 <= param.ShadeParam)
					{
						// A level is shown only for manual shade correction with a non-negative
						// value, and it is shown one higher than stored, so 0 appears as 1.
						result = (param.ShadeParam + 1).ToString();
					}
					break;
				case CustomMemInfoList.Defog:
					switch (param.Defog)
					{
						case OperateDayNightCameraControlParameter.DefogMode.Auto:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationHaze_Auto");
							break;
						case OperateDayNightCameraControlParameter.DefogMode.Manual:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationHaze_Manual");
							break;
						case OperateDayNightCameraControlParameter.DefogMode.Off:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationHaze_NotUse");
							break;
						default:
							result = "";
							break;
					}
					break;
				case CustomMemInfoList.DefogLevel:
					if (param.Defog == OperateDayNightCameraControlParameter.DefogMode.Manual &&
						0 <= param.DefogParam)
					{
						// Haze level follows the same rule as the shade level: manual mode only,
						// non-negative only, shown one higher.
						result = (param.DefogParam + 1).ToString();
					}
					break;
				case CustomMemInfoList.Focus:
					// A focus mode without a case leaves the value empty.
					switch (param.Focus)
					{
						case OperateDayNightCameraControlParameter.FocusMode.Auto:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationFocusMode_Auto");
							break;
						case OperateDayNightCameraControlParameter.FocusMode.Infinitiy:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationFocusMode_Infinity");
							break;
						case OperateDayNightCameraControlParameter.FocusMode.Manual:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationFocusMode_Manual");
							break;
					}
					break;
				case CustomMemInfoList.Exposure:
					switch (param.Exposure)
					{
						case OperateDayNightCameraControlParameter.ExposureMode.AutoMode:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationExposure_Auto");
							break;
						case OperateDayNightCameraControlParameter.ExposureMode.Manual:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationExposure_Manual");
							break;
						case OperateDayNightCameraControlParameter.ExposureMode.Flickerless:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationExposure_Flickerless");
							break;
						case OperateDayNightCameraControlParameter.ExposureMode.Flickerless2:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationExposure_Flickerless2");
							break;
						case OperateDayNightCameraControlParameter.ExposureMode.Priority:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationExposure_AE");
							break;
					}
					break;
				case CustomMemInfoList.Brightness:
					if (param.Exposure != OperateDayNightCameraControlParameter.ExposureMode.Manual &&
						param.Shade != OperateDayNightCameraControlParameter.ShadeCorrectionMode.Auto &&
						param.Brightness != Int32.MinValue)
					{
						// Compensation is shown unless exposure is Manual, shade correction is
						// Auto or the value is missing. The stored value is halved with integer
						// division, so 5 shows 2 and -3 shows -1.
						result = (param.Brightness / 2).ToString();
					}
					break;
				case CustomMemInfoList.PhotometryMode:
					if (param.Exposure != OperateDayNightCameraControlParameter.ExposureMode.Manual)
					{
						switch (param.Photometry)
						{
							case OperateDayNightCameraControlParameter.PhotometryMode.SetCenter:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationMeteringMode_Center");
								break;
							case OperateDayNightCameraControlParameter.PhotometryMode.Average:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationMeteringMode_Average");
								break;
							case OperateDayNightCameraControlParameter.PhotometryMode.Spot:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationMeteringMode_Spot");
								break;
						}
					}
					break;
				case CustomMemInfoList.ShutterSpeed:
					if (param.Exposure != OperateDayNightCameraControlParameter.ExposureMode.AutoMode &&
						param.Exposure != OperateDayNightCameraControlParameter.ExposureMode.Flickerless &&
						param.Exposure != OperateDayNightCameraControlParameter.ExposureMode.Flickerless2)
					{
						// Shutter speed appears for modes other than AutoMode and the two
						// Flickerless modes, and slow shutter covers exactly those three, so at
						// most one of the two rows gets a value. Both use the same format
						// resource, and a negative value stays empty.
						result = param.SS < 0 ? "" : String.Format((string)AdminViewerResource.GetResource("Other_SettingConfirmationSlowShutter_Value"), param.SS.ToString());
					}
					break;
				case CustomMemInfoList.SlowShutter:
					if (param.Exposure == OperateDayNightCameraControlParameter.ExposureMode.AutoMode ||
						param.Exposure == OperateDayNightCameraControlParameter.ExposureMode.Flickerless ||
						param.Exposure == OperateDayNightCameraControlParameter.ExposureMode.Flickerless2)
					{
						result = param.AutoSS < 0 ? "" : String.Format((string)AdminViewerResource.GetResource("Other_SettingConfirmationSlowShutter_Value"), param.AutoSS.ToString());
					}
					break;
				case CustomMemInfoList.WhiteBalance:
					// White balance and its gains stay empty when the slot's DayNight is Off.
					if (param.DayNight != OperateDayNightCameraControlParameter.OnOff.Off)
					{
						switch (param.WhiteBlance)
						{
							case OperateDayNightCameraControlParameter.WhiteBalanceMode.Auto:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance_Auto");
								break;
							case OperateDayNightCameraControlParameter.WhiteBalanceMode.Manual:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance_Manual");
								break;
							case OperateDayNightCameraControlParameter.WhiteBalanceMode.Sunlight:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance_DayLight");
								break;
							case OperateDayNightCameraControlParameter.WhiteBalanceMode.White:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance_White");
								break;
							case OperateDayNightCameraControlParameter.WhiteBalanceMode.Warm:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance_Warm");
								break;
							case OperateDayNightCameraControlParameter.WhiteBalanceMode.Mercury:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance_Mercury");
								break;
							case OperateDayNightCameraControlParameter.WhiteBalanceMode.Sodium:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance_Sodium");
								break;
							case OperateDayNightCameraControlParameter.WhiteBalanceMode.Halogen:
								result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationWhiteBalance_Halogen");
								break;
						}
					}
					break;
				case CustomMemInfoList.RGain:
					// The gains show only for manual white balance, unchanged, and only when they
					// are not negative.
					if (param.DayNight != OperateDayNightCameraControlParameter.OnOff.Off &&
						param.WhiteBlance == OperateDayNightCameraControlParameter.WhiteBalanceMode.Manual &&
						0 <= param.WhiteBlanceRGain)
					{
						result = param.WhiteBlanceRGain.ToString();
					}
					break;
				case CustomMemInfoList.BGain:
					if (param.DayNight != OperateDayNightCameraControlParameter.OnOff.Off &&
						param.WhiteBlance == OperateDayNightCameraControlParameter.WhiteBalanceMode.Manual &&
						0 <= param.WhiteBlanceBGain)
					{
						result = param.WhiteBlanceBGain.ToString();
					}
					break;
				case CustomMemInfoList.NoiseReduction:
					int nValue = param.NoiseReduction;
					// Noise reduction codes 0, 1 and 2 map to mild, standard and strong; any other
					// code shows nothing.
					switch (nValue)
					{
						case 0:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationNoiseReduction_Mild");
							break;
						case 1:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationNoiseReduction_Standard");
							break;
						case 2:
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationNoiseReduction_Strong");
							break;
					}

					break;
				case CustomMemInfoList.ApertureCompensation:
					// Sharpness and saturation are shown one above the stored value, so 0 reads as
					// 1; negative values stay empty.
					result = param.ApertureCompensation >= 0 ? (param.ApertureCompensation + 1).ToString() : "";
					break;
				case CustomMemInfoList.Saturation:
					result = (param.Saturation >= 0 ? (param.Saturation + 1).ToString() : "");
					break;
				case CustomMemInfoList.DayNightSetting:
					// Auto switching shows the auto text. Manual switching shows day for DayNight
					// On and night for Off, and any other combination stays empty.
					if (param.DayNightChange == OperateDayNightCameraControlParameter.DayNightChangeMode.Auto)
					{
						result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationNightVisionModeAuto");
					}
					else if (param.DayNightChange == OperateDayNightCameraControlParameter.DayNightChangeMode.Manual)
					{
						if (param.DayNight == OperateDayNightCameraControlParameter.OnOff.On)
						{
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationNightVisionModeDay");
						}
						else if (param.DayNight == OperateDayNightCameraControlParameter.OnOff.Off)
						{
							result = (string)AdminViewerResource.GetResource("Other_SettingConfirmationNightVisionModeNight");
						}
					}
					break;
			}


			return result;
		} 
		#endregion

		#region ラスタ表開閉ボタン
		/// <summary>開く　ラスタ表内容確認ボタン</summary>
		private void Control_ToggleButton_SettingCheck_Click(object sender, RoutedEventArgs e)
		{
			// Comparing with true treats an unset state like unchecked, and Collapsed removes the
			// panel from the layout.
			if (Control_ToggleButton_SettingCheck.IsChecked == true)
			{
				Control_StackPanel_CustomMemorySettingValue.Visibility = Visibility.Visible;
			}
			else
			{
				Control_StackPanel_CustomMemorySettingValue.Visibility = Visibility.Collapsed;
			}
		} 
		#endregion

		#region 現在のカスタムメモリの内容表示コンボボックスの選択変更時
		/// <summary>
		/// 現在のカスタムメモリの内容表示コンボボックスの選択変更時に
		/// ラスタ表のタイトルと中身を再作成する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_ComboBox_CustomMemory_RegistDestination_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// 再作成
			int selectedIndex = Control_ComboBox_CustomMemory_RegistDestination.SelectedIndex;
			// Clearing the combo in SetDisplayLang and CloseCameraProcess both leave the selection
			// at -1, which must not be used to index the slot array.
			if (selectedIndex < 0)
			{
				return;
			}
			// Null until the first camera information load creates the slot array, and each entry
			// stays null until its slot has been fetched.
			if (this.customMemoryInfomations != null && this.customMemoryInfomations[selectedIndex] != null)
			{
				// The title is updated only once slot data exists, so picking an unread slot
				// leaves the previous title and list in place.
				Control_Label_CustomMemorySettingTitle.Content = String.Format((string)AdminViewerResource.GetResource("Other_CustomMemorySettingItem"), Control_ComboBox_CustomMemory_RegistDestination.SelectedIndex + 1);

				SetCustomMemorySetting(this.customMemoryInfomations[selectedIndex]);
			}
		}
		#endregion
	

		/// <summary>
		/// カスタムメモリ表示項目
		/// </summary>
		private class CustomMemoryItem
		{
			/// <summary>
			/// One list row: a localized setting name and its formatted value, which may be empty.
			/// </summary>
			public string Title { get; set; }
			public string Value { get; set; }
		}
	}
}
