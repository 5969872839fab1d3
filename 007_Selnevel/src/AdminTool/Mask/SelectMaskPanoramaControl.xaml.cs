/*
 * Draws up to eight privacy-zone rectangles over a camera panorama, with a focus frame around the
 * selected one and a border marking the visible area. Camera replies are parsed into per-slot
 * MaskInfo values and raised through MaskInfoUpdated, whose handlers SetMaskInfo and then
 * SetMaskToRectangle store each value and draw it; the public setters send their changes through
 * the same event. Periodic camera information supplies the pan, tilt and zoom limits, and the
 * first reading also gives startup positions that fill in any mask position the camera leaves
 * unset. Dragging the focus frame changes the selected mask's pan and tilt. When the drag ends,
 * IsGettingControlRightToDrag is set before MaskDragLeft is raised, so a refused or failed
 * control-right request can restore BeforeDragMaskInfo.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Selnevel.Common.Control;
using Selnevel.Common.NetWork.AdminSet;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;

namespace Selnevel.AdminTool.Mask
{
	/// <summary>
	/// プライバシーゾーン設定画面での入力部分のパノラマ表示を行うUserControl
	/// </summary>
	public partial class SelectMaskPanoramaControl : PanoramaControl
	{
		/// <summary>
		/// プライバシーゾーン枠画像の枠線の幅
		/// </summary>
		private const double MASK_RECT_THICKNESS = 1.5;

		/// <summary>
		/// プライバシーゾーン枠画像のフォーカス枠の枠線の幅
		/// </summary>
		private const double FOCUS_RECT_THICKNESS = 1;

		/// <summary>
		/// プライバシーゾーン枠画像の可視範囲の枠線の幅
		/// </summary>
		private const double VISIBLE_RECT_THICKNESS = 1.5;

		/// <summary>
		/// プライバシーゾーンの総数
		/// </summary>
		private const int MASK_COUNT = 8;

		/// <summary>
		/// マスク領域画像
		/// </summary>
		private Rectangle[] maskControls;

		/// <summary>
		/// マスク情報
		/// </summary>
		protected MaskInfo[] maskInfos = new MaskInfo[MASK_COUNT];

		/// <summary>
		/// 操作対象のマスク番号
		/// </summary>
		private int select = -1;

		/// <summary>
		/// カメラ制御権奪取を要求した際に為、ドラッグ中かつ、カメラ制御権奪取中という一時的状態を認識するフラグ
		/// </summary>
		public bool IsGettingControlRightToDrag = false;

		/// <summary>
		/// ドラッグ開始位置
		/// </summary>
		private Point dragPoint = new Point(double.NaN, double.NaN);

		/// <summary>
		/// ドラッグ開始時点のマスク情報
		/// </summary>
		private MaskInfo dragMaskInfo;

		/// <summary>
		/// 初めてのカメラ情報取得かどうか
		/// </summary>
		private bool isFirstCameraInfoLoading;


		/// <summary>
		/// False once SetControlablePT(false) has run; it then stops CameraInformationCompleted
		/// from reading camera values, forces fixed pan, tilt and zoom for parsed masks and is
		/// passed into every MaskInfo.SetInfo call.
		/// </summary>
		private bool currentControlablePT = true;


		/// <summary>
		/// True except between a focus-frame drag start and its end;
		/// Control_CommonControl_Focus_DragLeft only resets drag state while this is false, so an
		/// end event without a start does nothing.
		/// </summary>
		private bool isPreview = true;

		/// <summary>
		/// Copy of the selected mask taken when a drag starts; it is sent back through
		/// MaskInfoUpdated if the control-right request that follows the drag is refused or fails.
		/// </summary>
		public MaskInfo BeforeDragMaskInfo;

		/// <summary>
		/// カメラ情報取得項目
		/// </summary>
		private static string[] cameraInfoParameters = new string[]{
            "c.1.pan"
            ,"c.1.tilt"
            ,"c.1.zoom"
			,"c.1.is"
            ,"c.1.zoom.limit.min"
            ,"c.1.zoom.limit.max"
            ,"c.1.pan.limit.min"
            ,"c.1.pan.limit.max"
            ,"c.1.tilt.limit.min"
            ,"c.1.tilt.limit.max"
			,"c.1.panorama.1.view"
            ,"c.1.panorama.1.image"
		};

		/// <summary>
		/// カメラ情報取得項目値型
		/// </summary>
		private static Type[] cameraInfoParametersType = new Type[]{
			typeof(int)
            , typeof(int)
            , typeof(int)
			, typeof(string)
			, typeof(int)
			, typeof(int)
			, typeof(int)
			, typeof(int)
			, typeof(int)
			, typeof(int)
            , typeof(Rect)
            , typeof(string)
		};

		/// <summary>
		/// 現在の画像補正値
		/// </summary>
		private int currentISMode = 0;

		#region アクセス制限関係

		/// <summary>
		/// メイン画面に指定された立ち上げパン位置
		/// </summary>
		private int panOfStartingApplication = int.MinValue;

		/// <summary>
		/// メイン画面に指定された立ち上げチルト位置
		/// </summary>
		private int tiltOfStartingApplication = int.MinValue;

		/// <summary>
		/// メイン画面に指定された立ち上げズーム位置
		/// </summary>
		private int zoomOfStartingApplication = int.MinValue;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SelectMaskPanoramaControl()
		{
			// The named Rectangle and focus controls only exist after this call, so it must run
			// before they are gathered below.
			InitializeComponent();

			// Slot index i of this array, of maskInfos and of the maskNum arguments all refer to
			// the same privacy zone.
			maskControls = new Rectangle[] {
				Control_Rectangle_Mask1,
				Control_Rectangle_Mask2,
				Control_Rectangle_Mask3,
				Control_Rectangle_Mask4,
				Control_Rectangle_Mask5,
				Control_Rectangle_Mask6,
				Control_Rectangle_Mask7,
				Control_Rectangle_Mask8 };
			// Keeps the array length equal to MASK_COUNT, which the Select bounds checks and
			// UpdateAllMaskRectangle loop rely on.
			Array.Resize(ref maskControls, MASK_COUNT);

			// Subscription order matters: SetMaskInfo must update maskInfos before
			// SetMaskToRectangle runs, because the drawing handler reads the stored slot and not
			// the info argument.
			MaskInfoUpdated += SetMaskInfo;
			MaskInfoUpdated += SetMaskToRectangle;
			// Both visible-area and movable-area changes redraw the visible-area border, because
			// the border is the intersection of the two.
			VisibleAreaInfoUpdated += UpdateVisibleArea;
			MovableAreaInfoUpdated += UpdateVisibleArea;
			// A new movable range changes the degree-to-control mapping, so every mask rectangle
			// is redrawn from its stored degrees.
			MovableAreaInfoUpdated += UpdateAllMaskRectangle;
			// SetControlablePT raises this event, which makes the focus frame draggable or fixed.
			ControlablePTStateUpdated += SetFocusCtrlMovable;
			// The movable region of the focus frame can only be set once the frame has loaded; the
			// handler removes itself after it runs once.
			Control_CommonControl_Focus.Loaded += Control_CommonControl_Focus_Loaded;

			// Makes the next CameraInformationCompleted call capture the startup pan, tilt and
			// zoom and set IsHD.
			isFirstCameraInfoLoading = true;
		}

		/// <summary>
		/// パノラマコントロール読込完了
		/// </summary>
		private void PanoramaControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribes first so this setup runs only once, even if the control is loaded
			// again.
			Loaded -= PanoramaControl_Loaded;

			// Starts with no panorama image; the cast picks the byte-array overload of
			// SetPanoramaImage.
			SetPanoramaImage((byte[])null);
			// With no selection, the Select setter hides the focus frame and raises MaskSelected
			// with null.
			Select = -1;

			// A margin of -1 with a border of 1 makes the frame's outer edge line up with the
			// rectangle that the Select setter gives it.
			Control_CommonControl_Focus.Margin = new Thickness(-1);
			Control_CommonControl_Focus.BorderThickness = 1;
			Control_CommonControl_Focus.BorderBrush = (SolidColorBrush)FindResource("Resources_Brush_FocusBrush");
		}

		/// <summary>
		/// フォーカス枠読込完了
		/// </summary>
		private void Control_CommonControl_Focus_Loaded(object sender, RoutedEventArgs e)
		{
			// One-shot handler, like PanoramaControl_Loaded.
			Control_CommonControl_Focus.Loaded -= Control_CommonControl_Focus_Loaded;
			// No drag is in progress at this point, so this sets the region to the whole clip area
			// plus one pixel on each side.
			UpdateFocusCtrlMovableRegion();
		}

		#region メソッド

		/// <summary>
		/// プライバシーゾーン設定位置更新で使用するデリゲート
		/// </summary>
		/// <param name="info">プライバシーゾーン情報</param>
		/// <param name="maskNum">プライバシーゾーン番号</param>
		/// <param name="setItem">変更項目</param>
		public delegate void UpdateMaskInfoCompleted(MaskInfo info, int maskNum, MaskInfo.ItemFlag getItem);

		/// <summary>
		/// プライバシーゾーン設定位置更新イベント
		/// </summary>
		public event UpdateMaskInfoCompleted MaskInfoUpdated;

		/// <summary>
		/// プライバシーゾーン設定位置更新
		/// </summary>
		/// <param name="info">プライバシーゾーン情報</param>
		/// <param name="maskNum">プライバシーゾーン番号</param>
		/// <param name="setItem">変更項目</param>
		protected void SetMaskInfo(MaskInfo info, int maskNum, MaskInfo.ItemFlag setItem)
		{
			// 補正
			if (maskNum < 0) maskNum = 0;

			// Grows the array for a slot number past its current length, so a caller's index never
			// goes out of range here; a negative index has already been changed to slot 0 above.
			if (maskInfos.Length < maskNum + 1) Array.Resize(ref maskInfos, maskNum + 1);

			// null処理
			// maskInfo処理をnull丸め込み
			if (info == null)
			{
				// A null info clears the slot; SetMaskToRectangle then finds the slot null and
				// leaves that rectangle as it is.
				maskInfos[maskNum] = null;
				return;
			}

			// A missing slot gets an empty MaskInfo, so SetInfo always has a target to merge into.
			if (maskInfos[maskNum] == null)
			{
				maskInfos[maskNum] = new MaskInfo();
			}

			// 適用 or 非適用の切替だけの場合はリセットしない
			if (!maskInfos[maskNum].IsEmpty)
			{
                // A None update on a slot that already holds a zone is turned into a reset: the
                // location fields are copied from a fresh MaskInfo, which empties the zone.
                if (setItem == MaskInfo.ItemFlag.None)
				{
					info = new MaskInfo();
					setItem = MaskInfo.ItemFlag.LocationItems;
				}
			}

			// Only the fields flagged in setItem are merged; the controllable-PT state is passed
			// through so SetInfo can treat the position accordingly.
			maskInfos[maskNum].SetInfo(info, setItem, currentControlablePT);
		}

		/// <summary>
		/// プライバシーゾーン設定位置更新
		/// </summary>
		/// <param name="info">プライバシーゾーン情報</param>
		/// <param name="maskNum">プライバシーゾーン番号</param>
		/// <param name="setItem">変更項目</param>
		private void SetMaskToRectangle(MaskInfo info, int maskNum, MaskInfo.ItemFlag setItem)
		{
			// A negative slot was stored as slot 0 by SetMaskInfo but is not drawn here.
			if (maskNum < 0) return;
			// Without a complete movable range, degrees cannot be mapped to control coordinates.
			if (!movableAreaInfo.IsFill) return;
			if (maskInfos[maskNum] == null) return;

			// The stored slot already contains the merge that SetMaskInfo just made.
			Rect degMaskRect = maskInfos[maskNum].DegreeMaskRect;
			Rect ctrlMaskRect;
			Brush maskColor;

			// An empty degree rectangle means the zone has no area, so its rectangle is hidden and
			// reset to zero size.
			if (degMaskRect.IsEmpty)
			{
                // A colour-only update to an empty slot leaves it as it is, so a colour change
                // does not disturb selection.
                if (setItem == MaskInfo.ItemFlag.MaskColorType) return;
				// 非表示化処理
				maskControls[maskNum].Visibility = Visibility.Hidden;
				maskControls[maskNum].Margin = new Thickness(0);
				maskControls[maskNum].Width = 0;
				maskControls[maskNum].Height = 0;
				// Hiding the selected zone moves the focus to the next non-empty zone, or to none.
				if (Select == maskNum)
				{
					// 選択を変更
					SelectNextMask();
				}
				else
				{
					if (maskNum > 0)
					{
						// 再選択させることで矩形の変更(無表示)を取込む
						Rect degreeRect = maskInfos[maskNum - 1].DegreeMaskRect;
						// Assigning Select to itself redraws the focus frame from the current
						// rectangle and raises MaskSelected again.
						if (!degreeRect.IsEmpty) Select = Select;
					}
				}
				return;
			}

			// A None update on a shown rectangle hides it the same way; SetMaskInfo has already
			// emptied the slot's location.
			if (setItem == MaskInfo.ItemFlag.None && maskControls[maskNum].Visibility == Visibility.Visible)
			{
				// 非表示化処理
				maskControls[maskNum].Visibility = Visibility.Hidden;
				maskControls[maskNum].Margin = new Thickness(0);
				maskControls[maskNum].Width = 0;
				maskControls[maskNum].Height = 0;
				if (Select == maskNum)
				{
					// 選択を変更
					SelectNextMask();
				}
				else
				{
					if (maskNum > 0)
					{
						// 再選択させることで矩形の変更(無表示)を取込む
						Rect degreeRect = maskInfos[maskNum - 1].DegreeMaskRect;
						if (!degreeRect.IsEmpty) Select = Select;
					}
				}
				return;
			}

			// 更新前の表示位置・サイズ
			Thickness thickness = maskControls[maskNum].Margin;
			// The old position and size are kept so the focus frame is redrawn only when the
			// rectangle really moved or resized.
			Rect beforeRect = new Rect(thickness.Left, maskControls[maskNum].Margin.Top, maskControls[maskNum].Width, maskControls[maskNum].Height);

			// 更新後の表示位置・サイズ
			ctrlMaskRect = DegreeToCtrl(degMaskRect);
			// 最小サイズ保証
			ExpandMaskRect(ref ctrlMaskRect, maskNum);
			// 枠からはみ出て入る場合は枠内に収める
			KeepInClipCtrlRect(ref ctrlMaskRect);

			// Only Left and Top are taken from the new rectangle; the right and bottom margins are
			// kept, because the size comes from Width and Height.
			maskControls[maskNum].Margin = new Thickness(ctrlMaskRect.Left, ctrlMaskRect.Top, maskControls[maskNum].Margin.Right, maskControls[maskNum].Margin.Bottom);
			maskControls[maskNum].Width = ctrlMaskRect.Width;
			maskControls[maskNum].Height = ctrlMaskRect.Height;

			// The stroke always uses the zone colour; the fill below is either the same solid
			// colour or a diagonal line.
			maskColor = new SolidColorBrush(maskInfos[maskNum].MaskColor);
			maskControls[maskNum].Stroke = maskColor;

			// A zone that is not applied is drawn as an outline with a single diagonal line from
			// top-left to bottom-right instead of a solid fill.
			if (!maskInfos[maskNum].IsApply)
			{
				// マスク無効
				maskColor = new DrawingBrush(new GeometryDrawing()
				{
					Geometry = new LineGeometry(new Point(0, 0), new Point(ctrlMaskRect.Width, ctrlMaskRect.Height)),
					Pen = new Pen(maskColor, MASK_RECT_THICKNESS)
				});
			}
			maskControls[maskNum].Fill = maskColor;

			// The rectangle only becomes visible after its geometry is set, so VisibleMaskCount
			// counts only drawn zones.
			maskControls[maskNum].Visibility = Visibility.Visible;
			// The first zone drawn while nothing is selected becomes the selection; later zones do
			// not take the selection away.
			if (Select == -1) // 最初に配置時のみ枠が付くように表示
			{
				Select = maskNum;
			}
			// 枠が配置されている状態で、配置する場合は再描画
			else if (maskNum == Select && !beforeRect.Equals(ctrlMaskRect))
			{
				// The frame is the mask rectangle widened by FOCUS_RECT_THICKNESS on every side,
				// as in the Select setter.
				Control_CommonControl_Focus.RectValue = new Rect(
					ctrlMaskRect.Left - FOCUS_RECT_THICKNESS,
					ctrlMaskRect.Top - FOCUS_RECT_THICKNESS,
					ctrlMaskRect.Width + FOCUS_RECT_THICKNESS * 2,
					ctrlMaskRect.Height + FOCUS_RECT_THICKNESS * 2);
			}
		}

		/// <summary>
		/// 最小サイズになるように矩形を修正する
		/// </summary>
		/// <param name="rect">矩形</param>
		/// <param name="maskNum">マスク番号</param>
		private void ExpandMaskRect(ref Rect rect, int maskNum)
		{
			// Widens a rectangle below MinWidth evenly about its centre: with MinWidth 10, a
			// rectangle at X 50 and width 4 becomes X 47 and width 10.
			if (rect.Width < maskControls[maskNum].MinWidth)
			{
				double inflateSize = maskControls[maskNum].MinWidth - rect.Width;
				rect.Width += inflateSize;
				rect.X -= inflateSize / 2;
			}
			// Height is enlarged the same way around the vertical centre, using MinHeight.
			if (rect.Height < maskControls[maskNum].MinHeight)
			{
				double inflateSize = maskControls[maskNum].MinHeight - rect.Height;
				rect.Height += inflateSize;
				rect.Y -= inflateSize / 2;
			}
		}

		/// <summary>
		/// 指定された矩形が表示可能領域内に収まるように、矩形の座標およびサイズを変更する
		/// </summary>
		/// <param name="rect">矩形</param>
		private void KeepInClipCtrlRect(ref Rect rect)
		{
			// 左上
			double left = Math.Max(rect.Left, clipCtrlRect.Left);
			// Left and Top are first clamped to the clip area's top-left corner.
			double top = Math.Max(rect.Top, clipCtrlRect.Top);
			// 右下
			double right = Math.Min(rect.Right, clipCtrlRect.Right);
			// Right and Bottom are clamped to the clip area's bottom-right corner to find out if
			// the rectangle sticks out.
			double bottom = Math.Min(rect.Bottom, clipCtrlRect.Bottom);
			// サイズ
			double width = Math.Min(rect.Width, clipCtrlRect.Width);
			// The size is only reduced when the rectangle is larger than the whole clip area.
			double height = Math.Min(rect.Height, clipCtrlRect.Height);

			// はみ出た部分は座標をずらすことでサイズを保持
			// Right(右辺)がはみ出て入る場合
			if (right != rect.Right)
			{
				// A rectangle that sticks out on the right is moved left and keeps its width: with
				// the clip area 0 to 100, left 90 and width 20 become left 80 and width 20.
				left = right - width;
			}
			// Bottom(下辺)がはみ出て入る場合
			if (bottom != rect.Bottom)
			{
				// A rectangle that sticks out at the bottom is moved up the same way and keeps its
				// height.
				top = bottom - height;
			}

			// 値が変わっていたら更新
			if ((left != rect.Left) || (top != rect.Top) || (width != rect.Width) || (height != rect.Height))
			{
				// The rectangle is replaced only when a value changed, so a rectangle already
				// inside the clip area keeps its exact value.
				rect = new Rect(left, top, width, height);
			}
		}

		/// <summary>
		/// プライバシーゾーン設定位置更新
		/// </summary>
		/// <param name="obj">可動範囲情報</param>
		private void UpdateAllMaskRectangle(object obj)
		{
			for (int index = 0; index < MASK_COUNT; index++)
			{
				// AllItems is passed so no slot takes the None branch that hides a visible
				// rectangle; each slot is redrawn from its stored degrees.
				SetMaskToRectangle(maskInfos[index], index, MaskInfo.ItemFlag.AllItems);
			}
		}

		#region プロパティ

		/// <summary>
		/// フォーカス枠ドラッグ中かどうか
		/// </summary>
		private bool IsDragging
		{
			// NaN in dragPoint marks "no drag"; a drag also needs dragMaskInfo, which
			// GetMaskInfoFromFocusCtrl leaves null when nothing is selected.
			get { return !double.IsNaN(dragPoint.X) && !double.IsNaN(dragPoint.Y) && dragMaskInfo != null; }
		}

		/// <summary>
		/// 操作対象のマスク番号
		/// </summary>
		public int Select
		{
			get
			{
				// Any stored value outside 0 to MASK_COUNT-1 is reported as -1, meaning nothing is
				// selected.
				if (0 > select || select >= MASK_COUNT)
				{
					return -1;
				}
				return select;
			}
			set
			{
				// The previous selection's rectangle goes back to ZIndex 0, so only the selected
				// rectangle is drawn above the others.
				if (0 <= select && select < MASK_COUNT && select != value)
				{
					// 以前のZIndexを元に戻す
					DockPanel.SetZIndex(maskControls[select], 0);
				}
				// The raw value is stored even when out of range; the getter then reports -1.
				select = value;
				if (0 <= value && value < MASK_COUNT)
				{
                    // The focus frame surrounds the rectangle's current margin and size: a mask at
                    // (10, 20) sized 30x40 gives a frame at (9, 19) sized 32x42.
                    Control_CommonControl_Focus.RectValue = new Rect(
						maskControls[value].Margin.Left - FOCUS_RECT_THICKNESS, 
						maskControls[value].Margin.Top - FOCUS_RECT_THICKNESS,
						maskControls[value].Width + FOCUS_RECT_THICKNESS * 2,
						maskControls[value].Height + FOCUS_RECT_THICKNESS * 2);
					Control_CommonControl_Focus.Visibility = Visibility.Visible;
					// Raising the selected rectangle to ZIndex 1 keeps it clickable above any
					// overlapping zones.
					DockPanel.SetZIndex(maskControls[value], 1);
					if (MaskSelected != null)
					{
						// Listeners get the stored MaskInfo of the slot, which can be null for a
						// slot never set.
						MaskSelected(maskInfos[value]);
					}
				}
				else
				{
					// Any out-of-range value hides the frame and raises MaskSelected with null.
					Control_CommonControl_Focus.Visibility = Visibility.Hidden;
					if (MaskSelected != null)
					{
						MaskSelected(null);
					}
				}
			}
		}

		/// <summary>
		/// 表示されているマスクの個数
		/// </summary>
		public int VisibleMaskCount
		{
			get
			{
				int count = 0;
				// Counts rectangles whose Visibility is Visible; rectangles marked Hidden are not
				// counted.
				foreach (Rectangle rect in maskControls)
				{
					if (rect.Visibility == Visibility.Visible)
					{
						count++;
					}
				}
				return count;
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// プロパティウィンドウのプライバシーゾーンパネルが開かれる直前に、可動範囲の変更時に呼ばれるメソッド
		/// </summary>
		/// <param name="info">可動範囲情報</param>
		private void UpdateVisibleArea(object info)
		{
			// The visible area can only be mapped once the movable range is complete.
			if (!movableAreaInfo.IsFill)
				return;

			Selnevel.Common.Tools.VisibleAreaInfo _visibleAreaInfo = movableAreaInfo.VisibleArea;

			// どちらかの位置が未設定(int.MinValue)だった場合はmovable.area.visible.*の値を代入して,
			// そうじゃない場合は、large.moveableを使ってX,Tを以下の様に決定する
			// int.MinValueのままだとRect、Thicknessの計算時にエラーが発生してしまう
			int left, right, top, bottom;
			// int.MinValue marks an unset edge; such an edge takes the movable range's
			// visible-area value, otherwise the tighter of the two values is used.
			left = visibleAreaInfo.Left == int.MinValue ? _visibleAreaInfo.Left : Math.Max(visibleAreaInfo.Left, _visibleAreaInfo.Left);
			// Top takes the smaller value and bottom the larger, the reverse of left and right,
			// because this code treats tilt as growing towards the top.
			top = visibleAreaInfo.Top == int.MinValue ? _visibleAreaInfo.Top : Math.Min(visibleAreaInfo.Top, _visibleAreaInfo.Top);
			right = visibleAreaInfo.Right == int.MinValue ? _visibleAreaInfo.Right : Math.Min(visibleAreaInfo.Right, _visibleAreaInfo.Right);
			bottom = visibleAreaInfo.Bottom == int.MinValue ? _visibleAreaInfo.Bottom : Math.Max(visibleAreaInfo.Bottom, _visibleAreaInfo.Bottom);

			// Width and height use absolute differences, so the rectangle is valid whichever way
			// the edges are ordered.
			Rect rect = DegreeToCtrl(new Rect(left, top, Math.Abs(left - right), Math.Abs(top - bottom)));

			// 以下の条件を満たさない場合は位置がおかしいか枠外に移動しようとしている
			if (rect.Left >= 0 &&
				rect.Top >= 0 &&
				clipCtrlRect.Right - rect.Right >= 0 &&
				clipCtrlRect.Bottom - rect.Bottom >= 0
				)
			{
				// The border's thickness fills everything outside the visible rectangle; for a
				// clip area ending at 200x100 and a rectangle (20, 10, 100, 50), the thickness is
				// (21.5, 11.5, 81.5, 41.5).
				Control_Border_VisibleArea.BorderThickness = new Thickness(
					rect.Left + VISIBLE_RECT_THICKNESS,
					rect.Top + VISIBLE_RECT_THICKNESS,
					clipCtrlRect.Right - rect.Right + VISIBLE_RECT_THICKNESS,
					clipCtrlRect.Bottom - rect.Bottom + VISIBLE_RECT_THICKNESS);

				// The border covers the whole clip area, so its inner opening is exactly the
				// visible rectangle.
				Control_Border_VisibleArea.Width = clipCtrlRect.Width;
				Control_Border_VisibleArea.Height = clipCtrlRect.Height;
			}

			// The border's visibility follows IsApply even when the geometry check above failed
			// and the old thickness was kept.
			Control_Border_VisibleArea.Visibility = visibleAreaInfo.IsApply ? Visibility.Visible : Visibility.Hidden;
		}

		/// <summary>
		/// Whatever panorama view and size are passed in, the base layout always receives
		/// Rect.Empty and Size.Empty.
		/// </summary>
		protected override void SetImageCtrlMarginAndSize(Rect panoramaView, Size panoramaImage)
		{
			// カメラ結線なしに最初呼び出されてしまうため
			base.SetImageCtrlMarginAndSize(Rect.Empty, Size.Empty);
		}

		/// <summary>
		/// プロパティウィンドウのSelectMaskPanel又はPTZWindowのPTZPanelが開かれた時に、カメラ接続および切断をする際に呼ばれるメソッド
		/// </summary>
		/// <param name="isControlablePT">true:接続 false:切断</param>
		public void SetControlablePT(bool isControlablePT)
		{
			if (ControlablePTStateUpdated != null)
			{
				// Listeners, such as SetFocusCtrlMovable, run while currentControlablePT still
				// holds the old value.
				ControlablePTStateUpdated(isControlablePT);
			}

			if (!isControlablePT)
			{
				// 結線なしならば、トップダウンフレームを表示
				Height = Width / 16 * 9;
				// Height is set to 9/16 of the width, for example 360 for a width of 640, before
				// the base initialisation is run again.
				UserControl_Initialized(null, null);
				// 可動範囲更新イベント
				if (MovableAreaInfoUpdated != null)
				{
					// A clone is raised so the stored movable range is not changed; only its pan
					// and tilt limits are set to zero.
					MovableAreaInfo arg = (MovableAreaInfo)movableAreaInfo.Clone();
					arg.PanMin = arg.PanMax = arg.TiltMin = arg.TiltMax = 0;
					MovableAreaInfoUpdated(arg);
				}
				SetImageCtrlMarginAndSize(Rect.Empty, Size.Empty);
			}

			// Stored last, so the handlers above and the branch taken in
			// CameraInformationCompleted both see the earlier state until now.
			currentControlablePT = isControlablePT;
		}



		public override void CameraInformationCompleted(CameraInformation cameraInfo)
		{
			// While PT is not controllable, camera values are ignored and only the one-time
			// fallback range in the else branch is raised.
			if (currentControlablePT)
			{
				string mm = string.Empty;
				// int.MinValue marks a startup position that was not captured in this call.
				int panL = int.MinValue;
				int tiltL = int.MinValue;
				int zoomL = int.MinValue;
				PanoramaControl.MovableAreaInfo newMovableAreaInfo = new PanoramaControl.MovableAreaInfo();
				Rect patternImageViewDeg = Rect.Empty;
				Size imageSize = Size.Empty;

                // GetLastCameraInformationArrayで最後に受け取った情報を取得
                CameraInformation.CameraOperator[] opera;
                // valueArray and opera are parallel to cameraInfoParameters, so index i of each
                // refers to the same key; a null value means nothing was received for that key.
                object[] valueArray = cameraInfo.GetLastCameraInformationArray(cameraInfoParameters, cameraInfoParametersType, out opera);

                for (int index = 0; index < valueArray.Length; index++)
                {
                    if (valueArray[index] != null)
                    {
                        string _cameraInfoParameterItem = cameraInfoParameters[index];
                        switch (_cameraInfoParameterItem)
                        {
                            // Pan, tilt and zoom are captured only on the first load and only when
                            // their last operator was not Admin, so periodic updates never change
                            // the startup values.
                            case "c.1.pan":
                                // 立ち上げ制限値は定周期で飛んでくるカメラ情報では更新しない
                                if (opera[index] != CameraInformation.CameraOperator.Admin && isFirstCameraInfoLoading)
                                    panL = (int)valueArray[index];
                                break;
                            case "c.1.tilt":
                                // 立ち上げ制限値は定周期で飛んでくるカメラ情報では更新しない
                                if (opera[index] != CameraInformation.CameraOperator.Admin && isFirstCameraInfoLoading)
                                    tiltL = (int)valueArray[index];
                                break;
                            case "c.1.zoom":
                                // 立ち上げ制限値は定周期で飛んでくるカメラ情報では更新しない
                                if (opera[index] != CameraInformation.CameraOperator.Admin && isFirstCameraInfoLoading)
                                    zoomL = (int)valueArray[index];
                                break;
							// The image-stabilisation text is copied and mapped to currentISMode
							// after the loop.
							case "c.1.is":
								mm = string.Copy((string)valueArray[index]);
                                break;
                            case "c.1.zoom.limit.min":
                                newMovableAreaInfo.ZoomMin = (int)valueArray[index];
                                break;
                            case "c.1.zoom.limit.max":
                                newMovableAreaInfo.ZoomMax = (int)valueArray[index];
                                break;
                            case "c.1.pan.limit.min":
                                newMovableAreaInfo.PanMin = (int)valueArray[index];
                                break;
                            case "c.1.pan.limit.max":
                                newMovableAreaInfo.PanMax = (int)valueArray[index];
                                break;
                            case "c.1.tilt.limit.min":
                                newMovableAreaInfo.TiltMin = (int)valueArray[index];
                                break;
                            case "c.1.tilt.limit.max":
                                newMovableAreaInfo.TiltMax = (int)valueArray[index];
                                break;
                            case "c.1.panorama.1.view":
                                patternImageViewDeg = (Rect)valueArray[index];
                                break;
                            // The text is split on ":" and "x", empty pieces removed; for a value
                            // such as 1280x720 the first two pieces give the image size.
                            case "c.1.panorama.1.image":
                                string str = (string)valueArray[index];
                                string[] split = str.Split(new string[] { ":", "x" }, StringSplitOptions.RemoveEmptyEntries);
                                if (split.Length >= 2 && split[0] != null && split[1] != null)
                                {
                                    // サイズがタグに入っているタイプ
                                    imageSize = new Size(int.Parse(split[0]), int.Parse(split[1]));
                                }
                                break;
						}
					}
				}

				// 画像補正モード
				if (!string.IsNullOrEmpty(mm))
				{
					switch (mm)
					{
						// "on1" and "on2" map to modes 1 and 2; any other non-empty text maps to
						// 0, and an empty or missing value leaves the mode unchanged.
						case "on1":
							currentISMode = 1;
							break;
						case "on2":
							currentISMode = 2;
							break;
						default:
							currentISMode = 0;
							break;
					}
				}

				// The startup values are stored only once; a zoom captured as int.MinValue stays
				// int.MinValue.
				if (isFirstCameraInfoLoading)
				{
					newMovableAreaInfo.IsHD = true;
					panOfStartingApplication = panL;
					tiltOfStartingApplication = tiltL;
					zoomOfStartingApplication = zoomL;
					isFirstCameraInfoLoading = false;
				}

				// 可動範囲情報更新イベント
				if (!newMovableAreaInfo.IsEmpty)
				{
					if (MovableAreaInfoUpdated != null)
					{
                        Dispatcher.Invoke(MovableAreaInfoUpdated, newMovableAreaInfo);
                    }
				}

				// パノラマ画像情報更新イベント
				if (!patternImageViewDeg.IsEmpty || !imageSize.IsEmpty)
				{
					if (PanoramaInfoUpdated != null)
					{
                        // Raised when either the panorama view or the image size was received.
                        Dispatcher.Invoke(PanoramaInfoUpdated, patternImageViewDeg, imageSize);
                    }
				}
			}
			else
			{
				// First load without controllable PT: a zero pan and tilt range with the fixed
				// zoom value keeps the later handlers working.
				if (isFirstCameraInfoLoading)
				{
					// 最大可動範囲(他と連鎖を保つためにゼロ → 0として利用)
					PanoramaControl.MovableAreaInfo newMovableAreaInfo = new PanoramaControl.MovableAreaInfo();
					newMovableAreaInfo.PanMax = 0;
					newMovableAreaInfo.PanMin = 0;
					newMovableAreaInfo.TiltMax = 0;
					newMovableAreaInfo.TiltMin = 0;
					newMovableAreaInfo.ZoomMax = MaskInfo.ZOOM_POSOTION_VALUE;
					newMovableAreaInfo.ZoomMin = MaskInfo.ZOOM_POSOTION_VALUE;
					newMovableAreaInfo.IsHD = true;

					// 可動範囲情報更新イベント
					if (!newMovableAreaInfo.IsEmpty)
					{
						if (MovableAreaInfoUpdated != null)
						{
                            Dispatcher.Invoke(MovableAreaInfoUpdated, newMovableAreaInfo);
                        }
					}

					// パノラマ画像情報更新イベント
					if (PanoramaInfoUpdated != null)
					{
                        // Empty panorama information is raised so listeners clear any earlier
                        // panorama.
                        Dispatcher.Invoke(PanoramaInfoUpdated, Rect.Empty, Size.Empty);
                    }

					isFirstCameraInfoLoading = false;
				}
			}
		}

		public override void AdminGetCompleted(AdminSetManager.Code code, string[] items, string[] values)
		{
			// The base class handles the reply first; masks are parsed only on a successful reply.
			base.AdminGetCompleted(code, items, values);

			// 取得失敗時
			if (code != AdminSetManager.Code.Seccess)
			{
				return;
			}

			GetMaskInfosFromCameraReply(items, values);
		}

		#region プライバシーゾーン設定関係
		/// <summary>
		/// 有効/無効設定要求コード
		/// </summary>
		private static readonly string GET_MASK_ENABLE_PARAM = "ma00";
		/// <summary>
		/// マスクカラー項目名
		/// </summary>
		private static readonly string MASK_COLOR_PARAM = "ma01";
		/// <summary>
		/// マスク属性と値の区切り文字
		/// </summary>
		private static readonly char PARAM_CONNECTOR = ',';
		/// <summary>
		/// 要求コードパラメーター
		/// </summary>
		private static readonly string MASK_DATA_PARAM = "ma10,ma12,ma13,ma14,ma15,ma17,ma18,ma19";

		/// <summary>
		/// カメラからの完了通知
		/// 取得情報を解析して、プライバシーゾーンの設定内容を通知する
		/// </summary>
		/// <param name="items">取得項目名リスト</param>
		/// <param name="values">取得値リスト</param>
		private void GetMaskInfosFromCameraReply(string[] items, string[] values)
		{
			#region 変数定義部
			// Local arrays hide the field of the same name; results reach the field only through
			// MaskInfoUpdated.
			MaskInfo[] maskInfos = new MaskInfo[MASK_COUNT];
			MaskInfo.ItemFlag[] setItems = new MaskInfo.ItemFlag[MASK_COUNT];
			for (int i = 0; i < maskInfos.Length; i++)
			{
				maskInfos[i] = new MaskInfo();
				// setItems records which fields were received for each slot; section 4 uses it to
				// decide if a slot is complete.
				setItems[i] = MaskInfo.ItemFlag.None;
			}

			#endregion

			#region 1). プライバシーゾーン設定機能のON/OFF情報

			// Item names are joined with a trailing comma, so a reply with only one item gives,
			// for example, "ma00,".
			StringBuilder adminCheck = new StringBuilder();
			foreach (string item in items)
			{
				adminCheck.Append(item + ",");
			}

			MaskInfo.ColorType lastColorType = MaskInfo.ColorType.Black;

			// 有効/無効設定の通知は無視する
			if (adminCheck.ToString().CompareTo(GET_MASK_ENABLE_PARAM + PARAM_CONNECTOR) == 0)
			{
				// A reply that holds only the enable item raises no updates.
				return;
			}

            #endregion

            #region 2). マスク色
            // A colour-only reply applies values[0] to all eight slots, each with only the
            // MaskColorType flag.
            if (adminCheck.ToString().CompareTo(MASK_COLOR_PARAM + PARAM_CONNECTOR) == 0)
			{
				for (int i = 0; i < maskInfos.Length; i++)
				{
					MaskInfo maskInfo = new MaskInfo();
					lastColorType = (MaskInfo.ColorType)(Int32.Parse(values[0]));
					maskInfo.MaskColorType = lastColorType;
					setItems[i] |= MaskInfo.ItemFlag.MaskColorType;
					if (MaskInfoUpdated != null)
					{
						Dispatcher.Invoke(MaskInfoUpdated, maskInfo, i, setItems[i]);
					}
				}
				return;
			}
            #endregion

            #region 3).パラメータ部
            // Item値の先頭4文字でチェック
            if (adminCheck.ToString().StartsWith(MASK_DATA_PARAM.Substring(0, 4)))
			{
				for (int i = 0; i < items.Length; i++)
				{
					// Each value is a comma-separated list whose j-th element belongs to slot j.
					string[] maskDatas = values[i].Split(PARAM_CONNECTOR);
					for (int j = 0; j < maskDatas.Length; j++)
					{
						if (maskDatas[j] == null) continue;
						// Items are matched on their first four characters; an unknown item ends
						// the whole parse without raising any update.
						switch (items[i].Substring(0, 4))
						{
							case "ma10":
								// The zone is applied only when its element is exactly "1".
								maskInfos[j].IsApply = maskDatas[j] == "1";
								setItems[j] |= MaskInfo.ItemFlag.IsApply;
								break;
							case "ma12":
									// Degree values are kept twice: scaled by 100 and rounded into
									// the integer field, and unscaled in the Deg field; a value
									// parsed as 5.25 gives Left 525 and DegLeft 5.25, and an empty
									// element gives int.MinValue and double.MinValue.
									maskInfos[j].Left = !string.IsNullOrEmpty(maskDatas[j]) ? (int)Math.Round((100 * DoubleForVBAdminTools.Parse(maskDatas[j]))) : int.MinValue;
									maskInfos[j].DegLeft = string.IsNullOrEmpty(maskDatas[j]) ? double.MinValue : DoubleForVBAdminTools.Parse(maskDatas[j]);
								setItems[j] |= MaskInfo.ItemFlag.Left;
								break;
							case "ma13":
									maskInfos[j].Top = !string.IsNullOrEmpty(maskDatas[j]) ? (int)Math.Round((100 * DoubleForVBAdminTools.Parse(maskDatas[j]))) : int.MinValue;
									maskInfos[j].DegTop = string.IsNullOrEmpty(maskDatas[j]) ? double.MinValue : DoubleForVBAdminTools.Parse(maskDatas[j]);
								setItems[j] |= MaskInfo.ItemFlag.Top;
								break;
							case "ma14":
									maskInfos[j].Width = !string.IsNullOrEmpty(maskDatas[j]) ? (int)Math.Round((100 * DoubleForVBAdminTools.Parse(maskDatas[j]))) : int.MinValue;
									maskInfos[j].DegWidth = string.IsNullOrEmpty(maskDatas[j]) ? double.MinValue : DoubleForVBAdminTools.Parse(maskDatas[j]);
								setItems[j] |= MaskInfo.ItemFlag.Width;
								break;
							case "ma15":
									maskInfos[j].Height = !string.IsNullOrEmpty(maskDatas[j]) ? (int)Math.Round((100 * DoubleForVBAdminTools.Parse(maskDatas[j]))) : int.MinValue;
									maskInfos[j].DegHeight = string.IsNullOrEmpty(maskDatas[j]) ? double.MinValue : DoubleForVBAdminTools.Parse(maskDatas[j]);
								setItems[j] |= MaskInfo.ItemFlag.Height;
								break;
							case "ma17":
								// Pan, tilt and zoom are stored only scaled by 100; an empty
								// element leaves int.MinValue, which is filled with a substitute
								// later.
								maskInfos[j].Pan = !string.IsNullOrEmpty(maskDatas[j]) ? (int)Math.Round(100 * DoubleForVBAdminTools.Parse(maskDatas[j])) : int.MinValue;
								setItems[j] |= MaskInfo.ItemFlag.Pan;
								break;
                            case "ma18":
								maskInfos[j].Tilt = !string.IsNullOrEmpty(maskDatas[j]) ? (int)Math.Round(100 * DoubleForVBAdminTools.Parse(maskDatas[j])) : int.MinValue;
								setItems[j] |= MaskInfo.ItemFlag.Tilt;
								break;
                            case "ma19":
								maskInfos[j].Zoom = !string.IsNullOrEmpty(maskDatas[j]) ? (int)Math.Round(100 * DoubleForVBAdminTools.Parse(maskDatas[j])) : int.MinValue;
								setItems[j] |= MaskInfo.ItemFlag.Zoom;
								break;
							default:
								return;
						}
					}
				}
			}
			else
			{
				return;
			}
            #endregion

            #region 4).セット完了部
            // Every slot produces exactly one MaskInfoUpdated call, either with a converted zone
            // or with an empty MaskInfo.
            for (int i = 0; i < maskInfos.Length; i++)
			{
				if (MaskInfoUpdated != null)
				{
					MaskInfo newMaskInfo = new MaskInfo();
					// Slot 0 with all-zero geometry, not applied and with no position counts as
					// empty, unless slot 1 received all five geometry flags; in that case it is
					// converted like any other slot.
					if (i == 0 && !maskInfos[0].IsApply && maskInfos[0].Left == 0 && maskInfos[0].Top == 0 && maskInfos[0].Width == 0 && maskInfos[0].Height == 0 && maskInfos[0].Pan == int.MinValue && maskInfos[0].Tilt == int.MinValue && maskInfos[0].Zoom == int.MinValue)
					{
						if 
							(
								!
								(
									setItems[1] != MaskInfo.ItemFlag.None &&
									(setItems[1] & MaskInfo.ItemFlag.IsApply) == MaskInfo.ItemFlag.IsApply &&
									(setItems[1] & MaskInfo.ItemFlag.Left) == MaskInfo.ItemFlag.Left &&
									(setItems[1] & MaskInfo.ItemFlag.Top) == MaskInfo.ItemFlag.Top &&
									(setItems[1] & MaskInfo.ItemFlag.Width) == MaskInfo.ItemFlag.Width &&
									(setItems[1] & MaskInfo.ItemFlag.Height) == MaskInfo.ItemFlag.Height
								)
							)
						{
							setItems[0] = MaskInfo.ItemFlag.None;
							// None makes SetMaskInfo empty the slot and SetMaskToRectangle hide
							// it.
							Dispatcher.Invoke(MaskInfoUpdated, newMaskInfo, 0, setItems[0]);
							continue;
						}
					}
					else if 
						(
							setItems[i] == MaskInfo.ItemFlag.None ||
							(setItems[i] & MaskInfo.ItemFlag.IsApply) != MaskInfo.ItemFlag.IsApply ||
							(setItems[i] & MaskInfo.ItemFlag.Left) != MaskInfo.ItemFlag.Left ||
							(setItems[i] & MaskInfo.ItemFlag.Top) != MaskInfo.ItemFlag.Top ||
							(setItems[i] & MaskInfo.ItemFlag.Width) != MaskInfo.ItemFlag.Width ||
							(setItems[i] & MaskInfo.ItemFlag.Height) != MaskInfo.ItemFlag.Height
						)
					{
						setItems[i] = MaskInfo.ItemFlag.None;
						Dispatcher.Invoke(MaskInfoUpdated, newMaskInfo, i, setItems[i]);
						continue;
					}

					// Without controllable PT, every zone is placed at pan 0, tilt 0 and the fixed
					// zoom, as in the fallback range.
					if (!currentControlablePT)
					{
						// カメラの設定内容を使用しない
						maskInfos[i].Pan = 0;
						maskInfos[i].Tilt = 0;
						maskInfos[i].Zoom = MaskInfo.ZOOM_POSOTION_VALUE;
						setItems[i] |= MaskInfo.ItemFlag.Pan | MaskInfo.ItemFlag.Tilt | MaskInfo.ItemFlag.Zoom;
					}
					else
					{
						// カメラの設定内容を使用
						if (maskInfos[i].Pan == int.MinValue)
						{
							// A missing position takes the startup value captured at first load
							// and is marked as a substitute.
							maskInfos[i].Pan = panOfStartingApplication;
							maskInfos[i].isUseSubstituteValue = true;
							setItems[i] |= MaskInfo.ItemFlag.Pan;
						}
						if (maskInfos[i].Tilt == int.MinValue)
						{
							maskInfos[i].Tilt = tiltOfStartingApplication;
							maskInfos[i].isUseSubstituteValue = true;
							setItems[i] |= MaskInfo.ItemFlag.Tilt;
						}
						if (maskInfos[i].Zoom == int.MinValue)
						{
							maskInfos[i].Zoom = zoomOfStartingApplication;
							maskInfos[i].isUseSubstituteValue = true;
							setItems[i] |= MaskInfo.ItemFlag.Zoom;
						}
					}

					MaskParamConverter converter = new MaskParamConverter();
					// Conversion runs only if the converter accepts the pan, tilt and zoom; if it
					// refuses, the empty newMaskInfo is raised with the flags gathered so far.
					if(converter.SetCamParam(maskInfos[i].Pan, maskInfos[i].Tilt, maskInfos[i].Zoom))
					{
						// The stabilisation mode is set before the degree geometry so the
						// conversion can take it into account.
						converter.SetIS(currentISMode);
						converter.SetMaskParamDeg(maskInfos[i].Left, maskInfos[i].Top, maskInfos[i].Width, maskInfos[i].Height);
						converter.ConvertDegToPixels();
						// The converted pixel rectangle is rounded by GetRoundMaskSize in the
						// order X, Y, width, height.
						int[] maskSize = newMaskInfo.GetRoundMaskSize(new int[] { converter.GetMaskX(), converter.GetMaskY(), converter.GetMaskWidth(), converter.GetMaskHeight() });

						// video7シリーズの場合はズーム値を16:9から4:3へ変換する
						if ((Application.Current != null) && (((App)Application.Current).VideoSeries == ImageSizeForVBAdminTools.VideoSeriesType.Video7) && (currentControlablePT))
						{
							AngleTable.CameraType _cameraType;
							if (((App)Application.Current).CameraType == Selnevel.Common.NetWork.ConnectionData.CameraType.Mulan)
							{
								_cameraType = AngleTable.CameraType.MulanAndTerus;
							}
							else
							{
								_cameraType = AngleTable.CameraType.NecAndSelnevel;
							}

							// The converter above already used the unconverted zoom; only the zoom
							// reported in the update is converted.
							maskInfos[i].Zoom = AngleConversion.ConvertAngle16_9To4_3(maskInfos[i].Zoom, _cameraType);

						}
						// The update carries rounded pixel geometry in Left to Height and the
						// camera's original degrees in the Deg fields.
						newMaskInfo.MaskColorType = maskInfos[i].MaskColorType;
						newMaskInfo.IsApply = maskInfos[i].IsApply;
						newMaskInfo.Left = maskSize[0];
						newMaskInfo.DegLeft = maskInfos[i].DegLeft;
						newMaskInfo.Top = maskSize[1];
						newMaskInfo.DegTop = maskInfos[i].DegTop;
						newMaskInfo.Width = maskSize[2];
						newMaskInfo.DegWidth = maskInfos[i].DegWidth;
						newMaskInfo.Height = maskSize[3];
						newMaskInfo.DegHeight = maskInfos[i].DegHeight;
						newMaskInfo.Pan = maskInfos[i].Pan;
						newMaskInfo.Tilt = maskInfos[i].Tilt;
						newMaskInfo.Zoom = maskInfos[i].Zoom;
						newMaskInfo.isUseSubstituteValue = maskInfos[i].isUseSubstituteValue;
					}
					// Each converted zone is raised with the flags that were received or
					// substituted.
					Dispatcher.Invoke(MaskInfoUpdated, newMaskInfo, i, setItems[i]);
				}
			}
            #endregion
        }
		#endregion

		/// <summary>
		/// カメラ制御権奪取要求への応答
		/// </summary>
		/// <param name="responseValue">レスポンス返値</param>
		public void ClaimControlRightCompleted(string responseValue)
		{
			// Any reply that does not contain "enabled" counts as a refusal.
			if (!responseValue.Contains("enabled"))
			{
				// ドラッグ中かつ、カメラ制御権奪取中なら、ドラッグによるフォーカス枠移動を取り消し、もとに戻す
				if (IsGettingControlRightToDrag)
				{
					if (MaskInfoUpdated != null)
					{
						// Restoring BeforeDragMaskInfo with AllItems redraws the selected
						// rectangle where it was before the drag.
						Dispatcher.Invoke(MaskInfoUpdated, BeforeDragMaskInfo, Select, MaskInfo.ItemFlag.AllItems);
					}
				}
			}
			// Cleared whatever the reply, so a later reply cannot undo a newer drag.
			IsGettingControlRightToDrag = false;
		}

		/// <summary>
		/// カメラ制御権奪取要求CGI通信エラー
		/// </summary>
		/// <param name="exception">例外</param>
		public void ControlRightExcept(Exception exception)
		{
			// ドラッグ中かつ、カメラ制御権奪取中なら、ドラッグによるフォーカス枠移動を取り消し、もとに戻す
			if (IsGettingControlRightToDrag)
			{
				if (MaskInfoUpdated != null)
				{
					// A communication error is handled like a refusal: the drag is undone if a
					// control-right request was pending.
					Dispatcher.Invoke(MaskInfoUpdated, BeforeDragMaskInfo, Select, MaskInfo.ItemFlag.AllItems);
				}
			}
			// Cleared in every case, as in ClaimControlRightCompleted.
			IsGettingControlRightToDrag = false;
		}

		/// <summary>
		/// 次のマスクを選択
		/// </summary>
		public void SelectNextMask()
		{
			// Does nothing when nothing is selected.
			if (Select < 0) return;

			// 現在以降
			for (int i = Select + 1; i < maskInfos.Length; i++)
			{
				// Searches forward from the slot after the current one for a non-empty zone: from
				// slot 5, with 6 and 7 empty and 2 filled, the loops pick 2.
				if (maskInfos[i] != null && !maskInfos[i].IsEmpty)
				{
					Select = i;
					return;
				}
			}

			// 最初から現在以前
			for (int i = 0; i < Select; i++)
			{
				if (maskInfos[i] != null && !maskInfos[i].IsEmpty)
				{
					Select = i;
					return;
				}
			}

			// When no other zone qualifies, the current one stays selected if it still holds a
			// zone; otherwise the selection is cleared.
			Select = (maskInfos[Select] != null && !maskInfos[Select].IsEmpty) ? Select : -1;
		}

        /// <summary>
        /// プライバシーゾーンを追加
        /// </summary>
        /// <param name="maskInfo">プライバシーゾーン情報</param>
        public void AddMaskRectangle(MaskInfo maskInfo)
		{
			for(int i = 0; i < maskControls.Length; i++)
			{
				// The first hidden rectangle is the slot used for the new zone; when all eight are
				// visible, nothing is added.
				if(maskControls[i].Visibility != Visibility.Visible)
				{
					if(MaskInfoUpdated != null)
					{
						// All flags except MaskColorType are applied, so the new zone keeps the
						// shared mask colour; a clone keeps the caller's object separate.
						MaskInfoUpdated((MaskInfo)maskInfo.Clone(), i, ~MaskInfo.ItemFlag.MaskColorType);
                        // Select runs after the handlers have drawn the rectangle, so the focus
                        // frame takes the new position and size.
                        Select = i;
						return;
					}
				}
			}
		}

		/// <summary>
		/// プライバシーゾーン情報から座標を設定(選択矩形対象)
		/// </summary>
		public void SetMask(MaskInfo info)
		{
            if (MaskInfoUpdated != null)
            {
                // Targets the current selection; with nothing selected, SetMaskInfo writes slot 0
                // and SetMaskToRectangle skips drawing.
                MaskInfoUpdated.Invoke(info, Select, MaskInfo.ItemFlag.AllItems);
            }
		}

		/// <summary>
		/// プライバシーゾーン情報から座標を設定(任意の矩形対象)
		/// </summary>
		public void SetMask(MaskInfo info, int maskNum, MaskInfo.ItemFlag setItem)
		{
			if (MaskInfoUpdated != null)
			{
				MaskInfoUpdated.Invoke(info, maskNum, setItem);
			}
		}

		/// <summary>
		/// プライバシーゾーンの有効/無効を設定
		/// </summary>
		/// <param name="isApply">true:有効 false:無効</param>
		public void SetMaskApply(bool isApply)
		{
			// A fresh MaskInfo with only the IsApply flag set changes nothing else in the selected
			// slot.
			MaskInfo maskInfo = new MaskInfo();
			maskInfo.IsApply = isApply;
			if (MaskInfoUpdated != null)
			{
				MaskInfoUpdated.Invoke(maskInfo, Select, MaskInfo.ItemFlag.IsApply);
			}
		}

		/// <summary>
		/// プライバシーゾーンのカラーを設定
		/// </summary>
		/// <param name="colorType">カラー</param>
		public void SetMaskColor(MaskInfo.ColorType colorType)
		{
			MaskInfo maskInfo = new MaskInfo();
			maskInfo.MaskColorType = colorType;
			// The one colour object is raised for every slot, with only MaskColorType flagged.
			for (int maskNum = 0; maskNum < maskControls.Length; maskNum++)
			{
				if (MaskInfoUpdated != null)
				{
					MaskInfoUpdated.Invoke(maskInfo, maskNum, MaskInfo.ItemFlag.MaskColorType);
				}
			}
		}

		#region マスク矩形マウスイベント

		/// <summary>
		/// プライバシーゾーン矩形左ボタンクリック
		/// </summary>
		private void MaskRectangle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			((Rectangle)sender).MouseLeftButtonUp -= new MouseButtonEventHandler(MaskRectangle_MouseLeftButtonUp);
			((Rectangle)sender).ReleaseMouseCapture();

			// The clicked rectangle is found by reference in maskControls.
			int maskNum = -1;
			for (int i = 0; i < maskControls.Length; i++)
			{
				if (sender == maskControls[i])
				{
					maskNum = i;
					break;
				}
			}

			// Clicking the rectangle that is already selected does nothing.
			if (maskNum != -1 && maskNum != Select)
			{
				try
				{
					if (StartMaskSelectionByUser != null)
					{
						// A handler can throw UserCancelException to cancel the change, leaving
						// the old selection.
						StartMaskSelectionByUser();
					}
				}
				catch (UserCancelException)
				{
					return;
				}

				// MaskSelectionCompletedByUser is raised only after the selection has changed.
				Select = maskNum;
				if (MaskSelectionCompletedByUser != null)
				{
					MaskSelectionCompletedByUser();
				}
			}
		}

		/// <summary>
		/// 任意のマスクを選択する際のマスク矩形左ボタン押下処理
		/// </summary>
		private void MaskRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			((Rectangle)sender).CaptureMouse();
			((Rectangle)sender).MouseLeftButtonUp += new MouseButtonEventHandler(MaskRectangle_MouseLeftButtonUp);
		}

		#endregion

		#region フォーカス枠マウスイベント

		/// <summary>
		/// SelectMaskPanelコントロールからのフォーカス枠移動可否設定
		/// </summary>
		/// <param name="isMovable">true:移動可能 false:移動不可</param>
		private void SetFocusCtrlMovable(bool isMovable)
		{
            // Handlers are removed only when movement goes from allowed to not allowed.
            if (Control_CommonControl_Focus.IsMovable && !isMovable)
			{
                Control_CommonControl_Focus.DragMoveCompleted -= Control_CommonControl_Focus_DragMoved;
                Control_CommonControl_Focus.DragEnterCompleted -= Control_CommonControl_Focus_DragEntered;
                Control_CommonControl_Focus.DragLeaveCompleted -= Control_CommonControl_Focus_DragLeft;
			}
            // Handlers are added only on the change from not allowed to allowed, so repeated calls
            // never subscribe twice.
            if (!Control_CommonControl_Focus.IsMovable)
			{
				if (isMovable)
				{
                    Control_CommonControl_Focus.DragMoveCompleted += Control_CommonControl_Focus_DragMoved;
                    Control_CommonControl_Focus.DragEnterCompleted += Control_CommonControl_Focus_DragEntered;
                    Control_CommonControl_Focus.DragLeaveCompleted += Control_CommonControl_Focus_DragLeft;
				}
			}

            Control_CommonControl_Focus.IsMovable = isMovable;
		}

		/// <summary>
		/// フォーカス枠移動可能位置更新処理
		/// </summary>
		private void UpdateFocusCtrlMovableRegion()
		{
			if (!movableAreaInfo.IsFill || !IsDragging || Select == -1)
			{
                // Outside a drag, the frame may move anywhere in the clip area plus one pixel on
                // each side.
                Control_CommonControl_Focus.MovableRegion = new Rect(-1, -1, clipCtrlRect.Width + 2, clipCtrlRect.Height + 2);
				return;
			}

			Rect movableArea = maskInfos[Select].CameraAngleRect;
			Size imageSize = maskInfos[Select].BaseImageSize;
			// Units of the camera view per base-image pixel; a view 6000 wide over an image 1920
			// wide gives 3.125.
			double degPerPixelX = movableArea.Width / imageSize.Width;
			double degPerPixelY = movableArea.Height / imageSize.Height;

			// The mask's pixel offsets inside the camera view are turned into the same units, so
			// 192 pixels become 600.
			double left = maskInfos[Select].Left * degPerPixelX;
			double top = maskInfos[Select].Top * degPerPixelY;
			double right = left + maskInfos[Select].Width * degPerPixelX;
			double bottom = top + maskInfos[Select].Height * degPerPixelY;

			// The region spans every place the mask can reach as pan goes from PanMin to PanMax
			// and tilt from TiltMax down to TiltMin; its width works out to PanMax - PanMin +
			// right - left.
			Rect moveArea = new Rect(
				movableAreaInfo.PanMin - movableArea.Width / 2 + left,
				movableAreaInfo.TiltMax + movableArea.Height / 2 - top,
				movableAreaInfo.PanMax - movableArea.Width / 2 + right - (movableAreaInfo.PanMin - movableArea.Width / 2 + left),
				movableAreaInfo.TiltMax + movableArea.Height / 2 - top - (movableAreaInfo.TiltMin + movableArea.Height / 2 - bottom));

			Rect focusMoveArea = DegreeToCtrl(moveArea);
			Size expandSize = GetExpandSize(Select);
			// Widened by the extra size added by ExpandMaskRect, so a rectangle enlarged to its
			// minimum size fits.
			focusMoveArea.Inflate(expandSize.Width, expandSize.Height);

			// 端を表示域内に収める
			double _left = Math.Max(focusMoveArea.Left, 0);
			// The region is then clamped to 0 through the clip width and height.
			double _top = Math.Max(focusMoveArea.Top, 0);
			double _right = Math.Min(focusMoveArea.Right, clipCtrlRect.Width);
			double _bottom = Math.Min(focusMoveArea.Bottom, clipCtrlRect.Height);
			focusMoveArea = new Rect(_left, _top, _right - _left, _bottom - _top);


            // One extra pixel on each side allows for the frame's own border.
            Control_CommonControl_Focus.MovableRegion = Rect.Inflate(focusMoveArea, 1, 1);
		}

		/// <summary>
		/// マスク矩形とフォーカス枠の差分サイズを取得
		/// </summary>
		/// <param name="maskNum">マスク矩形</param>
		private Size GetExpandSize(int maskNum)
		{
			// マスク矩形のコントロール表示サイズが、最低表示サイズ未満の場合は、サイズが拡大される
			// フォーカス枠は可能な限りマスク矩形の表示サイズと一致させるように動作する
			// フォーカス枠移動可能範囲を算出する際にはマスク矩形の表示サイズではなく、フォーカス枠の拡大後表示サイズで算出させるために必要
			Rect ctrlMaskRect = DegreeToCtrl(maskInfos[maskNum].DegreeMaskRect);

			// マスク矩形が拡大によってはみ出る可能性のある分を計算して返す
			double widthExtra = (maskControls[maskNum].Width - ctrlMaskRect.Width) / 2;
			// Half the difference between the shown size and the converted degree size; a shown
			// width of 10 over a converted width of 4 gives 3.
			double heightExtra = (maskControls[maskNum].Height - ctrlMaskRect.Height) / 2;
			return new Size(widthExtra, heightExtra);
		}

        /// <summary>
        /// フォーカス枠矩形から対応するマスク情報を取得
        /// </summary>
        private MaskInfo GetMaskInfoFromFocusCtrl()
        {
            // Returns null with no selection or an empty frame, which makes IsDragging false.
            if (Select == -1 || Control_CommonControl_Focus.RectValue.IsEmpty) return null;

            // The frame border and any minimum-size enlargement are removed to recover the
            // rectangle the degrees describe.
            Rect ctrlMaskRect = Rect.Inflate(Control_CommonControl_Focus.RectValue, -FOCUS_RECT_THICKNESS, -FOCUS_RECT_THICKNESS);
            Size expandSize = GetExpandSize(Select);
            ctrlMaskRect.Inflate(-expandSize.Width, -expandSize.Height);
            Rect degMaskRect = CtrlToDegree(ctrlMaskRect);

            Rect baseRect = maskInfos[Select].CameraAngleRect;
			Size baseSize = maskInfos[Select].BaseImageSize;
            double basePerLeft = baseRect.Width / baseSize.Width;
            double basePerTop = baseRect.Height / baseSize.Height;
            double beforeBaseLeft = maskInfos[Select].Left * basePerLeft;
            double beforeBaseTop = maskInfos[Select].Top * basePerTop;

            // A clone is returned so drag arithmetic does not change the stored slot.
            MaskInfo maskInfo = (MaskInfo)maskInfos[Select].Clone();
            // Pan and tilt are recovered from the frame position by reversing the offset used in
            // UpdateFocusCtrlMovableRegion: pan = left - offsetLeft + width/2 and tilt = top +
            // offsetTop - height/2.
            maskInfo.Pan = (int)Math.Round(degMaskRect.Left - beforeBaseLeft + baseRect.Width / 2);
            maskInfo.Tilt = (int)Math.Round(degMaskRect.Top + beforeBaseTop - baseRect.Height / 2);
            return maskInfo;
        }

		/// <summary>
		/// パンチルト位置矩形の描画
		/// </summary>
		private void DrawPanTiltRectangle(MaskInfo info)
		{
			// 可動範囲が初期値,もしくは矩形情報がない場合
			if (movableAreaInfo.ZoomMax == int.MinValue || info == null)
			{
				// Hidden until a movable zoom maximum is known, or when no info is given.
				Control_Rectangle_PanTilt.Visibility = Visibility.Hidden;
				return;
			}

			// The box is centred on the pan and tilt using integer maths: with ZoomMax 6000, the
			// half-width is 6001/2 = 3000 and the half-height is (54000+31)/32 = 1688.
			Rect ctrlRect = DegreeToCtrl(new Rect(
				info.Pan - (movableAreaInfo.ZoomMax + 1) / 2,
				info.Tilt + (movableAreaInfo.ZoomMax * 9 + 31) / 32,
				(movableAreaInfo.ZoomMax + 1) / 2 * 2,
				(movableAreaInfo.ZoomMax * 9 + 31) / 32 * 2));
			Control_Rectangle_PanTilt.Margin = new Thickness(ctrlRect.Left, ctrlRect.Top, 0, 0);
			// The size is set only when the box first appears; later moves change only its margin.
			if (Control_Rectangle_PanTilt.Visibility != Visibility.Visible)
			{
				Control_Rectangle_PanTilt.Width = ctrlRect.Width;
				Control_Rectangle_PanTilt.Height = ctrlRect.Height;
				Control_Rectangle_PanTilt.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// フォーカス枠がドラッグされた
		/// </summary>
		private void Control_CommonControl_Focus_DragMoved()
		{
			// Ignored unless a drag was started with a valid selection.
			if (!IsDragging)
			{
				return;
			}

			// マウス位置をDegreeに変換
			Rect currnetCtrlPointOnIndent = CtrlToDegree(new Rect(dragPoint.X, dragPoint.Y, 0, 0));
			// Zero-size rectangles let CtrlToDegree turn the start point and the current mouse
			// point into degrees.
			Rect nextCtrlPointOnIndent = CtrlToDegree(new Rect(Mouse.GetPosition(this).X, Mouse.GetPosition(this).Y, 0, 0));

			// PANTILTマスク現在位置と、Mouseの座標差分
			double nextLeft = nextCtrlPointOnIndent.Left - currnetCtrlPointOnIndent.Left;
			// The tilt change uses the same difference between the converted points as the pan
			// change.
			double nextTop = nextCtrlPointOnIndent.Top - currnetCtrlPointOnIndent.Top;

			// PANTILT差分分加算し、四捨五入 → ドラッグ前の情報に差分情報を加えて、実際移動先の値設定
			int pan = (int)Math.Round(dragMaskInfo.Pan + nextLeft);
			// The offset is added to the position captured at drag start, not to the current one,
			// so rounding errors do not build up over many moves.
			int tilt = (int)Math.Round(dragMaskInfo.Tilt + nextTop);

			// 移動先の座標を移動可能範囲に収める(フォーカス枠画像の移動可能範囲に誤差の可能性)
			pan = Math.Max(pan, movableAreaInfo.PanMin);
			// Clamped to the movable range because the frame's allowed region can be slightly off.
			pan = Math.Min(pan, movableAreaInfo.PanMax);

			tilt = Math.Max(tilt, movableAreaInfo.TiltMin);
			// Tilt is clamped the same way as pan.
			tilt = Math.Min(tilt, movableAreaInfo.TiltMax);

			maskInfos[Select].Pan = pan;
			// The stored slot is changed directly before the event, so SetMaskInfo merges the slot
			// with itself.
			maskInfos[Select].Tilt = tilt;

			DrawPanTiltRectangle(maskInfos[Select]);

			// マスク情報変更イベント
			if (MaskInfoUpdated != null)
				MaskInfoUpdated(maskInfos[Select], Select, MaskInfo.ItemFlag.Pan | MaskInfo.ItemFlag.Tilt);

			// フォーカス枠矩形の移動完了を通知する
			if (MaskDragMoved != null)
			{
				// Listeners get the stored slot and the flags of the fields that changed.
				MaskDragMoved(maskInfos[Select], MaskInfo.ItemFlag.Pan | MaskInfo.ItemFlag.Tilt);
			}
		}

		/// <summary>
		/// フォーカス枠ドラッグ開始
		/// </summary>
		private void Control_CommonControl_Focus_DragEntered()
		{
			// ドラッグ開始位置記録
			dragPoint = Mouse.GetPosition(this);
			// マスク情報取得更新
			dragMaskInfo = GetMaskInfoFromFocusCtrl();

            // Kept for ClaimControlRightCompleted and ControlRightExcept to restore the zone.
            BeforeDragMaskInfo = (MaskInfo)maskInfos[Select].Clone();

            DrawPanTiltRectangle(maskInfos[Select]);

            // Runs after dragPoint and dragMaskInfo are set, so IsDragging is true and the tighter
            // drag region is used.
            UpdateFocusCtrlMovableRegion();

			// Marks a drag in progress so the matching end event is handled.
			isPreview = false;
		}

		/// <summary>
		/// フォーカス枠ドラッグ終了
		/// </summary>
		private void Control_CommonControl_Focus_DragLeft()
		{
			// プレビュー状態の場合は以下の処理が、SelectMaskPanel側の処理で二重に読み込まれてしまうのでしない
			if (!isPreview)
			{
				isPreview = true;

				// ドラッグ位置情報を初期化
				dragPoint = new Point(double.NaN, double.NaN);
				// ドラッグ対象のマスク情報を初期化
				dragMaskInfo = null;

                // Passing null hides the pan/tilt box.
                DrawPanTiltRectangle(null);

				// IsDragging is now false, so the region goes back to the whole clip area.
				UpdateFocusCtrlMovableRegion();

				// ドラッグ完了イベント
				if (MaskDragLeft != null)
				{
					// Set before the event, so a control-right reply handled during or after
					// MaskDragLeft can undo the drag.
					IsGettingControlRightToDrag = true;
					MaskDragLeft();
				}
			}
		}



		/// <summary>
		/// フォーカス(移動ドラッグ)枠ドラッグ移動完了イベント型
		/// </summary>
		/// <param name="info">フォーカス枠にて指示された移動位置を反映したマスク情報</param>
		/// <param name="setItem">変更されたマスクの各設定項目</param>
		public delegate void DragMoveMaskCompleted(MaskInfo info, MaskInfo.ItemFlag setItem);

		/// <summary>
		/// フォーカス(移動ドラッグ)枠ドラッグ移動完了イベント
		/// </summary>
		public event DragMoveMaskCompleted MaskDragMoved;

		/// <summary>
		/// フォーカス(移動ドラッグ)枠ドラッグ終了完了イベント型
		/// </summary>
		public delegate void DragLeaveMaskCompleted();

		/// <summary>
		/// フォーカス(移動ドラッグ)枠ドラッグ終了完了イベント
		/// </summary>
		public event DragLeaveMaskCompleted MaskDragLeft;

		#endregion

		#region プレビュー用マスク操作を想定したイベント

		/// <summary>
		/// プライバシーゾーン選択完了イベント型
		/// </summary>
		/// <param name="info">フォーカス枠の更新を行うマスク情報</param>
		public delegate void SelectMaskCompleted(MaskInfo info);

		/// <summary>
		/// プライバシーゾーン選択完了イベント
		/// </summary>
		public event SelectMaskCompleted MaskSelected;


        /// <summary>
        /// フォーカス枠制御可不可可不可変更処理型</summary>
        /// <param name="isControlable">true:制御可 false:制御不可</param>
        public delegate void UpdateControlablePTStateCompleted(bool isControlable);

		/// <summary>
		/// フォーカス枠制御可不可可不可変更処理
		/// </summary>
		public event UpdateControlablePTStateCompleted ControlablePTStateUpdated;


		/// <summary>
		/// マスク選択を行うユーザ操作イベント型
		/// </summary>
		public delegate void ChangeMaskSelectionByUserDelegate();

		/// <summary>
		/// マスク選択を行うユーザ操作開始イベント
		/// </summary>
		public event ChangeMaskSelectionByUserDelegate StartMaskSelectionByUser;

		/// <summary>
		/// マスク選択を行うユーザ操作完了(PTZ制御権奪取完了)イベント
		/// </summary>
		public event ChangeMaskSelectionByUserDelegate MaskSelectionCompletedByUser;

		#endregion
	}

}
