/*
 * A WPF user control that shows the camera image with an overlay canvas. On that canvas, detection
 * rules are drawn, edited and shown as rectangles, polygons or polylines snapped to a block grid.
 * Clicks build vertices through DrawPolygon or DrawLine until CloseLine turns them into a Shape
 * stored in the rule's Region; UpdatePolyPoints then derives block coordinates and the hex
 * PolyLengths and PolyFills strings, and CreatePolyXYToShape goes the other way when rules are
 * loaded or the view is resized. A Ctrl key or lock-button mode hides regions and turns a left
 * click into a pan/tilt request, computed from the camera limits gathered in
 * CameraInformationCompleted. Vertex thumbs, their count table, the rubber-band segment and the
 * handler counter are static and so shared by every instance, while viewerWidth, viewerHeight and
 * the canvas size choose a 16-pixel grid at 960x540 and an 8-pixel grid otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Common.Tools;
using Selnevel.Intelligent;
using Selnevel.Intelligent.Control;
using Selnevel.Intelligent.Image;
using Selnevel.Intelligent.Model;
using Selnevel.Intelligent.Util;
using Selnevel.Intelligent.View;

namespace Selnevel.Intelligent
{
	public partial class IntelligentVideoControl : UserControl
	{
		// Show mode values.
		private const int ShowRule = 0;
		private const int ShowRuleAll = 1;
		private const int ShowDetect = 2;
		private const int ShowNone = 3;
		
		/// <summary>
		/// NoneDetection is compared with the rule's Detection cast to int in CreateShapeFromRule;
		/// CONVERT_SHAPE_PARAM_4 is the point count of a rectangle or tamper region in
		/// CreatePolyXYToShape.
		/// </summary>
		private const int NoneDetection = 0;
		private const int CONVERT_SHAPE_PARAM_4 = 4;
		
		/// <summary>
		/// Polygon and rectangle regions use 0.3 opacity for both fill and stroke; lines use a
		/// 0.5-opacity stroke 5 pixels wide with miter limit 1 (see SetBrushToShape and CloseLine).
		/// </summary>
		private const double RULE_REGION_SHAPE_FILL_OPACITY = 0.3;
		private const double RULE_REGION_SHAPE_STROKE_OPACITY = 0.5;
		private const double RULE_REGION_SHAPE_STROKE_THICKNESS = 5;
		private const double RULE_REGION_SHAPE_STROKE_MITER_LIMIT = 1;
		
		/// <summary>
		/// Becomes true right after InitializeComponent; the combobox handlers ignore selection
		/// changes until then.
		/// </summary>
		private bool initCompleted;
		/// <summary>
		/// Last vertex placed; new segments link from it, and it is null between drawings, so
		/// AddThumb draws no connector for a first vertex.
		/// </summary>
		private IntelligentThumb previousThumb;
		/// <summary>
		/// Canvas positions of the vertices placed so far; CreateShape clones it into the final
		/// shape, and CreatePolyXYToShape also uses it as a scratch buffer that it clears after
		/// use.
		/// </summary>
		private PointCollection pointCollection;
		/// <summary>
		/// Rectangle origin recorded in OnShapeDown and advanced on every OnShapeMove step; the
		/// right and bottom values are derived from it plus the rectangle size.
		/// </summary>
		private double canvasLeft;
		private double canvasTop;
		private double canvasRight;
		private double canvasBottom;
		private int showMode;
		private int showObject;
		/// <summary>
		/// isKeyLock is set while Ctrl holds the view in camera-control mode and isButtonLock while
		/// the lock button is on; either one hides regions and blocks region editing.
		/// </summary>
		private bool isKeyLock;
		private bool isButtonLock;
		/// <summary>
		/// Tracks a physically held Ctrl key; CtrlKeyOnChecked combines it with isButtonLock.
		/// </summary>
		private bool isCtrlKey;
		private bool isCameraFixed;
		/// <summary>
		/// Public flag for block display: set after a polygon is closed or a shape is dragged,
		/// cleared by the 2-second blockTimer, a resize drag start or a screen lock.
		/// </summary>
		public bool isShowBlock;
		/// <summary>
		/// Optional callback consulted before click-to-move and in VideoBaseLock; when null, click
		/// control is refused and the refresh button simply follows isEnabled.
		/// </summary>
		public Func<bool> IsControled;
		/// <summary>
		/// Becomes true on the first BlockTimerStart and stays true, so later calls stop the timer
		/// before starting it again.
		/// </summary>
		private bool UpdateBlockTimer;
		/// <summary>
		/// Set on each OnShapeMove step and read by OnShapeUp to decide whether blocks are shown
		/// after the drag.
		/// </summary>
		private bool isMouseMove;
		
		/// <summary>
		/// Handles one click while a polygon is being drawn by turning the snapped click into a new
		/// vertex thumb linked to the previous one. Returns true while drawing should continue.
		/// Returns false after a click on an existing vertex (with three or more vertices) or on
		/// reaching the vertex limit, both of which raise PtMouseDownEventHandler as a request to
		/// close the shape. Also returns false, doing nothing, once all three vertex stores hold
		/// MAX_VERTEX_COUNT entries.
		/// </summary>
		public bool DrawPolygon(MouseEventArgs args)
		{
			bool retResult = false;
			
			// Drawing continues while any of the three parallel stores is below the limit; they
			// normally grow together, one entry per vertex.
			if (pointThumbCollection.Count < MAX_VERTEX_COUNT || 
				pointCount.Count < MAX_VERTEX_COUNT || 
				pointCollection.Count < MAX_VERTEX_COUNT)
			{
				// The click is taken relative to the preview canvas, shifted by
				// GetCorrectValueForVGA, snapped by PosToBlock and then moved by
				// GetCorrectHorizontalPos. For a QVGA stream at 960x540, x=300 becomes 308, snaps
				// to 304 and, being a multiple of 16, ends at 296. Without QVGA both shifts are 0
				// and 300 snaps to 304.
				Point canvasPt = args.GetPosition(Control_Canvas_PreviewImage);
				
				// Adjust 8pixel.
				canvasPt.X += GetCorrectValueForVGA();
				
				PosToBlock(ref canvasPt);
				
				//Adjust presence of an object for centralization
				// centralization
				canvasPt.X += GetCorrectHorizontalPos(canvasPt.X);
				
				int thumbCount = PointThumbCollection.Count;
				// A click on an existing vertex is never added again. With one or two vertices it
				// is ignored and true is returned. From three vertices on, it raises PtMouseDown
				// for the last vertex to close the polygon and returns false.
				if (0 < thumbCount && CheckThumbPointDuplicate(ref canvasPt))
				{
					// First time mouse click.
					if (2 >= thumbCount)
					{
						return retResult = true;
					}
					
					// from 2 times clicked, return start point
					PtMouseDown(previousThumb, args);
					return retResult;
				}
				
				CanvasManager.RemoveAdorner();
				
				// Style setteing.
				Style thumbStyle = (Style)Application.Current.FindResource("Control_Style_PolyThumb");
				
				
				// Thumb generation.
				IntelligentThumb pt = new IntelligentThumb(thumbStyle, canvasPt, viewerWidth, viewerHeight);
				
				// CreateがThumbに追加(同じクラスの中のメソッド)呼び出し
				AddThumb(pt, previousThumb);
				
				// If no pointCount has pt
				if (!pointCount.ContainsKey(pt))
				{
					//add pt to pointCounto and add canvasPt -> pointCollection
					pointCount.Add(pt, 1);
					// pointCount is keyed by the thumb object. The new thumb's snapped position
					// joins pointCollection, and the thumb becomes the link source for the next
					// vertex.
					pointCollection.Add(pt.GetPosition());
					previousThumb = pt;
				}
				
				// On reaching the limit, a thumb is built at the first vertex (snapped again) and
				// passed to PtMouseDown, so the subscriber receives the same close request as a
				// click on the start point; false is returned.
				if (pointThumbCollection.Count == MAX_VERTEX_COUNT || pointCount.Count == MAX_VERTEX_COUNT || pointCollection.Count == MAX_VERTEX_COUNT)
				{
					// Creation of broken line(最後の四角面積)
					Point startPt = pointCollection[0];
					PosToBlock(ref startPt);
					var startThumb = new IntelligentThumb(startPt, viewerWidth, viewerHeight);
					this.previousThumb = startThumb;
					this.PtMouseDown(this.previousThumb, args);
				}
				else
				{
					retResult = true;
				}
			}
			
			return retResult;
		}
		
		// Acquisition directionOfPassing  Drawing Line.
		public bool DrawLine(MouseEventArgs args, int directionOfPassing)
		{
			// Line counterpart of DrawPolygon for passing detection: each click adds a snapped
			// vertex plus an arrow at the midpoint of the new segment. Returns true to keep
			// drawing. Returns false when a click on an existing vertex (two or more vertices) or
			// the vertex limit raises PtMouseDown to finish the line, or when no Viewbox arrow
			// resource is found.
			bool retResult = false;
			if (pointThumbCollection.Count < MAX_VERTEX_COUNT || pointCount.Count < MAX_VERTEX_COUNT || pointCollection.Count < MAX_VERTEX_COUNT)
			{
				Point canvasPt = args.GetPosition(Control_Canvas_PreviewImage);
				
				// Adjust 8pixel.
				canvasPt.X += GetCorrectValueForVGA();
				
				PosToBlock(ref canvasPt);
				
				// Adjust presence of an object for centralization
				canvasPt.X += GetCorrectHorizontalPos(canvasPt.X);
				
				int thumbCount = PointThumbCollection.Count;
				// Duplicate click: with a single vertex it is ignored; from two vertices on it
				// finishes the line through the last vertex.
				if (0 < thumbCount && CheckThumbPointDuplicate(ref canvasPt))
				{
					// First time mouse click.
					if (1 == thumbCount)
					{
						return retResult = true;
					}
					
					// from 2 times clicked, return start point
					PtMouseDown(previousThumb, args);
					return retResult;
				}
				
				CanvasManager.RemoveAdorner();
				
				// The first vertex gets the start-thumb style and every later one the end-thumb
				// style, chosen by whether pointThumbCollection is still empty.
				Style thumbStyle = GetAddLineThumbStyle();
				
				// Thumb generation.
				IntelligentThumb pt = new IntelligentThumb(thumbStyle, canvasPt, viewerWidth, viewerHeight);
				
				// Restyle the previous end thumb as a vertex.
				int temp = pointCollection.Count;
				
				// From the third click on, the thumb that was the end point is taken off the
				// canvas and replaced by a plain vertex-styled thumb at the same position, linked
				// to the thumb before it, so only the newest vertex keeps the end style. The new
				// thumb below still links to previousThumb, which is the replaced object at that
				// same position.
				if (2 <= temp)
				{
					IntelligentThumb delThumb = pointThumbCollection[pointThumbCollection.Count - 1];
					CanvasManager.RemoveElement(delThumb);
					pointThumbCollection.RemoveAt(pointThumbCollection.Count - 1);
					
					Style thumbStyletmp = (Style)Application.Current.FindResource("Control_Style_PolyThumb");
					IntelligentThumb pttmp = new IntelligentThumb(thumbStyletmp, delThumb.GetPosition(),
					                                              viewerWidth, viewerHeight);
																	  
					AddThumb(pttmp, pointThumbCollection[pointThumbCollection.Count - 1]);
				}
				// CreateがThumbに追加(同じクラスの中のメソッド)呼び出し
				AddThumb(pt, previousThumb);
				
				// If no pointCount has pt
				if (!pointCount.ContainsKey(pt))
				{
					//add pt to pointCounto and add canvasPt -> pointCollection
					if (null != previousThumb)
					{
						// make midpoint between pt and previousThumb. draw arrowElement.
						Point A = pt.GetPosition();
						// The new segment runs from the previous vertex B to the new vertex A. Its
						// midpoint places the arrow, and its angle plus the offset from
						// GetArrowAngle rotates it. The resource is deep-copied because a WPF
						// element can have only one parent, and each segment needs its own arrow.
						Point B = previousThumb.GetPosition();
						Point midPoint = UtilConverter.GetMidpoint(ref A,ref B);
						
						// get angle between pt and previousThumb for rendering angle transfer.
						double angle = UtilConverter.GetAngle(ref A, ref B);
						
						Viewbox arrowTemplate = GetArrowElement(directionOfPassing) as Viewbox;
						if (null == arrowTemplate) {
							return false;
						}
						arrowTemplate = (Viewbox)WPFUtility.DeepCopy(arrowTemplate);

						// make a copy for Arrow design. (Because of drawing multi-Arrow)
						CanvasManager.AddChild(arrowTemplate);
						arrowElementList.Add(arrowTemplate);
						// Top-left is offset by half the arrow's size so the arrow is centred on
						// the midpoint; the rotation turns about that same centre.
						double halfHeight = arrowTemplate.Height / 2;
						double halfWidth = arrowTemplate.Width / 2;
						arrowTemplate.SetValue(Canvas.TopProperty, midPoint.Y - halfHeight);
						arrowTemplate.SetValue(Canvas.LeftProperty, midPoint.X - halfWidth);
						
						// set the offset to the arrow direction of travel
						double arrowAngle = GetArrowAngle(directionOfPassing);
						arrowTemplate.RenderTransform = new RotateTransform(angle + arrowAngle, halfWidth, halfHeight);
					}

					pointCount.Add(pt, 1);
					pointCollection.Add(pt.GetPosition());
					previousThumb = pt;
				}
				
				// At the limit, a line is finished through its newest vertex, whereas a polygon
				// closes back to its first vertex.
				if (pointThumbCollection.Count == MAX_VERTEX_COUNT || pointCount.Count == MAX_VERTEX_COUNT || pointCollection.Count == MAX_VERTEX_COUNT)
				{
					PtMouseDown(previousThumb, args);
				}
				else
				{
					retResult = true;
				}
			}
			
			return retResult;
		}
		
		/// <summary>
		/// Exact Point equality against every placed thumb; repeats are caught because both
		/// positions went through the same snapping and correction.
		/// </summary>
		private bool CheckThumbPointDuplicate(ref Point position)
		{
			foreach(IntelligentThumb thumb in PointThumbCollection)
			{
				if (thumb.GetPosition() == position)
				{
					return true;
				}
			}
			return false;
		}
		private Style GetAddLineThumbStyle()
		{
			var styleKey = pointThumbCollection.Count == 0 ? "Control_Style_StartThumb" : "Control_Style_EndThumb";
			return (Style)Application.Current.FindResource( styleKey );
		}
		
		/// <summary>
		/// Hooks the thumb's PreviewMouseDown to PtMouseDown, so clicking an existing vertex later
		/// raises the close request, then puts it on the canvas. A connector to linkTargetThumb is
		/// added only when previousThumb is set, which leaves the very first vertex unconnected.
		/// </summary>
		private void AddThumb(IntelligentThumb addThumb, IntelligentThumb linkTargetThumb)
		{
			addThumb.PreviewMouseDown += this.PtMouseDown;
			pointThumbCollection.Add(addThumb);

			CanvasManager.AddChild(addThumb);
			
			if (null != previousThumb)
			{	// 線のプロパティを返却
				LineGeometry geometry = addThumb.LinkTo(linkTargetThumb, true);
				// 線のオブジェクトを描画
				Control_GeometryGroup_connectors.Children.Add(geometry);
			}
		}
		
		// retrieve the corresponding arrow according to the directionOfPassing
		private UIElement GetArrowElement(int directionOfPassing)
		{
			// Direction 0 and any unknown value use the double-headed ArrowBoth resource; 1 and 2
			// share the single Arrow resource and differ only in the rotation from GetArrowAngle.
			UIElement arrowElement = null;
			
			switch (directionOfPassing)
			{
				case 0:
					arrowElement = (UIElement)Application.Current.FindResource("ArrowBoth");
					break;
				case 1:
				case 2:
					arrowElement = (UIElement)Application.Current.FindResource("Arrow");
					break;
				default:
					arrowElement = (UIElement)Application.Current.FindResource("ArrowBoth");
					break;
			}
			return arrowElement;
		}
		// returns arrow icon offset angle
		private double GetArrowAngle(int directionOfPassing)
		{
			// Offset added to the segment angle: 90 degrees for 0 and 1, 270 for 2 (pointing the
			// single arrow the opposite way to 1), and 0 for anything else.
			double arrowAngle = 0;
			
			switch (directionOfPassing)
			{
				case 0:
					arrowAngle = 90;
					break;
				case 1:
					arrowAngle = 90;
					break;
				case 2:
					arrowAngle = 270;
					break;
				default:
					arrowAngle = 0;
					break;
			}
			return arrowAngle;
		}

		// Close Draw Line
		public bool CloseLine(IntelligentThumb pt, IntelligentRuleParameter rule)
		{
			// Turns the vertices collected by DrawPolygon or DrawLine into the rule's final shape.
			// Returns false and changes nothing when an argument is null or too few points were
			// placed. Otherwise it clears all drawing state, installs the shape with its adorner
			// and event handlers, stores its block coordinates in the rule, and returns true.
			if (null == pt || null == rule) {
				return false;
			}
			
			if (!CheckInvalidPointCount(rule.SettingToolInfo))
			{
				return false;
			}
			
			// Creation of broken line(最後の四角面積)
			previousThumb = pt;
			
			
			// Generation of Shape.
			Shape poly = CreateShape(rule.SettingToolInfo);
			
			// CreateShape has already cloned pointCollection, so the temporary connectors and the
			// vertex table can be dropped now.
			Control_GeometryGroup_connectors.Children.Clear();
			previousThumb = null;
			pointCount.Clear();
			
			// One brush serves both cases: a polygon is filled and stroked at 0.3 opacity, and a
			// line is stroked only, at 0.5 opacity and 5 pixels wide.
			SolidColorBrush sFill = new SolidColorBrush(ViewConverter.ToColor(rule.Color, rule.RuleNo));
			switch (rule.SettingToolInfo)
			{
				case IntelligentSettingToolValue.DrawMode.Polygon:
				    sFill.Opacity = RULE_REGION_SHAPE_FILL_OPACITY;
				    poly.Fill = sFill;
					break;
				case IntelligentSettingToolValue.DrawMode.Line:
				    sFill.Opacity = RULE_REGION_SHAPE_STROKE_OPACITY;
					poly.StrokeThickness = RULE_REGION_SHAPE_STROKE_THICKNESS;
					poly.StrokeMiterLimit = RULE_REGION_SHAPE_STROKE_MITER_LIMIT;
					break;
			}
			poly.Stroke = sFill;
			
			CanvasManager.AddChild(poly);
			
			// Thumbs and arrows are removed from the canvas before their lists are cleared; the
			// lists are the only record of which elements to remove.
			CanvasManager.RemoveElements(pointThumbCollection.GetEnumerator());
			CanvasManager.RemoveElements(arrowElementList.GetEnumerator());
			pointThumbCollection.Clear();
			pointCollection.Clear();
			arrowElementList.Clear();
			
			//Adding Multi-Rule.
			rule.Region = poly;
			
			// It makes Event applicable.
			CanvasManager.AddCtrlEventHandler(poly);
			
			//Polygon Edit
			UpdatePolyPoints(rule);
			
			// UpdatePolyPoints above reads rule.Region, so Region has to be assigned before it;
			// the adorner makes the new shape resizable straight away.
			CanvasManager.AddAdorner(CreateAdorner(poly, rule.SettingToolInfo));
			
			// Detaching the canvas click and move handlers ends drawing mode, so further clicks no
			// longer add vertices.
			RegionSettingEventHandler(false, rule);
			
			// Drawing Arrow for Line
			DrawArrow(rule);
			
			// Drawing Blcok
			DrawBlock(rule.SettingToolInfo);
			
			return true;
		}
		
		// Check for incorrect number of points in the region.
		private bool CheckInvalidPointCount(IntelligentSettingToolValue.DrawMode drawMode)
		{
			// Enough points to build a shape means more than 2 for a polygon and more than 1 for a
			// line; any other draw mode gives false.
			bool result  = false;
			
			switch (drawMode)
			{
				case IntelligentSettingToolValue.DrawMode.Polygon:
					result = (2 < pointCollection.Count);
					break;
				case IntelligentSettingToolValue.DrawMode.Line:
					result = (1 < pointCollection.Count);
					break;
			}
			
			return result;
		}
		
		// Creation of Shape.
		private Shape CreateShape(IntelligentSettingToolValue.DrawMode drawMode)
		{
			// A polygon gets its first point appended to pointCollection so the stored outline is
			// closed; UpdatePolyPoints later skips that last point. The clone gives the shape its
			// own collection, apart from the buffer cleared afterwards. Other draw modes return
			// null.
			Shape shape = null;
			
			switch (drawMode)
			{
				case IntelligentSettingToolValue.DrawMode.Polygon:
					{
						Polygon poly = new Polygon();
						
						//Polygon Set Points
						pointCollection.Add(pointCollection[0]);
						
						PointCollection pm = pointCollection.Clone();
						poly.Points = pm;
						
						shape = poly;
					}
					break;
				case IntelligentSettingToolValue.DrawMode.Line:
					{
						Polyline poly = new Polyline();
						PointCollection pm = pointCollection.Clone();
						poly.Points = pm;
						
						shape = poly;
					}
					break;
			}
			return shape;
		}
		
		// Creation of Adorner.
		private Adorner CreateAdorner(Shape shape, IntelligentSettingToolValue.DrawMode drawMode)
		{
			// Both adorner types receive the same drag callbacks, viewer size, horizontal limits
			// and the two correction delegates used when placing points; a Rect mode returns null.
			Adorner adorner = null;
			switch (drawMode)
			{
				case IntelligentSettingToolValue.DrawMode.Polygon:
					adorner = new PolyResize(shape,
					                         AdornedElementDragStart,
					                         AdornedElementDragDelta,
					                         AdornedElementDragOver,
					                         viewerWidth,
					                         viewerHeight,
					                         GetViewerXMin(),
					                         GetViewerXMax(),
					                         GetCorrectHorizontalPos,
					                         GetCorrectValueForVGA);
					break;
				case IntelligentSettingToolValue.DrawMode.Line:
					adorner = new LineResize(shape,
					                         AdornedElementDragStart,
					                         AdornedElementDragDelta,
					                         AdornedElementDragOver,
					                         viewerWidth,
					                         viewerHeight,
					                         GetViewerXMin(),
					                         GetViewerXMax(),
					                         GetCorrectHorizontalPos,
					                         GetCorrectValueForVGA);
					break;
			}
			
			return adorner;
		}
		
		// Drawing Blocks.
		private void DrawBlock(IntelligentSettingToolValue.DrawMode drawMode)
		{
			// Only polygons turn the block display on, and the 2-second blockTimer turns it off
			// again; lines show no blocks.
			switch (drawMode)
			{
				case IntelligentSettingToolValue.DrawMode.Polygon:
		            // set rule's IsShowBlock params
		            isShowBlock = true;
		            BlockTimerStart();
		    		break;
			    default:
			        break;
			}
		}
		
		// Drawing line by mouse movemetn.
		private void DrawlineOnMouseMove(MouseEventArgs args)
		{
			// Draws the rubber-band segment from the last vertex to the snapped cursor. The
			// previous rubber-band geometry is removed first, so only one segment follows the
			// cursor; previousLineGeometry is static, so that one segment is shared by all
			// instances. Nothing is drawn before the first vertex, because pointCount is empty
			// then.
			Point canvasPt = args.GetPosition(Control_Canvas_PreviewImage);
			
			// Adjust 8pixel.
			canvasPt.X += GetCorrectValueForVGA();
			
			PosToBlock(ref canvasPt);
			
			// Adjust presence of an object for centralization
			canvasPt.X += GetCorrectHorizontalPos(canvasPt.X);
			
			// Sample Thumb generation.
			IntelligentThumb pt = new IntelligentThumb(canvasPt, viewerWidth, viewerHeight);
			
			if (null != previousLineGeometry)
			{
				Control_GeometryGroup_connectors.Children.Remove(previousLineGeometry);
			}
			
			if (null != previousThumb && pointCount.Count > 0)
			{	// Property returned for drawing
				LineGeometry geometry = previousThumb.LinkTo(pt, false);
				// Draw a line object
				Control_GeometryGroup_connectors.Children.Add(geometry);
				previousLineGeometry = geometry;
			}
		}

		// Drawing Arrow for Line
		public void DrawArrow(IntelligentRuleParameter rule)
		{
			// Arrows are drawn only while regions are visible and no Ctrl or button lock is
			// active, and only for Polyline regions. A line with n points gets n-1 arrows, one per
			// segment.
			if (showMode == ShowNone || CtrlKeyOnChecked() == true) return;
			
			if (isButtonLock == true || isKeyLock == true || showMode == ShowNone) return;
			// Erases unnecesary shape.
			if (rule == null || rule.Region == null) return;

			// show RuleArrow
			var line = rule.Region as Polyline;
			if (null == line) {
				return;
			}
			// s is fixed at Count-1, so i+1 stays in range. end and start are passed in the same
			// order in which DrawLine passes the new and previous vertex, so the arrows keep the
			// orientation they had while drawing.
			for (int s = line.Points.Count - 1, i = 0; i < s; i++) 
			{
				Point start = line.Points[i];
				Point end = line.Points[i+1];
							
				// make midpoint between pt and previousThumb. draw arrowElement.
				Point midPoint = UtilConverter.GetMidpoint(ref end,ref start);
							
				// get angle between pt and previousThumb for rendering angle transfer.
				double angle = UtilConverter.GetAngle(ref end, ref start);
							
							
				Viewbox arrowTemplate = GetArrowElement(rule.DirectionOfPassing) as Viewbox;
				if (arrowTemplate == null) {
					return;
				}
				arrowTemplate = (Viewbox)WPFUtility.DeepCopy(arrowTemplate);

				// make a copy for Arrow design. (Because of drawing multi-Arrow)
				CanvasManager.AddChild(arrowTemplate);
				arrowElementList.Add(arrowTemplate);
				double halfHeight = arrowTemplate.Height / 2;
				double halfWidth = arrowTemplate.Width / 2;
				arrowTemplate.SetValue(Canvas.TopProperty, midPoint.Y - halfHeight);
				arrowTemplate.SetValue(Canvas.LeftProperty, midPoint.X - halfWidth);
							
				// set the offset to the arrow direction of travel
				double arrowAngle = GetArrowAngle(rule.DirectionOfPassing);
				arrowTemplate.RenderTransform = new RotateTransform(angle + arrowAngle, halfWidth, halfHeight);
			}
		}

		/// <summary>
		/// Removes every arrow from the canvas and empties the list; DrawArrow and DrawLine only
		/// ever add to it.
		/// </summary>
		public void ClearArrow()
		{
			CanvasManager.RemoveElements(arrowElementList.GetEnumerator());
			arrowElementList.Clear();
		}

		/// <summary>
		/// Shift added to a click's x before snapping: 8 at 960x540 and 4 at other sizes when the
		/// stream is QVGA, 0 otherwise. With PosToBlock and GetCorrectHorizontalPos it puts a QVGA
		/// click on the nearest position half a block off the grid. At 960, x=290 becomes 298,
		/// snaps to 304 and ends at 296; without this shift it would end at 280.
		/// </summary>
		public double GetCorrectValueForVGA(){			
			double result = 0;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				if(960 == viewerWidth && 540 == viewerHeight)
				{
					result = 8;
				}
				else
				{
					result = 4;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Left edge of the usable area. For a QVGA stream the image is a 4:3 area centred in the
		/// viewer. At 960x540 that area is 540*4/3 = 720 wide, leaving (960-720)/2 = 120 at each
		/// side; at 480x270 it is 360 wide, with 60 at each side. Without QVGA the usable area
		/// starts at 0.
		/// </summary>
		public double GetViewerXMin(){
			double result = 0;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				if (960 == viewerWidth && 540 == viewerHeight)
				{
					result = 120;
				}
				else
				{
					result = 60;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Right edge matching GetViewerXMin: 120+720 = 840 or 60+360 = 420 for QVGA, and the full
		/// viewer width otherwise. Only 960x540 is tested, and any other size is treated as
		/// 480x270.
		/// </summary>
		public double GetViewerXMax()
		{
			double result = 0;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				if (960 == viewerWidth && 540 == viewerHeight)
				{
					result = 840;
				}
				else
				{
					result = 420;
				}
			}
			else
			{
				if (960 == viewerWidth && 540 == viewerHeight)
				{
					result = 960;
				}
				else
				{
					result = 480;
				}
			}
			
			return result;
		}
		
		// Get Start Point.
		public List<IntelligentThumb> PointThumbCollection
		{
			// Exposes the static vertex list itself, so callers see and can change the drawing in
			// progress.
			get { return pointThumbCollection; }
		}
		
		// Get Mod of Settings View.
		public int ShowObject
		{
			get { return showObject; }
		}
		
		// Get View Mode.
		public int ShowMode
		{
			get { return showMode; }
		}
		
		// camera is fix or not
		public bool IsCameraFixed
		{
			get { return isCameraFixed; }
			set { isCameraFixed = value; }
		}
		
		// Get Parent
		public MainPage ParentPage { get; set; }
		
		// DetectionCanvasManager
		public IntelligentDetectionCanvasManager CanvasManager { get; private set; }
		
		// Camera Control event handler declare.
		public event EventHandler<ControlCameraEventArgs> ControlCameraEventHandler;
		
		// Show Mode combobox event handler declare.
		public event EventHandler<EventArgs> ShowModeComboBox_SelectionChangedEventHandler;
		
		// Show Object combobox event handler declare.
		public event EventHandler<EventArgs> ShowObjectComboBox_SelectionChangedEventHandler;
		
		// Detection Area Setting PreviewMouseMove event handler declare.
		public event EventHandler<MouseEventArgs> RegionOnMoveEventHandler;
		
		// Detection Area Setting OnShapeUp event handler declare.
		public event EventHandler<MouseEventArgs> RegionOnShapeUpEventHandler;
		
		// Detection Area Setting OnShapeEnter event handler declare.
		public event EventHandler<MouseEventArgs> RegionOnShapeEnterEventHandler;		
		
		// Detection Area Setting OnShapeLeave event handler declare.
		public event EventHandler<MouseEventArgs> RegionOnShapeLeaveEventHandler;
		
		// Detection Area Setting AdornedElementDragDelta event handler declare.
		public event EventHandler<DragDeltaEventArgs> AdornedElementDragDeltaEventHandler;
		
		// Detection Area Setting DragCompleted event handler declare.
		public event EventHandler<DragCompletedEventArgs> AdornedElementDragOverEventHandler;
		
		// Detection Area Setting OnLeftDown event handler declare.
		public event EventHandler<MouseEventArgs> PolygonOnLeftDownEventHandler;
		
		// Detection Area Setting PtMouseDown event handler declare.
		public event EventHandler<MouseEventArgs> PtMouseDownEventHandler;
		
		// Detection Area Setting Refresh Button event handler declare.
		public event EventHandler<RoutedEventArgs> RefreshButton_ClickEventHandler;
		
		// Detection Area Setting VideoOnKeyDown event handler declare.
		public event EventHandler<KeyEventArgs> VideoOnKeyDownEventHandler;
		
		// Detection Area Setting VideoOnKeyUp event handler declare.
		public event EventHandler<KeyEventArgs> VideoOnKeyUpEventHandler;
		
		// Detection Area Setting VideoOnGotKeyboardFocus event handler declare.
		public event EventHandler<RoutedEventArgs> OnGotKeyboardFocusEventHandler;
		
		// Detection Area Setting Option Button event handler declare.
		public event EventHandler<RoutedEventArgs> OptionButton_ClickEventHandler;				
		
		/// <summary>
		/// Viewer size starts at 960x540 (twice 480x270). VideoImgScreenResize switches it, and the
		/// snapping, block and limit helpers all branch on it.
		/// </summary>
		public double viewerWidth = VIEWER_REC_XSIZE * 2;
		public double viewerHeight = VIEWER_REC_YSIZE * 2;
		
		/// <summary>
		/// Arrow copies currently on the canvas, kept so ClearArrow and CloseLine can take them off
		/// again.
		/// </summary>
		private List<UIElement> arrowElementList = new List<UIElement>();
		/// <summary>
		/// Last snapped pointer position during a shape drag; each OnShapeMove step moves the shape
		/// by the difference from it and then updates it.
		/// </summary>
		private Point mouseClick = new Point();
		/// <summary>
		/// Camera limits and position, filled by CameraInformationCompleted and used for
		/// click-to-move and cursor decisions.
		/// </summary>
		private CurrentCameraInformation currentCameraInfo = new CurrentCameraInformation();
		/// <summary>
		/// indicationTimer (1 second) hides the change-ratio rectangle and blockTimer (2 seconds)
		/// clears isShowBlock. Both are DispatcherTimers, so their Tick handlers run on the UI
		/// thread.
		/// </summary>
		private DispatcherTimer indicationTimer = new DispatcherTimer();
		private DispatcherTimer blockTimer = new DispatcherTimer();
		
		// コンストラクタ
		public IntelligentVideoControl()
		{
			// InitializeComponent comes first because it creates the named XAML elements used
			// below. initCompleted becomes true only afterwards, so a selection change raised
			// while the XAML loads is ignored by the combobox handlers.
			InitializeComponent();
			
			// Initialize.
			Control_Image_VideoImg.Width = VIEWER_REC_XSIZE * 2;
			Control_Image_VideoImg.Height = VIEWER_REC_YSIZE * 2;
			initCompleted = true;
			
			// Creates the collection of points used for drawing polygons.
			pointCollection = new PointCollection();
			
			// Indication Timer setting.
			indicationTimer.Tick += new EventHandler(IndicationTimerTick);
			indicationTimer.Interval = new TimeSpan(0, 0, 1);
			
			// Block Timer setting.
			blockTimer.Tick += new EventHandler(BlockTimerTick);
			blockTimer.Interval = new TimeSpan(0, 0, 2);
			
			// The canvas manager wraps the preview canvas; mouse events on its shapes are routed
			// to OnShapeDown, OnShapeMove, OnShapeUp, OnShapeEnter and OnShapeLeave.
			CanvasManager = new IntelligentDetectionCanvasManager(Control_Canvas_PreviewImage);
			CanvasManager.OnShapeDownEventHandler += this.OnShapeDown;
			CanvasManager.OnShapeMoveEventHandler += this.OnShapeMove;
			CanvasManager.OnShapeUpEventHandler += this.OnShapeUp;
			CanvasManager.OnShapeEnterEventHandler += this.OnShapeEnter;
			CanvasManager.OnShapeLeaveEventHandler += this.OnShapeLeave;

		}
		
		// Camera Ccontrol class.
		private class CurrentCameraInformation
		{
			/// <summary>
			/// int.MinValue serves as the marker for a value not yet received; the constructor sets
			/// every limit and position to it, and CameraInformationCompleted fills them in.
			/// </summary>
			public bool IsControlRight { get; set; }
			public bool IsViewRestriction { get; set; }
			public int PanMin { get; set; }
			public int PanMax { get; set; }
			public int PanControlLimitMin { get; set; }
			public int PanControlLimitMax { get; set; }
			/// <summary>
			/// The getter clamps the stored pan into PanMin..PanMax once both limits are known, so
			/// pan 200 with limits -170..170 reads as 170. While either limit is unknown, the raw
			/// value is returned, which may still be int.MinValue. Tilt and Zoom follow the same
			/// rule.
			/// </summary>
			public int Pan
			{
				get
				{
					if (PanMin != int.MinValue && PanMax != int.MinValue)
					{
						return Math.Min(Math.Max(pan, PanMin), PanMax);
					}
					else
					{
						return pan;
					}
				}
				set
				{
					pan = value;
				}
			}
			public int TiltMin { get; set; }
			public int TiltMax { get; set; }
			public int TiltControlLimitMin { get; set; }
			public int TiltControlLimitMax { get; set; }
			public int Tilt
			{
				get
				{
					if (TiltMin != int.MinValue && TiltMax != int.MinValue)
					{
						return Math.Min(Math.Max(tilt, TiltMin), TiltMax);
					}
					else
					{
						return tilt;
					}
				}
				set
				{
					tilt = value;
				}
			}
			public int ZoomMin { get; set; }
			public int ZoomMax { get; set; }
			public int ZoomControlLimitMin { get; set; }
			public int ZoomControlLimitMax { get; set; }
			public int Zoom
			{
				get
				{
					if (ZoomMin != int.MinValue && ZoomMax != int.MinValue)
					{
						return Math.Min(Math.Max(zoom, ZoomMin), ZoomMax);
					}
					else
					{
						return zoom;
					}
				}
				set
				{
					zoom = value;
				}
			}
			
			/// <summary>
			/// Pan/tilt control counts as available once at least one pan limit and at least one
			/// tilt limit are known; zoom plays no part.
			/// </summary>
			public bool IsEnablePT
			{
				get
				{
					return (PanMin != int.MinValue || PanMax != int.MinValue) && (TiltMin != int.MinValue || TiltMax != int.MinValue);
				}
			}
			
			/// <summary>
			/// True only when all nine pan, tilt and zoom values are known; Pan, Tilt and Zoom are
			/// read through their clamping getters.
			/// </summary>
			public bool IsFill
			{
				get
				{
					return PanMin != int.MinValue &&
						PanMax != int.MinValue &&
						Pan != int.MinValue &&
						TiltMin != int.MinValue &&
						TiltMax != int.MinValue &&
						Tilt != int.MinValue &&
						ZoomMin != int.MinValue &&
						ZoomMax != int.MinValue &&
						Zoom != int.MinValue;
				}
			}
			
			/// <summary>
			/// IsViewRestriction and the six control limits are not set here, so they start at
			/// false and 0.
			/// </summary>
			public CurrentCameraInformation()
			{
				IsControlRight = false;
				PanMin = int.MinValue;
				PanMax = int.MinValue;
				Pan = int.MinValue;
				TiltMin = int.MinValue;
				TiltMax = int.MinValue;
				Tilt = int.MinValue;
				ZoomMin = int.MinValue;
				ZoomMax = int.MinValue;
				Zoom = int.MinValue;
			}
			
			private int pan = int.MinValue;
			private int tilt = int.MinValue;
			private int zoom = int.MinValue;
		}
		
		// get Camera Information
		public void CameraInformationCompleted(CameraInformation cameraInfo)
		{
			// May be called from any thread. Off the UI thread it re-invokes itself synchronously
			// through the Dispatcher and returns, so currentCameraInfo is written only on the UI
			// thread.
			if( this.Dispatcher.Thread != Thread.CurrentThread)
			{	// Operate in this thread
				this.Dispatcher.Invoke(new Action<CameraInformation>(CameraInformationCompleted), cameraInfo);
				return;
			}
			
			CameraInformation.CameraOperator[] operators;
			// The key and type arrays are passed together, and the returned array is indexed the
			// same way, so casting the index to CameraInfoParameterForVideoControl selects the
			// field to set. Null entries are skipped and leave the earlier value in place.
			object[] infos = cameraInfo.GetLastCameraInformationArray(CameraInfoParametersForVideoControl, CameraInfoParametersTypeForVideoControl, out operators);
			for (int i = 0; i < infos.Length; ++i)
			{
				if (infos[i] != null)
				{
					switch ((CameraInfoParameterForVideoControl)i)
					{
						case CameraInfoParameterForVideoControl.ControlRight:
							// Control right is on only for the string value enabled; any other
							// value or type turns it off.
							currentCameraInfo.IsControlRight = (infos[i] is string) && ((string)infos[i] == "enabled");
							break;
						case CameraInfoParameterForVideoControl.ViewRestriction:
							currentCameraInfo.IsViewRestriction = (bool)infos[i];
							break;
						case CameraInfoParameterForVideoControl.PanLimitMin:
							currentCameraInfo.PanMin = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.PanLimitMax:
							currentCameraInfo.PanMax = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.PanControlLimitMin:
							currentCameraInfo.PanControlLimitMin = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.PanControlLimitMax:
							currentCameraInfo.PanControlLimitMax = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.Pan:
							currentCameraInfo.Pan = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.TiltLimitMin:
							currentCameraInfo.TiltMin = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.TiltLimitMax:
							currentCameraInfo.TiltMax = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.TiltControlLimitMin:
							currentCameraInfo.TiltControlLimitMin = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.TiltControlLimitMax:
							currentCameraInfo.TiltControlLimitMax = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.Tilt:
							currentCameraInfo.Tilt = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.ZoomLimitMin:
							currentCameraInfo.ZoomMin = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.ZoomLimitMax:
							currentCameraInfo.ZoomMax = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.ZoomControlLimitMin:
							currentCameraInfo.ZoomControlLimitMin = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.ZoomControlLimitMax:
							currentCameraInfo.ZoomControlLimitMax = (int)infos[i];
							break;
						case CameraInfoParameterForVideoControl.Zoom:
							currentCameraInfo.Zoom = (int)infos[i];
							break;
						// Index 17 also writes PanMin, and the default case, which only index 18
						// reaches, writes TiltMin. The loop runs in ascending order, so a non-null
						// value there replaces the one taken from index 2 or 7.
						case CameraInfoParameterForVideoControl.DigitalPTZPanLimitMin:
							currentCameraInfo.PanMin = (int)infos[i];
							break;
						default:
							currentCameraInfo.TiltMin = (int)infos[i];
							break;
					}
				}
			}
		}

		// Whether or not there is a collision
		public void IsShowBlock(bool showBlock)
		{
		    // Sets the flag directly, without starting or stopping blockTimer.
		    isShowBlock = showBlock;
		}
		
		// Video viewer image resize.
		public void VideoImgScreenResize(int width, int height, out int resizedWidth, out int resizedHeight)
		{
			// Default mize.
			resizedWidth = VIEWER_REC_XSIZE;
			resizedHeight = VIEWER_REC_YSIZE;
			
			// Picks the viewer layout from the given stream size: exactly 960x540 gives the small
			// 480x270 viewer, and any other size gives the large 960x540 one. The out values are
			// set before any resource lookup; viewerWidth, viewerHeight and the canvas and image
			// sizes come last. If a lookup or cast throws, the empty catch swallows it and those
			// later updates do not happen.
			try
			{
				if (960 == width && 540 == height)
				{
					// VGA-720x
					// Setting size for resizeSmall.
					resizedWidth = VIEWER_REC_XSIZE;
					resizedHeight = VIEWER_REC_YSIZE;
					
					// Option button position margin.
					Control_Border_Option.Margin = new Thickness(
						(int)FindResource("Screen_ResizeSmall_Position_Border_Option_Margin_Left"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Option_Margin_Top"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Option_Margin_Right"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Option_Margin_Bottom"));
					
					// Option label & combo box position margin.
					Control_Border_Show.Margin = new Thickness(
						(int)FindResource("Screen_ResizeSmall_Position_Border_Show_Margin_Left"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Show_Margin_Top"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Show_Margin_Right"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Show_Margin_Bottom"));
					
					// Information left."
					Control_Border_Event.Margin = new Thickness(
						(int)FindResource("Screen_ResizeSmall_Position_Border_Event_Margin_Left"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Event_Margin_Top"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Event_Margin_Right"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Event_Margin_Bottom"));
					
					// Event setting margin.
					Control_Border_EventView.Margin = new Thickness(
						(int)FindResource("Screen_ResizeSmall_Position_Border_Event_View_Margin_Left"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Event_View_Margin_Top"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Event_View_Margin_Right"),
						(int)FindResource("Screen_ResizeSmall_Position_Border_Event_View_Margin_Bottom"));

					// Refresh Button Position Resizing(Small).
					Control_Button_Refresh.Margin = new Thickness(
						(int)FindResource("RefreshButtonPosition_ResizeSmall_Margin_Left"),
						(int)FindResource("RefreshButtonPosition_ResizeSmall_Margin_Top"),
						(int)FindResource("RefreshButtonPosition_ResizeSmall_Margin_Right"),
						(int)FindResource("RefreshButtonPosition_ResizeSmall_Margin_Bottom"));

					// Option Button Position Resizing(Small).
					Control_Button_Option.Margin = new Thickness(
						(int)FindResource("OptionButtonPosition_ResizeSmall_Margin_Left"),
						(int)FindResource("OptionButtonPosition_ResizeSmall_Margin_Top"),
						(int)FindResource("OptionButtonPosition_ResizeSmall_Margin_Right"),
						(int)FindResource("OptionButtonPosition_ResizeSmall_Margin_Bottom"));
					
					// Label Initialization Resizing(Small).
					Control_Label_Initialize.Width = (int)FindResource("Label_InitializeSmall_Width");
					Control_Label_Initialize.Height = (int)FindResource("Label_InitializeSmall_Height");
					Control_Label_Initialize.FontSize = (int)FindResource("Label_InitializeSmall_FontSize");
					Control_Label_Initialize.Margin = new Thickness(
						(int)FindResource("Label_InitializeSmall_Margin_Left"),
						(int)FindResource("Label_InitializeSmall_Margin_Top"),
						(int)FindResource("Label_InitializeSmall_Margin_Right"),
						(int)FindResource("Label_InitializeSmall_Margin_Bottom"));
					
					// viewerWidth and viewerHeight drive PosToBlock and the limit helpers, while
					// UpdatePolyPoints, RectanglePoint and CreatePolyXYToShape test the canvas
					// Width and Height set below. Both have to agree for block coordinates to
					// convert at the right scale.
					viewerWidth = resizedWidth;
					viewerHeight = resizedHeight;
					
				}
				else
				{
					// FHD-1080i
					resizedWidth = VIEWER_REC_XSIZE * 2;
					resizedHeight = VIEWER_REC_YSIZE * 2;
					
					// Option button position margin.
					Control_Border_Option.Margin = new Thickness(
						(int)FindResource("Screen_ResizeLarge_Position_Border_Option_Margin_Left"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Option_Margin_Top"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Option_Margin_Right"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Option_Margin_Bottom"));
					
					// Option label & combo box position margin.
					Control_Border_Show.Margin = new Thickness(
						(int)FindResource("Screen_ResizeLarge_Position_Border_Show_Margin_Left"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Show_Margin_Top"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Show_Margin_Right"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Show_Margin_Bottom"));
					
					// Information left.
					Control_Border_Event.Margin = new Thickness(
						(int)FindResource("Screen_ResizeLarge_Position_Border_Event_Margin_Left"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Event_Margin_Top"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Event_Margin_Right"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Event_Margin_Bottom"));
					
					// Event setting margin.
					Control_Border_EventView.Margin = new Thickness(
						(int)FindResource("Screen_ResizeLarge_Position_Border_Event_View_Margin_Left"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Event_View_Margin_Top"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Event_View_Margin_Right"),
						(int)FindResource("Screen_ResizeLarge_Position_Border_Event_View_Margin_Bottom"));

					// Refresh Button Position Resizing(Large).
					Control_Button_Refresh.Margin = new Thickness(
						(int)FindResource("RefreshButtonPosition_ResizeLarge_Margin_Left"),
						(int)FindResource("RefreshButtonPosition_ResizeLarge_Margin_Top"),
						(int)FindResource("RefreshButtonPosition_ResizeLarge_Margin_Right"),
						(int)FindResource("RefreshButtonPosition_ResizeLarge_Margin_Bottom"));

					// Option Button Position Resizing(Large).
					Control_Button_Option.Margin = new Thickness(
						(int)FindResource("OptionButtonPosition_ResizeLarge_Margin_Left"),
						(int)FindResource("OptionButtonPosition_ResizeLarge_Margin_Top"),
						(int)FindResource("OptionButtonPosition_ResizeLarge_Margin_Right"),
						(int)FindResource("OptionButtonPosition_ResizeLarge_Margin_Bottom"));
					
					// Label Initialization Resizing(Large).
					Control_Label_Initialize.Width = (int)FindResource("Label_InitializeLarge_Width");
					Control_Label_Initialize.Height = (int)FindResource("Label_InitializeLarge_Height");
					Control_Label_Initialize.FontSize = (int)FindResource("Label_InitializeLarge_FontSize");
					Control_Label_Initialize.Margin = new Thickness(
						(int)FindResource("Label_InitializeLarge_Margin_Left"),
						(int)FindResource("Label_InitializeLarge_Margin_Top"),
						(int)FindResource("Label_InitializeLarge_Margin_Right"),
						(int)FindResource("Label_InitializeLarge_Margin_Bottom"));
					
					viewerWidth = resizedWidth;
					viewerHeight = resizedHeight;
				}
				
				Control_Canvas_PreviewImage.Width = resizedWidth;
				Control_Image_VideoImg.Width = resizedWidth;
				
				Control_Canvas_PreviewImage.Height = resizedHeight;
				Control_Image_VideoImg.Height = resizedHeight;
			}
			catch
			{
			}
		}
		
		// RedrawDetectRegion Area.
		public void ResizeDetectRegion(IntelligentRuleParameter selectedRule)
		{
			// After a viewer resize, every rule's Region is rebuilt from its stored block points
			// at the new scale. The ratio rectangle is recalculated only if it is showing. The
			// canvas is then emptied and redrawn only when no button lock is on and neither Ctrl
			// key is down.
			var ruleManager = ((App)Application.Current).AllParameters.RuleManager;
			for (int i = 0, s = ruleManager.GetListSize(); i < s; ++i )
			{
				IntelligentRuleParameter rule = ruleManager.Get(i);
				rule.Region = CreatePolyXYToShape(rule);
			}
			
			// changeRatio setting.
			if (Control_Rectangle_ChangeRatio.Visibility == Visibility.Visible) {
				ChangeRatioRect(selectedRule);
			}
			
			CanvasManager.RemoveAllChildren();
			if (isButtonLock == false && 
				(Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == 0 &&
				(Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == 0)
			{
				// In case of Ctrl click "Region" isn't show.
				UpdateCanvas(selectedRule, false);
				EventHandlerManager(true, selectedRule);
			}
		}
		
		// Show Mode ComboBox Value Transform.
		private void ShowModeComboBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			// Index 0, 1 and 2 select ShowRule, ShowRuleAll and ShowDetect; any other index,
			// including -1 for no selection, selects ShowNone. Subscribers are notified after
			// showMode has changed.
			if (initCompleted == true)
			{
				if ( ((ComboBox)sender).SelectedIndex == 0 )
				{
					showMode = ShowRule;
				}
				else if ( ((ComboBox)sender).SelectedIndex == 1 )
				{
					showMode = ShowRuleAll;
				}
				else if ( ((ComboBox)sender).SelectedIndex == 2 )
				{
					showMode = ShowDetect;
				}
				else
				{
					showMode = ShowNone;
				}

				if (ShowModeComboBox_SelectionChangedEventHandler != null) {
					ShowModeComboBox_SelectionChangedEventHandler.Invoke(sender, e);
				}
			}
		}
		
		// Show Object ComboBox Value Transform.
		private void ShowObjectComboBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			// The object selector reuses the ShowRule..ShowNone values simply as indices 0..3.
			if (initCompleted == true)
			{
				if ( ((ComboBox)sender).SelectedIndex == 0 )
				{
					showObject = ShowRule;
				}
				else if ( ((ComboBox)sender).SelectedIndex == 1 )
				{
					showObject = ShowRuleAll;
				}
				else if ( ((ComboBox)sender).SelectedIndex == 2 )
				{
					showObject = ShowDetect;
				}
				else
				{
					showObject = ShowNone;
				}

				if (ShowObjectComboBox_SelectionChangedEventHandler != null) {
					ShowObjectComboBox_SelectionChangedEventHandler.Invoke(sender, e);
				}
			}
		}
		
		// Refresh button event.
		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			if (RefreshButton_ClickEventHandler != null) {
				RefreshButton_ClickEventHandler.Invoke(sender, e);
			}
		}
		
		// Control Key press doing.
		public void VideoOnKeyDown(object sender, KeyEventArgs e)
		{
			// Only Ctrl presses are forwarded; other keys are ignored here.
			if ((Key.RightCtrl == e.Key) || (Key.LeftCtrl == e.Key))
			{
				// Video Key Down.
				if (VideoOnKeyDownEventHandler != null) {
					VideoOnKeyDownEventHandler.Invoke(sender, e);
				}
			}
			
		}
		public void OnKeyDownScreenLock(
		    bool isControl, IntelligentRuleParameter selectedRule)
		{
			// Acts only while a Ctrl key is physically down. The key lock with a cross cursor
			// starts only if the caller allows control, pan/tilt limits are known, the camera is
			// not fixed and no vertices are placed; otherwise the cursor becomes an arrow. Regions
			// are hidden in either case unless the lock button already hid them.
			if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) > 0 || (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) > 0)
			{
				isCtrlKey = true;
				
				if (isControl && currentCameraInfo.IsEnablePT && !isCameraFixed && pointThumbCollection.Count == 0)
				{
					isKeyLock = true;
					if (isButtonLock == false) {
						SetCursor( Cursors.Cross);
					}
				}
				else
				{
					SetCursor(Cursors.Arrow);
				}
				
				if (isButtonLock == false) {
					ReadyScreenLock(false, selectedRule);
				}
			}
		}
		
		// Control key release doing.
		public void VideoOnKeyUp(object sender, KeyEventArgs e)
		{
			// While Alt is held, WPF reports a key as Key.System and puts the real key in
			// SystemKey, so a Ctrl released together with Alt is caught as well.
			if ((Key.RightCtrl == e.Key) || (Key.LeftCtrl == e.Key) || (Key.System == e.Key && (Key.RightCtrl == e.SystemKey || Key.LeftCtrl == e.SystemKey)))
			{
				// Video Key Up.
				if (VideoOnKeyUpEventHandler != null) {
					VideoOnKeyUpEventHandler.Invoke(sender, e);
				}
			}
		}
		
		public void OnKeyUpScreenLock(IntelligentRuleParameter selectedRule)
		{
			// The lock is freed only when both Ctrl keys are up, so releasing one while the other
			// is held keeps it.
			if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == 0 && (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == 0)
			{
				OnFreeScreenLock(selectedRule);
			}
		}
		
		public void OnFreeScreenLock(IntelligentRuleParameter selectedRule)
		{
			// Clears the Ctrl state. isKeyLock stays set while vertices are placed and is dropped
			// only once the drawing is empty. Regions are shown again unless the lock button is
			// on.
			isCtrlKey = false;
			
			if (isKeyLock && pointThumbCollection.Count == 0)
			{
				isKeyLock = false;
				
				if (isButtonLock == false) {
					SetCursor( Cursors.Arrow);
				}
			}
			
			if (isButtonLock == false) {
				ReadyScreenLock(true, selectedRule);
			}
		}
		
		public void OnGotKeyboardFocus(object sender, RoutedEventArgs e) {
			if (OnGotKeyboardFocusEventHandler != null) {
				OnGotKeyboardFocusEventHandler.Invoke(sender, e);
			}
		}
		
		public void OnGotKeyboardFocusScreenLock(IntelligentRuleParameter selectedRule)
		{
			// Resynchronises with the physical Ctrl state when focus arrives, using
			// Keyboard.IsKeyUp rather than isCtrlKey. The cursor then decides visibility: a cross
			// cursor, meaning camera control, keeps regions hidden, and any other cursor shows
			// them.
			Cursor ctrlClickCursor = Control_Canvas_PreviewImage.Cursor;
			if (Keyboard.IsKeyUp(Key.LeftCtrl) && Keyboard.IsKeyUp(Key.RightCtrl))
			{
				isCtrlKey = false;
				
				if ( Cursors.Cross == ctrlClickCursor && isKeyLock && pointThumbCollection.Count == 0)
				{
					isKeyLock = false;
					
					if (isButtonLock == false) {
						SetCursor( Cursors.Arrow);
					}
				}
			}
			
			if (Cursors.Cross != Control_Canvas_PreviewImage.Cursor)
			{
				ReadyScreenLock(true, selectedRule);
			}
			else
			{
				ReadyScreenLock(false, selectedRule);
			}
		}
		
		private void screenLockButtonClick(bool isLock, bool controlRight, IntelligentRuleParameter selectedRule)
		{
			// Lock on hides regions and drawing handlers; lock off shows them again. The cross
			// cursor appears only when CanScreenLock allows click control, so without control
			// right the view is locked but the cursor stays an arrow.
			isButtonLock = isLock;
			bool regionShowFlg = !isLock;
			ReadyScreenLock(regionShowFlg, selectedRule);
			if (CanScreenLock(controlRight))
			{
				SetCursor( Cursors.Cross);
			}
			else
			{
				SetCursor( Cursors.Arrow);
			}
		}
		
		public bool CanScreenLock(bool controlRight) {
			// Requires control right, a camera that is not fixed, the lock button and known
			// pan/tilt limits; the Ctrl key lock is not considered.
			return controlRight && !isCameraFixed && isButtonLock && currentCameraInfo.IsEnablePT;
		}
		
		public void ScreenLockButtonClick(object sender, ScreenLockEventArgs args)
		{
			screenLockButtonClick(args.IsLock, args.ControlRight, args.SelectedRule);
		}
		
		// Screen Lock Free Ready.
		public void ReadyScreenLock(bool regionShowFlg, IntelligentRuleParameter selectedRule)
		{
			// true redraws the regions and, for a selected valid rule with a region, re-enables
			// its editing. false empties the canvas, hides blocks and the ratio rectangle, and
			// detaches handlers only if no vertices are placed.
			if (regionShowFlg)
			{
				UpdateCanvas(selectedRule, false);
				
				if (selectedRule != null && selectedRule.IsRegionExist && selectedRule.IsRuleTypeValid)
				{
					EventHandlerManager(true, selectedRule);
					
					if ( !selectedRule.IsRegionExist &&
					    ( (IntelligentSettingToolValue.DrawMode.Polygon == selectedRule.SettingToolInfo) ||
					   (IntelligentSettingToolValue.DrawMode.Line == selectedRule.SettingToolInfo) ) && showMode != ShowNone )
					{
						RegionSettingEventHandler(true, selectedRule);
					}
				}
			}
			else
			{
				CanvasManager.RemoveAllChildren();
				
				if (pointThumbCollection.Count == 0)
				{
					EventHandlerManager(false, selectedRule);
					RegionSettingEventHandler(false, selectedRule);
				}
				isShowBlock = false;
				ChangeRatioRect(null);
			}
		}
		
		// Get the current cursor.
		public Cursor GetCursor()
		{
			// Callable from any thread: off the UI thread the call is re-run synchronously on the
			// Dispatcher, whose thread owns the canvas.
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{	// Operate in this thread
				return this.Dispatcher.Invoke(new Func<Cursor>(GetCursor));
			}
			
			return this.Control_Canvas_PreviewImage.Cursor;
		}
		
		// Set to current cursor.
		public void SetCursor(Cursor cursor)
		{
			// Same marshalling as GetCursor; the Dispatcher call is synchronous, so the cursor is
			// set when this returns.
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{	// Operate in this thread
				this.Dispatcher.Invoke(new Action<Cursor>(SetCursor), new object[] { cursor });
				return;
			}
			
			this.Control_Canvas_PreviewImage.Cursor = cursor;
		}
		
		// CtrlKeyOn Key check..
		public bool CtrlKeyOnChecked(){
			// The shared is-locked test, true while Ctrl is held or the lock button is on;
			// UpdateCanvas, DrawArrow, AddDefaultRect and EventHandlerManager use it to skip
			// showing regions.
			if (isCtrlKey || isButtonLock) {
				return true;
			}
			else {
				return false;
			}
		}
		
		// Camera is fix or not
		public void CameraFixed(bool fix, bool controlRight) {
			// Stores the flag and refreshes the cursor; a fixed camera makes CanScreenLock false,
			// so the cursor becomes an arrow.
			this.isCameraFixed = fix;
			
			if (CanScreenLock(controlRight))
			{
				SetCursor( Cursors.Cross);
			}
			else
			{
				SetCursor( Cursors.Arrow);
			}
		}
		
		// Camera Control.
		void Control_CommonControl_VideoControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Converts a click on the video into a pan/tilt request, but only when the IsControled
			// callback returns true and a key or button lock is active (see
			// canCameraControlByLeftClick); otherwise the cursor returns to an arrow.
			bool isControled = false;
			if (this.IsControled != null) {
				isControled = this.IsControled();
			}
			
			if (canCameraControlByLeftClick(isControled))
			{
				ControlCameraParameter param = new ControlCameraParameter();
				
				#region conver mouseXY to deg
				double camPageWidth = this.Control_Canvas_PreviewImage.ActualWidth;
				double camPageHeight = this.Control_Canvas_PreviewImage.ActualHeight;
				
				// VGA 720x
				if (IntelligentRuleParameter.IsReceivingVideoQVGA())
				{
					// For a QVGA stream the picture is a 4:3 area centred in the canvas, so its
					// width is derived from the height. A 540-high canvas gives 720, and a click
					// at x=500 becomes 500 - (960-720)/2 = 380 within the picture. The height is
					// unchanged, so the y offset is 0.
					camPageWidth = this.Control_Canvas_PreviewImage.ActualHeight * 4 / 3;
				}
				
				double camPageX = e.GetPosition(this).X - (this.Control_Canvas_PreviewImage.ActualWidth - camPageWidth) / 2;
				double camPageY = e.GetPosition(this).Y - (this.Control_Canvas_PreviewImage.ActualHeight - camPageHeight) / 2;
				Point camPoint = new Point(camPageX, camPageY);
				
				// PTOnScreen receives the picture size, the limits and the current clamped pan,
				// tilt and zoom, then converts the click point to target pan and tilt values.
				PTOnScreen pto = new PTOnScreen((int)camPageWidth, (int)camPageHeight, currentCameraInfo.PanMin, currentCameraInfo.PanMax, 
				                                currentCameraInfo.TiltMin, currentCameraInfo.TiltMax, 
						                      	currentCameraInfo.ZoomMin, currentCameraInfo.ZoomMax);
				
				pto.SetCamParam(currentCameraInfo.Pan, currentCameraInfo.Tilt, currentCameraInfo.Zoom);
				pto.SetClickXY((int)camPoint.X, (int)camPoint.Y);
				pto.ConvertPixelsToDeg();
				
				int camPan = pto.GetAnglePan();
				int camTilt = pto.GetAngleTilt();
				#endregion
				
				// View Restriction
				if (currentCameraInfo.IsViewRestriction)
				{
					// Even in 16x9 mode, the camera at camera viewpoint restriction is limited to 4:3 range
					// Therefore, after the conversion, change the angle again using information acquired from the camera
					
					if (currentCameraInfo.PanMin != currentCameraInfo.PanControlLimitMin ||
						currentCameraInfo.PanMax != currentCameraInfo.PanControlLimitMax)
					{
						// When the pan control limits differ from the pan limits, the allowed
						// range is recomputed from the control limits and the current zoom, each
						// side only if its own limit differs. With PanControlLimitMin -100,
						// ZoomControlLimitMin 30 and Zoom 10, integer arithmetic gives -100 - 31/2
						// + 11/2 = -100 - 15 + 5 = -110.
						int tmpPanMin = currentCameraInfo.PanMin;
						int tmpPanMax = currentCameraInfo.PanMax;
						
						if (currentCameraInfo.PanMin != currentCameraInfo.PanControlLimitMin) {
							tmpPanMin = currentCameraInfo.PanControlLimitMin - (currentCameraInfo.ZoomControlLimitMin + 1) / 2 +
										(currentCameraInfo.Zoom + 1) / 2;
						}
						if (currentCameraInfo.PanMax != currentCameraInfo.PanControlLimitMax) {
							tmpPanMax = currentCameraInfo.PanControlLimitMax + (currentCameraInfo.ZoomControlLimitMin + 1) / 2 -
										(currentCameraInfo.Zoom + 1) / 2;
						}
						
						// An out-of-range target is replaced by whichever bound is nearer the
						// current pan, whatever side the click fell on. With Pan 0 and range
						// -110..50, |0-(-110)| = 110 > |50-0| = 50, so the pan becomes 50.
						if (camPan < tmpPanMin || camPan > tmpPanMax)
						{
							camPan = Math.Abs(currentCameraInfo.Pan - tmpPanMin) > Math.Abs(tmpPanMax - currentCameraInfo.Pan)
								? tmpPanMax : tmpPanMin;
						}
					}
					
					if (currentCameraInfo.TiltMin != currentCameraInfo.TiltControlLimitMin ||
						currentCameraInfo.TiltMax != currentCameraInfo.TiltControlLimitMax)
					{
						int tmpTilttMin = currentCameraInfo.TiltMin;
						int tmpTilttMax = currentCameraInfo.TiltMax;
						
						// Tilt follows the same rule, with the zoom term scaled by the aspect
						// ratio. For 16:9, ZoomControlLimitMin 30 gives (30*9+15)/32 = 8 and Zoom
						// 10 gives (90+15)/32 = 3, so the minimum becomes TiltControlLimitMin - 8
						// + 3.
						int longSide    = this.GetAspectRatioLongSide();
						int shortSide   = this.GetAspectRatioShortSide();
						if (currentCameraInfo.TiltMin != currentCameraInfo.TiltControlLimitMin) {
							tmpTilttMin = currentCameraInfo.TiltControlLimitMin - (currentCameraInfo.ZoomControlLimitMin * shortSide + (longSide - 1)) / (longSide * 2) +
								(currentCameraInfo.Zoom * shortSide + (longSide - 1)) / (longSide * 2);
						}
						if (currentCameraInfo.TiltMax != currentCameraInfo.TiltControlLimitMax) {
							tmpTilttMax = currentCameraInfo.TiltControlLimitMax + (currentCameraInfo.ZoomControlLimitMin * shortSide + (longSide - 1)) / (longSide * 2) -
								(currentCameraInfo.Zoom * shortSide + (longSide - 1)) / (longSide * 2);
						}
						
						if (camTilt < tmpTilttMin || camTilt > tmpTilttMax)
						{
							camTilt = Math.Abs(currentCameraInfo.Tilt - tmpTilttMin) > Math.Abs(tmpTilttMax - currentCameraInfo.Tilt)
										? tmpTilttMax : tmpTilttMin;
						}
					}
				}
				
				// Pan and tilt are sent as decimal strings; the cross cursor is set again before
				// subscribers receive ControlCameraEventArgs.
				param.Pan = camPan.ToString();
				param.Tilt = camTilt.ToString();
				
				SetCursor( Cursors.Cross);
				if (ControlCameraEventHandler != null) {
					ControlCameraEventArgs eventArgs = new ControlCameraEventArgs(param);
					ControlCameraEventHandler.Invoke(this, eventArgs);
				}
			}
			else
			{
				SetCursor( Cursors.Arrow);
			}
		}

		/// <summary>
		/// controlRight here receives the IsControled result; click control also needs a camera
		/// that is not fixed, known pan/tilt limits and either lock.
		/// </summary>
		private bool canCameraControlByLeftClick(bool controlRight){
			return controlRight &&
			    !isCameraFixed && currentCameraInfo.IsEnablePT &&
			    (isKeyLock || isButtonLock);
		}
		
		/// <summary>
		/// Detaches any polygon drawing handlers for the rule, then gives it the default rectangle.
		/// </summary>
		public void CreateRectRegion(bool isSendPreviewFlg, IntelligentRuleParameter rule)
		{
			// Polygon Region Event handler OFF.
			RegionSettingEventHandler(false, rule);
			
			AddDefaultRect(rule);
		}
		
		/// <summary>
		/// Attaches the polygon or line drawing handlers when regions are visible, no lock is
		/// active and the rule is enabled, and detaches them otherwise; RegionSettingEventHandler
		/// keeps them attached at most once.
		/// </summary>
		public void CreatePoryRegion(IntelligentRuleParameter rule)
		{
			if (showMode != ShowNone && isButtonLock == false && isKeyLock == false && rule != null && rule.IsEnable == true)
			{
				RegionSettingEventHandler(true, rule);
			}
			else
			{
				RegionSettingEventHandler(false, rule);
			}
		}
		
		/// <summary>
		/// Builds the rule's starting rectangle: for tamper detection the whole usable area,
		/// otherwise a block-aligned rectangle around the middle of the view.
		/// </summary>
		public void AddDefaultRect(IntelligentRuleParameter rule)
		{
			Rectangle rect = new Rectangle();
			rect.Visibility = Visibility.Visible;
			
			// Tamper Detection
			if (IntelligentSettingToolValue.RuleType.TamperDetection == rule.Detection)
			{
				// Set min position.
				rect.Width = (GetViewerXMax() - GetViewerXMin());
				// Tamper detection covers XMin..XMax across and the full height, for example
				// 120..840 by 540 for QVGA at 960x540.
				rect.Height = viewerHeight;
				rect.SetValue(Canvas.LeftProperty, (double)GetViewerXMin());
				rect.SetValue(Canvas.RightProperty, (double)GetViewerXMax());
				rect.SetValue(Canvas.TopProperty, (double)DISPLAY_YMIN);
				rect.SetValue(Canvas.BottomProperty, (double)viewerHeight);
			}
			else
			{
				// Width and left come from the helpers below. For QVGA at 960x540 the left is 304,
				// moved by GetCorrectHorizontalPos to 296, and the width is 352; without QVGA they
				// are 240 and 480. Canvas.Right is stored too, though Canvas positions by Left
				// when both are set.
				double correctValueHeight = ViewConverter.GetCorrectValueHeight(viewerHeight);
				
				// Set min position.
				double rectWidth = GetDefaultRectWidth();
				double rectLeft = GetDefaultRectLeft();
				double rectRight = rectLeft + rectWidth;
				double staggeringWidth = GetCorrectHorizontalPos(rectLeft);
				
				rect.SetValue(Canvas.LeftProperty, rectLeft + staggeringWidth);
				rect.SetValue(Canvas.RightProperty, rectRight + staggeringWidth);
				
				double rectTop    = (viewerHeight + correctValueHeight) / 4;
				double rectBottom = (viewerHeight + correctValueHeight) * 3 / 4;
				
				// The top gets its own remainder modulo the block height added. The bottom moves
				// to the next block boundary strictly above it, so with 16-pixel blocks both 405
				// and 400 become 416.
				double blockHeight = ViewConverter.GetBlockHeight(viewerHeight);
				rectTop += rectTop % blockHeight;
				rectBottom += blockHeight - (rectBottom % blockHeight);
				
				rect.SetValue(Canvas.TopProperty, rectTop);
				rect.SetValue(Canvas.BottomProperty, rectBottom);
				rect.Width   = rectWidth;
				rect.Height  = rectBottom - rectTop;
			}
			
			// The rectangle is always stored in the rule and converted to block points, but it is
			// put on the canvas with editing handlers only when regions are visible and no lock is
			// on.
			SetBrushToShape(rect, rule.SettingToolInfo, rule.Color, rule.RuleNo);
			rule.Region = rect;
			if (showMode != ShowNone && !CtrlKeyOnChecked()) {
				Control_Canvas_PreviewImage.Children.Add(rect);
				EventHandlerManager(true, rule);
			}

			// Drawing Initial RectRegion Blocks.
			UpdatePolyPoints(rule);
		}
		
		/// <summary>
		/// Extra left offset for QVGA of eight blocks, 128 pixels at 960 wide or 64 otherwise; 0
		/// without QVGA.
		/// </summary>
		private double GetDefaultRectOffset()
		{
			if (!IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				return 0;
			}
			
			return (960 == viewerWidth ? 16 : 8) * 8;
		}

		/// <summary>
		/// In QVGA the left edge is the offset plus a quarter of the usable width, floored to a
		/// whole block: at 960x540, 128 + 720/4 = 308 floors to 19*16 = 304. Without QVGA it is a
		/// quarter of the viewer width.
		/// </summary>
		private double GetDefaultRectLeft()
		{
			double left = 0;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				double width = GetViewerXMax() - GetViewerXMin();
				double pixelWidth = GetDefaultRectOffset() + width / 4;
				double viewWidth = GetViewBlockWidth();
				
				left = Math.Floor(pixelWidth / viewWidth) * viewWidth;
			}
			else
			{
				left = viewerWidth / 4;
			}
			
			return left;
		}
		
		/// <summary>
		/// In QVGA, half the usable width floored to whole blocks, so 720/2 = 360 becomes 22*16 =
		/// 352; otherwise half the viewer width.
		/// </summary>
		private double GetDefaultRectWidth()
		{
			double width = 0;

			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				double wideWidth = (GetViewerXMax() - GetViewerXMin()) / 2;
				double viewWidth = GetViewBlockWidth();
				
				width = Math.Floor(wideWidth / viewWidth) * viewWidth;
			}
			else
			{
				width = viewerWidth / 2;
			}
			
			return width;
		}
		
		/// <summary>
		/// A resize drag hides the blocks and stops the pending timeout that would hide the ratio
		/// rectangle.
		/// </summary>
		private void AdornedElementDragStart(object sender, DragStartedEventArgs e)
		{
			isShowBlock = false;
			IndicationTimerStop();
		}
		
		private void AdornedElementDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (AdornedElementDragDeltaEventHandler != null) {
				AdornedElementDragDeltaEventHandler.Invoke(sender, e);
			}
		}
		
		private void AdornedElementDragOver(object sender, DragCompletedEventArgs e)
		{
			if (AdornedElementDragOverEventHandler != null) {
				AdornedElementDragOverEventHandler.Invoke(sender, e);
			}
		}

		//  Erases Detection Area Setting changed previously.
		public void ClearRegion(IntelligentRuleParameter rule)
		{
			// Removes the rule's shape and resets its block data to empty, with PolyLengths and
			// PolyFills set to 0. The whole canvas is emptied, so in the all-rules and
			// same-detection modes the remaining rules are drawn again afterwards.
			if (Control_Canvas_PreviewImage == null || rule == null)
			{
				return;
			}
			
			if (rule.Region != null)
			{
				// Event Remove From Shape.
				CanvasManager.RemoveCtrlEventHandler();
			}
			
			CanvasManager.RemoveAllChildren();
			CanvasManager.RemoveAdorner();
			
			// Initialization
			rule.Region = null;
			rule.PolyLengths = "0";
			rule.PolyFills = "0";
			
			// Clear Blocks.
			rule.PixelBlockPoints = new List<Point>();
			
			if (showMode != ShowRule && showMode != ShowNone)
			{
				// Update line of other than the current rule.
				UpdateCanvas(rule, false);
			}
		}
		
		// Polygon RegionEventHandler  LeftDown
		private void PolygonOnLeftDown(object sender, MouseEventArgs args)
		{
			if (PolygonOnLeftDownEventHandler != null) {
				PolygonOnLeftDownEventHandler.Invoke(sender, args);
			}
		}
		
		// PtMouseDown of OnLeftDown.
		private void PtMouseDown(object sender, MouseEventArgs args)
		{
			// Raised by a thumb's PreviewMouseDown, or called directly by DrawPolygon and DrawLine
			// to finish a shape. Marking the event handled means the matching bubbling
			// MouseLeftButtonDown does not run PolygonOnLeftDown on the canvas, so a click on a
			// vertex is not also taken as a new vertex.
			if (PtMouseDownEventHandler != null) {
				PtMouseDownEventHandler.Invoke(sender, args);
			}
			
			args.Handled = true;
		}
		
		// Polygon RegionEventHandler  MouseMove
		private void PolygonOnMouseMove(object sender, MouseEventArgs args)
		{
			DrawlineOnMouseMove(args);
		}
		
		/// <summary>
		/// Starts a shape drag: the snapped press position becomes the reference for the first
		/// move, rectangles also record their origin, and the shape captures the mouse so moves
		/// still arrive after the pointer leaves it.
		/// </summary>
		private void OnShapeDown(object sender, MouseButtonEventArgs e)
		{
			IndicationTimerStop();
			
			//get mouseclick point
			mouseClick = e.GetPosition(Control_Canvas_PreviewImage);
			PosToBlock(ref mouseClick);
			
			if (sender is Rectangle)
			{
				// Get absolute coordinate origin in canvasl.
				canvasLeft = Canvas.GetLeft((Shape)sender);
				canvasTop = Canvas.GetTop((Shape)sender);
			}
			
			//Mouse Focus
			((Shape)sender).CaptureMouse();
		}
		public bool IsMouseMove
		{
			get { return isMouseMove; }
			set { isMouseMove = value; }
		}
		private void OnShapeMove(object sender, MouseEventArgs args)
		{
			// Moves the captured shape by the snapped pointer delta since the last step, with one
			// branch each for rectangles, polygons and polylines, then forwards the event. Each
			// branch hides blocks and sets isMouseMove for OnShapeUp.
			Shape region = (Shape)sender;
			
			// The stored left first gets the QVGA correction: a left edge on a grid line moves
			// back half a block, 304 to 296, while one already at 296 stays.
			if (region is Rectangle && ((Shape)sender).IsMouseCaptured) //ClickCheck
			{
				// adjust for centering
				canvasLeft += GetCorrectHorizontalPos(canvasLeft);
				
				// Deltas are taken between snapped positions, so shapes move in whole blocks: a
				// pointer going from 100 to 115 on the large viewer snaps from 96 to 112, a move
				// of 16.
				Point tempMouse = args.GetPosition(Control_Canvas_PreviewImage);
				PosToBlock(ref tempMouse);
				
				double xMove = tempMouse.X - mouseClick.X;
				double yMove = tempMouse.Y - mouseClick.Y;
				
				mouseClick = args.GetPosition(Control_Canvas_PreviewImage);
				PosToBlock(ref mouseClick);
				
				canvasRight = canvasLeft + region.Width;
				canvasBottom = canvasTop + region.Height;
				
				// The rectangle is clamped to XMin..XMax across and to DISPLAY_YMIN..viewerHeight
				// down; a move past an edge pins it to that edge rather than being refused.
				double viewerXMin = GetViewerXMin();
				double viewerXMax = GetViewerXMax();
				
				if (canvasLeft + xMove < viewerXMin)
				{
					((Shape)sender).SetValue(Canvas.LeftProperty, (double)viewerXMin);
				}
				else if (canvasRight + xMove > viewerXMax)
				{
					((Shape)sender).SetValue(Canvas.LeftProperty, (double)(viewerXMax - region.Width));
				}
				else
				{
					((Shape)sender).SetValue(Canvas.LeftProperty, (double)(canvasLeft + xMove));
				}
				
				//limit from DISPLAY_YMIN to viewerHeight.
				if (canvasTop + yMove < DISPLAY_YMIN)
				{
					((Shape)sender).SetValue(Canvas.TopProperty, (double)0);
				}
				else if (canvasBottom + yMove > viewerHeight)
				{
					((Shape)sender).SetValue(Canvas.TopProperty, (double)(viewerHeight - region.Height));
				}
				else
				{
					((Shape)sender).SetValue(Canvas.TopProperty, (double)(canvasTop + yMove));
				}
				
				((Shape)sender).SetValue(Canvas.BottomProperty, (double)canvasBottom);
				((Shape)sender).SetValue(Canvas.RightProperty, (double)canvasRight);
				
				// The origin is read back so the next step starts from the clamped position.
				canvasLeft = Canvas.GetLeft((Shape)sender);
				canvasTop = Canvas.GetTop((Shape)sender);

				#region Block consistency review.
				// The stored Bottom is compared with viewerHeight. A rectangle whose Bottom sits
				// on the viewer bottom with a whole-block height loses blockHeightShift at its
				// top; one whose Bottom is above it with a partial-block height gains
				// blockHeightShift.
				double blockHeight = ViewConverter.GetBlockHeight(viewerHeight);
				double blockHeightShift = ViewConverter.GetCorrectValueHeight(viewerHeight);
				
				var rectangle = (Rectangle)region;
				double blockHeightRemainder = rectangle.Height % blockHeight;
							
				if ((double)rectangle.GetValue(Canvas.BottomProperty) == Control_UserControl_Video.viewerHeight &&
					Control_UserControl_Video.viewerHeight > rectangle.Height && 0 == blockHeightRemainder)
				{
					// cut less one row.
					double tempTopValue = (double)rectangle.GetValue(Canvas.TopProperty);
					tempTopValue += blockHeightShift;
					rectangle.Height -= blockHeightShift;

					rectangle.SetValue(Canvas.TopProperty, tempTopValue);
					rectangle.SetValue(Canvas.BottomProperty, Control_UserControl_Video.viewerHeight);
					canvasTop = tempTopValue;
				}
				else if ((double)rectangle.GetValue(Canvas.BottomProperty) < Control_UserControl_Video.viewerHeight &&
					Control_UserControl_Video.viewerHeight > rectangle.Height && 0 != blockHeightRemainder)
				{
					// add less one row.
					double tempTopValue = (double)rectangle.GetValue(Canvas.TopProperty);
					rectangle.Height += blockHeightShift;
					rectangle.SetValue(Canvas.TopProperty, tempTopValue);
				}
				#endregion
				
				// Polygon Adorner.
				RectResize resizeAdorner = (RectResize)CanvasManager.ResizeAdorner;
				// The current adorner is cast to RectResize, the type EventHandlerManager attaches
				// to rectangles, and moved to the new origin.
				resizeAdorner.Left = canvasLeft;
				resizeAdorner.Top = canvasTop;
				
				CanvasManager.AddAdorner(resizeAdorner);
				
				isShowBlock = false;
				
				isMouseMove = true;
			}
			
			// Polygon vertices are moved on a copy, which replaces the points only if every vertex
			// stays in range, so a blocked move leaves the whole polygon in place. The adorner is
			// removed during the step and a fresh PolyResize is attached afterwards.
			if ((region is Polygon) && ((Shape)sender).IsMouseCaptured)
			{
				CanvasManager.RemoveAdorner();
				
				Point tempMouse = args.GetPosition(Control_Canvas_PreviewImage);
				PosToBlock(ref tempMouse);
				
				double xMove = tempMouse.X - mouseClick.X;
				double yMove = tempMouse.Y - mouseClick.Y;
				
				mouseClick = args.GetPosition(Control_Canvas_PreviewImage);
				PosToBlock(ref mouseClick);
				
				Polygon poly = (Polygon)region;
				PointCollection targetPoints = poly.Points;
				PointCollection setPoints = targetPoints.Clone();
				
				IEnumerator enumerator = targetPoints.GetEnumerator();
				
				// The first pass finds the largest snapped y, which belongs to the lowest
				// vertices, the only ones allowed to be clamped to the bottom edge below.
				double targetMaxY = 0;
				Point tempTargetY;
				
				while(enumerator.MoveNext())
				{
					tempTargetY = (Point)enumerator.Current;
					PosToBlock(ref tempTargetY);
					
					if(targetMaxY <= tempTargetY.Y)
					{
						targetMaxY = tempTargetY.Y;
					}
				}
				
				enumerator.Reset();
				
				int count = 0;
				bool moveFlag = true;
				while(enumerator.MoveNext())
				{
					// Each vertex is snapped, moved and corrected: a QVGA vertex at 296 moved by
					// 32 snaps to 304, becomes 336 and is corrected to 328.
					Point temp = (Point)enumerator.Current;
					PosToBlock(ref temp);
					temp.X = temp.X + xMove;
					
					// add on 15cs adjustment for centering
					temp.X += GetCorrectHorizontalPos(temp.X);
					
					// Any one of these aborts the whole move: a vertex outside XMin..XMax, a
					// vertex on the bottom edge asked to move further down, or any y outside
					// 0..viewerHeight. Only the lowest vertices may overshoot, and they are
					// clamped to viewerHeight instead.
					if(temp.X < GetViewerXMin() || temp.X > GetViewerXMax())
					{
						moveFlag = false;
						break;
					}
					
					if(temp.Y == viewerHeight && 0 < yMove)
					{
						moveFlag = false;
						break;
					}
					else
					{
						int target_yCheck = 0;
						//変調前と比べて同じ頂点であれば
						if( targetMaxY == temp.Y )
						{
							target_yCheck = 1;
						}
						temp.Y = temp.Y + yMove;
						if( target_yCheck == 1 && temp.Y >= viewerHeight)
						{
							temp.Y = viewerHeight;
							
						}
						
						if(temp.Y < 0 || temp.Y > viewerHeight)
						{
							moveFlag = false;
							break;
						}
					}
					// The closing point a Polygon carries is moved like the others, so the outline
					// stays closed.
					setPoints[count] = temp;
					count++;
				}
				
				if(moveFlag)
				{
					poly.Points = setPoints;
					
				}
				
				CanvasManager.AddAdorner(new PolyResize(poly,
				                                        AdornedElementDragStart,
				                                        AdornedElementDragDelta,
				                                        AdornedElementDragOver,
				                                        viewerWidth,
				                                        viewerHeight,
				                                        GetViewerXMin(),
				                                        GetViewerXMax(),
				                                        GetCorrectHorizontalPos,
				                                        GetCorrectValueForVGA));

				isShowBlock = false;
				
				isMouseMove = true;
			}
			// Polylines follow the same all-or-nothing rules; their arrows are cleared at each
			// step and are not redrawn in this handler.
			if ((region is Polyline) && ((Shape)sender).IsMouseCaptured)
			{
				CanvasManager.RemoveAdorner();
				ClearArrow();
				
				Point tempMouse = args.GetPosition(Control_Canvas_PreviewImage);
				PosToBlock(ref tempMouse);
				
				double xMove = tempMouse.X - mouseClick.X;
				double yMove = tempMouse.Y - mouseClick.Y;
				
				mouseClick = args.GetPosition(Control_Canvas_PreviewImage);
				PosToBlock(ref mouseClick);
				
				Polyline poly = (Polyline)region;
				PointCollection targetPoints = poly.Points;
				PointCollection setPoints = targetPoints.Clone();
				
				IEnumerator enumerator = targetPoints.GetEnumerator();
				
				double targetMaxY = 0;
				Point tempTargetY;
				
				while(enumerator.MoveNext())
				{
					tempTargetY = (Point)enumerator.Current;
					PosToBlock(ref tempTargetY);
					
					if(targetMaxY <= tempTargetY.Y)
					{
						targetMaxY = tempTargetY.Y;
					}
				}
				
				enumerator.Reset();
				
				int count = 0;
				bool moveFlag = true;
				while(enumerator.MoveNext())
				{
					Point temp = (Point)enumerator.Current;
					PosToBlock(ref temp);
					temp.X = temp.X + xMove;
					
					// add on 15cs adjustment for centering
					temp.X += GetCorrectHorizontalPos(temp.X);
					
					if(temp.X < GetViewerXMin() || temp.X > GetViewerXMax())
					{
						moveFlag = false;
						break;
					}
					
					if (temp.Y == viewerHeight && 0 < yMove)
					{
						moveFlag = false;
						break;
					}
					else
					{
						int target_yCheck = 0;
						//Same vertices when compared to before modulation
						if( targetMaxY == temp.Y )
						{
							target_yCheck = 1;
						}
						
						temp.Y = temp.Y + yMove;
						if( target_yCheck == 1 && temp.Y >= viewerHeight)
						{
							temp.Y = viewerHeight;
						}
						
						// If incorrect BottomValue is not moved
						if(temp.Y < 0 || temp.Y > viewerHeight)
						{
							moveFlag = false;
							break;
						}
					}
					setPoints[count] = temp;
					count++;
				}
				
				if(moveFlag)
				{
					poly.Points = setPoints;
				}
				
				CanvasManager.AddAdorner(new LineResize(poly,
				                                        AdornedElementDragStart,
				                                        AdornedElementDragDelta,
				                                        AdornedElementDragOver,
				                                        viewerWidth,
				                                        viewerHeight,
				                                        GetViewerXMin(),
				                                        GetViewerXMax(),
				                                        GetCorrectHorizontalPos,
				                                        GetCorrectValueForVGA));

				isShowBlock = false;
				
				isMouseMove = true;
			}
			
			if (RegionOnMoveEventHandler != null) {
				RegionOnMoveEventHandler.Invoke(sender, args);
			}
		}
		
		/// <summary>
		/// In QVGA, an x lying exactly on a block boundary moves left by half a block, -8 at 960
		/// wide and -4 otherwise. Any other x, and every x without QVGA, gets 0, so points already
		/// half a block off the grid stay where they are.
		/// </summary>
		private double GetCorrectHorizontalPos(double targetHorizontalPos)
		{
			double corectRightPosOnVGA = 0d;
			if (IntelligentRuleParameter.IsReceivingVideoQVGA() && (targetHorizontalPos % GetViewBlockWidth() == 0))
			{
				corectRightPosOnVGA = -(GetViewBlockWidth() / 2);
			}
			return corectRightPosOnVGA;
		}
		
		/// <summary>
		/// Block width follows the viewer width alone: 16 at 960 and 8 at any other width.
		/// </summary>
		private double GetViewBlockWidth()
		{
			return 960 == viewerWidth ? 16 :8;
		}
		
		/// <summary>
		/// Ends a drag: releases capture, notifies subscribers and restarts the 1-second timer that
		/// hides the ratio rectangle. If the shape actually moved and the adorner is not a
		/// LineResize, blocks are shown for two seconds.
		/// </summary>
		private void OnShapeUp(object sender, MouseButtonEventArgs e)
		{
			((Shape)sender).ReleaseMouseCapture();
			if (RegionOnShapeUpEventHandler != null) {
				RegionOnShapeUpEventHandler.Invoke(sender, e);
			}
			
			IndicationTimerStart();
			
			if( CanvasManager.ResizeAdorner is LineResize )
			{
				isMouseMove = false;

				return;
			}
			//Only Rectangle is dealt with.
			if(isMouseMove)
			{
				isMouseMove = false;
				
				// Blocks display mode setting.
				isShowBlock = true;
				BlockTimerStart();
			}
		}
		private void OnShapeEnter(object sender, MouseEventArgs args)
		{
			if (RegionOnShapeEnterEventHandler != null) {
				RegionOnShapeEnterEventHandler.Invoke(sender, args);
			}
		}
		private void OnShapeLeave(object sender, MouseEventArgs args)
		{
			if (RegionOnShapeLeaveEventHandler != null) {
				RegionOnShapeLeaveEventHandler.Invoke(sender, args);
			}
		}
		
		// Block information of update.
		public void UpdatePolyPoints(IntelligentRuleParameter rule)
		{
			// Converts rule.Region into block coordinates in PixelBlockPoints and derives
			// PolyLengths and PolyFills from the point count. Pixel values are divided by the
			// block size, rounding to nearest: at 960x540 a top of 144 gives (144+8)/16 = 9 and a
			// bottom of 432 gives 27. Any other shape type leaves the list empty.
			uint polyLengthsValue = 0;
			Shape poly = rule.Region;
			
			// Detection Area Blocks ** PositionSturct.
			rule.PixelBlockPoints = new List<Point>();
			
			// A rectangle yields four corners in the order top-left, top-right, bottom-right,
			// bottom-left, the order PolyXYToShapeCheck and RectanglePoint expect.
			if (poly is Rectangle)
			{
				Rectangle rectangle = (Rectangle)poly;
				double canvas_top = (double)rectangle.GetValue(Canvas.TopProperty);
				double canvas_left = (double)rectangle.GetValue(Canvas.LeftProperty);
				
				double canvas_bottom = canvas_top + rectangle.Height;
				double canvas_right = canvas_left + rectangle.Width;

				int selectYBottom = 0;
				int selectYTop = 0;
				int selectXLeft = 0;
				int selectXRigh = 0;
				
				if (960 == Control_Canvas_PreviewImage.Width && 540 == Control_Canvas_PreviewImage.Height) {

					selectYBottom = (int)canvas_bottom;
					selectYBottom = (selectYBottom + 8) / 16;

					selectYTop = (int)canvas_top;
					selectYTop = (selectYTop + 8) / 16;

					selectXLeft = (int)canvas_left;
					selectXLeft = (selectXLeft + 8) / 16;

					selectXRigh = (int)canvas_right;
					selectXRigh = (selectXRigh + 8) / 16;
					
				} else {

					selectYBottom = (int)canvas_bottom;
					selectYBottom = (selectYBottom + 4) / 8;
					
					selectYTop = (int)canvas_top;
					selectYTop = (selectYTop + 4) / 8;
					
					selectXLeft = (int)canvas_left;
					selectXLeft = (selectXLeft + 4) / 8;

					selectXRigh = (int)canvas_right;
					selectXRigh = (selectXRigh + 4) / 8;
				}
				
				var points = new List<Point>();
				points.Add(new Point(selectXLeft, selectYTop));
				points.Add(new Point(selectXRigh, selectYTop));
				points.Add(new Point(selectXRigh, selectYBottom));
				points.Add(new Point(selectXLeft, selectYBottom));
				
				rule.PixelBlockPoints = points;
			}
			else if (poly is Polygon)
			{
				Polygon poly2RPC = (Polygon)poly;
				PointCollection target = poly2RPC.Points;
				var points = new List<Point>();

				int selectX = 0;
				int selectY = 0;
				if (960 == Control_Canvas_PreviewImage.Width && 540 == Control_Canvas_PreviewImage.Height) {
					// A Polygon's last point is the copy of its first that closes the outline, so
					// it is skipped; a Polyline keeps all its points.
					for (int i = 0; i < target.Count - 1; i++)
					{
						selectX = (int)target[i].X;
						selectX = (selectX + 8) / 16;
						selectY = (int)target[i].Y;
						selectY = (selectY + 8) / 16;
						points.Add(new Point(selectX, selectY));
					}
				} else {
					for (int i = 0; i < target.Count - 1; i++)
					{
						selectX = (int)target[i].X;
						selectX = (selectX + 4) / 8;
						selectY = (int)target[i].Y;
						selectY = (selectY + 4) / 8;
						points.Add(new Point(selectX, selectY));
					}
				}
				
				rule.PixelBlockPoints = points;
			}
			else if (poly is Polyline)
			{
				var poly2RPC = (Polyline)poly;
				PointCollection target = poly2RPC.Points;
				var points = new List<Point>();
				
				int selectX = 0;
				int selectY = 0;
				if (960 == Control_Canvas_PreviewImage.Width && 540 == Control_Canvas_PreviewImage.Height) {
					for (int i = 0; i < target.Count; i++)
					{
						selectX = (int)target[i].X;
						selectX = (selectX + 8) / 16;
						selectY = (int)target[i].Y;
						selectY = (selectY + 8) / 16;
						points.Add(new Point(selectX, selectY));
					}
				} else {
					for (int i = 0; i < target.Count; i++)
					{
						selectX = (int)target[i].X;
						selectX = (selectX + 4) / 8;

						selectY = (int)target[i].Y;
						selectY = (selectY + 4) / 8;
						points.Add(new Point(selectX, selectY));
					}
				}
				rule.PixelBlockPoints = points;
			}
			
			// PolyLengths holds a single bit at position count-1, written as hex: 4 points give
			// 1<<3 = 8, 32 points give 80000000, and no points give 0. PolyFills is 1 whenever
			// there is at least one point.
			int pointCount = rule.PixelBlockPoints.Count;
			uint orValue = 1;
			
			if (0 < pointCount)
			{
				polyLengthsValue |= orValue << (pointCount - 1);
			}
			else
			{
				polyLengthsValue = 0;
			}
			
			Shape backUpPoly = null;
			
			if (null != rule.Region)
			{
				backUpPoly = rule.Region;
			}
			
			rule.PolyLengths = string.Format("{0:X}", Convert.ToUInt32(polyLengthsValue));
			
			if (0 < polyLengthsValue)
			{
				rule.PolyFills = "1";
			}
			else
			{
				rule.PolyFills = "0";
			}
			
			rule.Region = backUpPoly;
		}
		
		public void RectanglePoint(IntelligentRuleParameter rule)
		{
			// Copies the rule's four block corners back to pixel positions on the current
			// RectResize adorner, at 16 or 8 pixels per block chosen from the canvas size. It
			// needs at least four PixelBlockPoints and a RectResize adorner; anything else throws.
			int unit_length = 0;
			
			if (960 == Control_Canvas_PreviewImage.Width && 540 == Control_Canvas_PreviewImage.Height) {
				unit_length = 16;
			} else {
				unit_length = 8;
			}

			RectResize region = (RectResize)CanvasManager.ResizeAdorner;
			region.TopLeft.X = (rule.PixelBlockPoints[0].X * unit_length);
			region.TopLeft.Y = (rule.PixelBlockPoints[0].Y * unit_length);
			region.TopRight.X = (rule.PixelBlockPoints[1].X * unit_length);
			region.TopRight.Y = (rule.PixelBlockPoints[1].Y * unit_length);
			region.BottomRight.X = (rule.PixelBlockPoints[2].X * unit_length);
			region.BottomRight.Y = (rule.PixelBlockPoints[2].Y * unit_length);
			region.BottomLeft.X = (rule.PixelBlockPoints[3].X * unit_length);
			region.BottomLeft.Y = (rule.PixelBlockPoints[3].Y * unit_length);
		}
		
		// Updating Detection Area Setting Display.
		public void UpdateCanvas(IntelligentRuleParameter selectedRule, bool isAddRuleDialogOpen)
		{
			// In case of CTRL click"s "Region" isn't show.
			if (CtrlKeyOnChecked()) {
				return;
			}
			
			// Redraws for the current show mode: only the selected rule, all rules, or the rules
			// sharing the selected rule's detection type. Nothing happens while a lock is active;
			// in ShowNone, editing handlers are detached and the canvas is left as it is.
			int color = 0;
			int ruleNo = 0;
			var ruleManager = ((App)Application.Current).AllParameters.RuleManager;
			
			// Show Current.
			if (showMode == ShowRule)
			{
				if (selectedRule != null && selectedRule.Region != null) {
					SetBrushToShape(selectedRule.Region, selectedRule.SettingToolInfo, selectedRule.Color, selectedRule.RuleNo);
					
					// Update Canvas.
					CanvasManager.RemoveAllChildren();
					CanvasManager.AddChild(selectedRule.Region);
				}
			}
			// Show All.
			else if (showMode == ShowRuleAll)
			{
				// Update Canvas.
				CanvasManager.RemoveAllChildren();
				
				// Rules are fetched by number 1..count, so numbering is expected to be contiguous;
				// a number with no rule gives null and is skipped. The selected rule is then
				// brought above the others.
				for (int i = 0, iMax = ruleManager.GetListSize(); i < iMax; i++ )
				{
					IntelligentRuleParameter rule = ruleManager.GetByRuleNo(i+1);
					
					if (rule != null && rule.Region != null) {
						color = rule.Color;
						ruleNo = rule.RuleNo;
						SetBrushToShape(rule.Region, rule.SettingToolInfo, color, ruleNo);
						CanvasManager.AddChild(rule.Region);
					}
				}
				
				// Show Top ScreenLock Show.
				if(selectedRule != null) {
					CanvasManager.BringToTop(selectedRule.Region);
				}
			}
			// Show Detect.
			else if (showMode == ShowDetect)
			{
				// Update Canvas.
				CanvasManager.RemoveAllChildren();
				
				for (int i = 0, iMax = ruleManager.GetListSize(); i < iMax; i++ )
				{
					IntelligentRuleParameter rule = ruleManager.GetByRuleNo(i+1);
					
					// With no selected rule, this mode draws nothing, since there is no detection
					// type to compare.
					if (rule != null && rule.Region != null && rule != null && selectedRule != null && rule.Detection == selectedRule.Detection)
					{
						color = rule.Color;
						ruleNo = rule.RuleNo;
						SetBrushToShape(rule.Region, rule.SettingToolInfo, color, ruleNo);
						CanvasManager.AddChild(rule.Region);
					}
				}
				
				// Show Top ScreenLock Show.
				if(selectedRule != null) {
					CanvasManager.BringToTop(selectedRule.Region);
				}
			}
			else
			{
				EventHandlerManager(false, selectedRule);
				return;
			}
			
			// Show Rule Event Handler Add.
			if (selectedRule != null) {
				// Editing stays off while the add-rule dialog is open or the selected rule is
				// disabled.
				if (isAddRuleDialogOpen == false && selectedRule.IsEnable)
				{
					EventHandlerManager(true, selectedRule);
				}
				else
				{
					EventHandlerManager(false, selectedRule);
				}
			}
		}
		
		// RuleEvent handler Setting.
		public void EventHandlerManager(bool isEventHandler, IntelligentRuleParameter rule)
		{
			// DetectionCanvasManager.
			CanvasManager.RemoveCtrlEventHandler();
			// Always starts by detaching shape events and the adorner, then clears arrows only
			// when no vertices are placed. Tamper regions are never made editable. For an enabled
			// rule with editing requested and its region showing, events and the adorner matching
			// the shape are attached. Otherwise, polygon and line rules go to CreatePoryRegion;
			// with editing off, only those without a region do. A disabled rule has drawing
			// switched off.
			CanvasManager.RemoveAdorner();
			
			if (rule == null)
			{
				return;
			}
			if (pointThumbCollection.Count == 0) {
				ClearArrow();
			}
			
			// Tamper Detection
			if (null != rule && rule.Region != null && rule.Detection == IntelligentSettingToolValue.RuleType.TamperDetection)
			{
				RegionSettingEventHandler(false, rule);
				return;
			}
			
			if (rule.IsEnable)
			{
				if (isEventHandler)
				{
					if (rule.Region != null && showMode != ShowNone && !CtrlKeyOnChecked())
					{
						// Apply Events and Adorners.
						CanvasManager.AddCtrlEventHandler(rule.Region);
						
						// Any exception while building or attaching the adorner is swallowed,
						// leaving the shape without one.
						try{
							// It releases the event handler Polygon Region drawing.
							RegionSettingEventHandler(false, rule);
							
							if (rule.Region is Rectangle)
							{
								var resize = new RectResize(rule.Region,
								                            AdornedElementDragStart,
								                            AdornedElementDragDelta,
								                            AdornedElementDragOver,
								                            viewerWidth,
								                            viewerHeight,
								                            GetViewerXMin(),
								                            GetViewerXMax(),
								                            GetCorrectHorizontalPos,
								                            GetCorrectValueForVGA);
								resize.ViewerWidth = viewerWidth;
								resize.ViewerHeight = viewerHeight;
								CanvasManager.AddAdorner(resize);
							}
							else if (rule.Region is Polygon)
							{
								var resize = new PolyResize(rule.Region,
								                            AdornedElementDragStart,
								                            AdornedElementDragDelta,
								                            AdornedElementDragOver,
								                            viewerWidth,
								                            viewerHeight,
								                            GetViewerXMin(),
								                            GetViewerXMax(),
								                            GetCorrectHorizontalPos,
								                            GetCorrectValueForVGA);
								
								resize.ViewerWidth = viewerWidth;
								resize.ViewerHeight = viewerHeight;
								CanvasManager.AddAdorner(resize);
							}
							else if (rule.Region is Polyline)
							{
								var resize = new LineResize(rule.Region,
								                            AdornedElementDragStart,
								                            AdornedElementDragDelta,
								                            AdornedElementDragOver,
								                            viewerWidth,
								                            viewerHeight,
								                            GetViewerXMin(),
								                            GetViewerXMax(),
								                            GetCorrectHorizontalPos,
								                            GetCorrectValueForVGA);
								
								resize.ViewerWidth = viewerWidth;
								resize.ViewerHeight = viewerHeight;
								CanvasManager.AddAdorner(resize);
								
								// Show arrow
								DrawArrow(rule);
							}
						}
						catch{
						}
					}
					// for PolyLine in Set mode and no line
					else if ((rule.SettingToolInfo == IntelligentSettingToolValue.DrawMode.Polygon) || (rule.SettingToolInfo == IntelligentSettingToolValue.DrawMode.Line))
					{
						// In Ctrl key off and Set mode Set polygon.
						CreatePoryRegion(rule);
						return;
					}
				}
				// Create mode
				else if (rule.Region == null && (rule.SettingToolInfo == IntelligentSettingToolValue.DrawMode.Polygon || rule.SettingToolInfo == IntelligentSettingToolValue.DrawMode.Line)) 
				{
					CreatePoryRegion(rule);
					return;
				}
			}
			else {
				// It releases the event handler Polygon Region drawing.
				RegionSettingEventHandler(false, rule);
			}
		}
		
		// It makes Event applicable.
		public void RegionSettingEventHandler(bool evtFlg, IntelligentRuleParameter rule)
		{
			// The static PointHandlerCounter keeps the canvas click and move handlers attached at
			// most once. Enabling subscribes only while it is 0, and disabling unsubscribes once
			// per count, for example from 1 back to 0. Enabling also needs no lock, visible
			// regions and an enabled rule; if any is lacking, the call disables instead.
			int tempCountKeeper = PointHandlerCounter;
			
			// Initialize can be done.
			if (evtFlg == true && isButtonLock == false && isKeyLock == false && showMode != ShowNone && rule != null && rule.IsEnable)
			{
				// Start.
				if (PointHandlerCounter < 1)
				{
					PointHandlerCounter++;
					
					Control_Canvas_PreviewImage.MouseLeftButtonDown += PolygonOnLeftDown;
					Control_Canvas_PreviewImage.MouseMove += PolygonOnMouseMove;
				}
			}
			// Initialize can't be done.
			else
			{
				for (int i = 0; i < tempCountKeeper; ++i)
				{
					// Polygon Mode Finish.
					PointHandlerCounter--;
					Control_Canvas_PreviewImage.MouseLeftButtonDown -= PolygonOnLeftDown;
					Control_Canvas_PreviewImage.MouseMove -= PolygonOnMouseMove;
				}
			}
		}
		
		// DetectionArea Region creation from the rule.
		public void CreateShapeFromRule()
		{
			// Rebuilds on the UI thread the Region of each rule numbered 1..count from its stored
			// block data; rules whose Detection is 0 keep their current Region.
			if( this.Dispatcher.Thread != Thread.CurrentThread)
			{	// Operate in this thread
				this.Dispatcher.Invoke(new Action(CreateShapeFromRule));
				return;
			}
			
			var ruleManager = ((App)Application.Current).AllParameters.RuleManager;
			for (int i = 0, s = ruleManager.GetListSize(); i < s; ++i )
			{
				IntelligentRuleParameter rule = ruleManager.GetByRuleNo(i+1);
				
				if (rule == null || (int)rule.Detection == NoneDetection)
				{
					continue;
				}
				
				Shape shape = null;
				
				// Polygon shape
				shape = CreatePolyXYToShape(rule);
				rule.Region = shape;
			}
		}
		
		// Block PolyXY value -> From Rule to vertex Create.
		public Shape CreatePolyXYToShape(IntelligentRuleParameter rule)
		{
			// Builds a canvas shape from the rule's PixelBlockPoints and rewrites PolyLengths and
			// PolyFills to match. Tamper detection always yields a rectangle, from generated
			// points. A Rect rule that PolyXYToShapeCheck rejects gets a default one-block
			// rectangle. Other accepted data yields a rectangle, a Polyline for passing detection,
			// or a Polygon; rejected non-rect data clears the points and returns null.
			Shape shape = null;
			int unit_length = 0;
			int polyFils = 0;
			
			bool isCreateShapeEnabled = false;
			string hex_checkSum = "0";
			string hex_polyLengths = "0";
			
			// Pixels per block follow the canvas size: 16 at 960x540 and 8 otherwise.
			if (960 == Control_Canvas_PreviewImage.Width && 540 == Control_Canvas_PreviewImage.Height) {
				unit_length = 16;
			} else {
				unit_length = 8;
			}
			
			IntelligentSettingToolValue.DrawMode modeSetColorPoly = IntelligentSettingToolValue.DrawMode.Polygon;
			
			// TamperDetection
			if (IntelligentSettingToolValue.RuleType.TamperDetection == rule.Detection)
			{
				polyFils = CONVERT_SHAPE_PARAM_4;
				rule.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Rect;
			}
			else
			{
				isCreateShapeEnabled = PolyXYToShapeCheck(rule);
			}
			
			// 8 is the PolyLengths mask of a four-point shape (1 << 3), used for the rectangles
			// built from generated points.
			const uint xValue = 8;
			
			if(isCreateShapeEnabled)
			{
				uint tempValue = 0;
				polyFils = rule.PixelBlockPoints.Count;
				const uint andValue = 1;
				if (0 < polyFils)
				{
					tempValue |= andValue << (polyFils - 1);
				}
				
				hex_polyLengths = string.Format("{0:X}", Convert.ToUInt32(tempValue));
				
				if (0 < tempValue)
				{
					hex_checkSum = "1";
				}
				else
				{
					hex_checkSum = "0";
				}
			}
			
			// A rectangle is built for Rect mode when there are no accepted points (polyFils 0),
			// or for tamper detection or an accepted four-point rectangle (polyFils 4).
			if ((0 == polyFils && IntelligentSettingToolValue.DrawMode.Rect == rule.SettingToolInfo) ||
				(CONVERT_SHAPE_PARAM_4 == polyFils && IntelligentSettingToolValue.DrawMode.Rect == rule.SettingToolInfo))
			{
				if (false == isCreateShapeEnabled)
				{
					if(IntelligentSettingToolValue.RuleType.TamperDetection == rule.Detection)
					{
						hex_polyLengths = string.Format("{0:X}", Convert.ToUInt32(xValue));
						hex_checkSum = "1";
						
						List<Point> pixelBlockPointsTemp = IntelligentRuleParameter.CreatePixelBlockPointsTamperDetection(IntelligentRuleParameter.IsReceivingVideoQVGA());
						rule.PixelBlockPoints = pixelBlockPointsTemp;
					}
					else
					{
						hex_polyLengths = string.Format("{0:X}", Convert.ToUInt32(xValue));
						hex_checkSum = "1";

						// Default one-block rectangle from block (30,17) to (31,18), which at 16
						// pixels per block spans x 480..496 and y 272..288.
						var points = new List<Point>();
						points.Add(new Point(30, 17));
						points.Add(new Point(31, 17));
						points.Add(new Point(31, 18));
						points.Add(new Point(30, 18));

						rule.PixelBlockPoints = points;
					}
				}

				// The height is clipped to the viewer: a bottom row of 34 at 16 pixels is 544, so
				// 4 pixels come off the height and the bottom is set to 540.
				var rectPos = rule.PixelBlockPoints[3];
				double viewSelectHeight = (rectPos.Y - rule.PixelBlockPoints[0].Y) * unit_length;
				var bottomY = rule.PixelBlockPoints[3];
				double targetYBottom = bottomY.Y * unit_length;
				
				if(viewerHeight < targetYBottom)
				{
					viewSelectHeight -= (targetYBottom - viewerHeight);
					targetYBottom = viewerHeight;
				}
				
				Rectangle rect = new Rectangle();
				rect.Width = (rule.PixelBlockPoints[1].X - rule.PixelBlockPoints[0].X) * unit_length;
				rect.Height = viewSelectHeight;
				
				var firstPos = rule.PixelBlockPoints[0];
				double viewX0 = firstPos.X * unit_length;
				// Left and right edges get the QVGA half-block correction; top and bottom do not.
				viewX0 += GetCorrectHorizontalPos(viewX0);
				var secondPos = rule.PixelBlockPoints[1];
				double viewX1 = secondPos.X * unit_length;
				viewX1 += GetCorrectHorizontalPos(viewX1);
				
				rect.SetValue(Canvas.LeftProperty, viewX0);
				rect.SetValue(Canvas.RightProperty, viewX1);
				rect.SetValue(Canvas.TopProperty, (double)(rule.PixelBlockPoints[0].Y * unit_length));
				rect.SetValue(Canvas.BottomProperty, targetYBottom);
				
				SetBrushToShape(rect, IntelligentSettingToolValue.DrawMode.Rect, rule.Color, rule.RuleNo);
				shape = rect;
			}
			else
			{
				// Here the draw mode is set from the detection type, overriding what
				// PolyXYToShapeCheck chose.
				if (IntelligentSettingToolValue.RuleType.PassingDetection == rule.Detection)
				{
					rule.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Line;
					modeSetColorPoly = IntelligentSettingToolValue.DrawMode.Line;
				}
				else
				{
					rule.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Polygon;
				}

				if (isCreateShapeEnabled)
				{
					int viewX = 0;
					int viewY = 0;
					// Each block point becomes a snapped pixel point appended to pointCollection,
					// which is then cloned into the shape and cleared. pointCollection is expected
					// to be empty on entry, since anything already in it would become part of the
					// shape and be cleared with it.
					foreach (Point point in rule.PixelBlockPoints)
					{
						viewX = (int)point.X * unit_length;
						viewY = (int)point.Y * unit_length;
						//Adjust for representing Obstruction Detection
						var viewPoint = new Point(viewX, viewY);
						PosToBlock(ref viewPoint);
						viewPoint.X += GetCorrectHorizontalPos((double)viewX);
						pointCollection.Add(viewPoint);
					}
					
					if (IntelligentSettingToolValue.DrawMode.Line == modeSetColorPoly)
					{
						Polyline poly = new Polyline();
						PointCollection pm = pointCollection.Clone();
						
						poly.Points = pm;
						pointCollection.Clear();
						shape = poly;
					}
					else
					{
						// A polygon gets its first point appended again so the outline is closed,
						// as CreateShape does.
						var firstPos = rule.PixelBlockPoints[0];
						viewX = (int)firstPos.X * unit_length;
						viewY = (int)rule.PixelBlockPoints[0].Y * unit_length;
						//Adjust for representing Obstruction Detection
						var viewPoint = new Point(viewX, viewY);
						PosToBlock(ref viewPoint);
						viewPoint.X += GetCorrectHorizontalPos((double)viewX);
						pointCollection.Add(viewPoint);

						Polygon poly = new Polygon();
						PointCollection pm = pointCollection.Clone();
						
						poly.Points = pm;
						pointCollection.Clear();
						shape = poly;
					}
					
					SetBrushToShape(shape, rule.SettingToolInfo, rule.Color, rule.RuleNo);
				}
				else
				{
					// Rejected data clears the rule's points and block strings and returns a null
					// shape.
					hex_polyLengths = "0";
					hex_checkSum = "0";
					
					rule.PixelBlockPoints = new List<Point>();
					shape = null;
				}
			}
			
			rule.PolyFills = hex_checkSum;
			rule.PolyLengths = hex_polyLengths;
			
			return shape;
		}
		
		/// <summary>
		/// Validates PixelBlockPoints and may change SettingToolInfo as a side effect. Four points
		/// in Rect mode pass if they form an axis-aligned rectangle in top-left, top-right,
		/// bottom-right, bottom-left order; if not, the rule becomes a Polygon and still passes.
		/// Otherwise passing detection needs 2..32 points and becomes a Line, and other rules need
		/// 3..32 and become a Polygon.
		/// </summary>
		public bool PolyXYToShapeCheck(IntelligentRuleParameter rule)
		{
			if(null == rule)
			{
				return false;
			}

			int pointCount = rule.PixelBlockPoints.Count;
			
			if (4 == pointCount && IntelligentSettingToolValue.DrawMode.Rect == rule.SettingToolInfo)
			{
				if (rule.PixelBlockPoints[0].X == rule.PixelBlockPoints[3].X && 
				    rule.PixelBlockPoints[1].X == rule.PixelBlockPoints[2].X &&
				    rule.PixelBlockPoints[0].X <= rule.PixelBlockPoints[1].X &&
				    rule.PixelBlockPoints[3].X <= rule.PixelBlockPoints[2].X &&
				    rule.PixelBlockPoints[0].Y == rule.PixelBlockPoints[1].Y &&
				    rule.PixelBlockPoints[2].Y == rule.PixelBlockPoints[3].Y &&
				    rule.PixelBlockPoints[0].Y <= rule.PixelBlockPoints[3].Y &&
				    rule.PixelBlockPoints[1].Y <= rule.PixelBlockPoints[2].Y)
				{
					return true;
				}
				rule.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Polygon;
			}
			else if (IntelligentSettingToolValue.RuleType.PassingDetection == rule.Detection)
			{
				if (pointCount < MIN_LINE_POINT_COUNT || pointCount > MAX_VERTEX_COUNT)
				{
					return false;
				}
				else
				{
					rule.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Line;
				}
			}
			else
			{
				if (pointCount < MIN_VERTEX_COUNT || pointCount > MAX_VERTEX_COUNT)
				{
					return false;
				}
				else
				{
					rule.SettingToolInfo = IntelligentSettingToolValue.DrawMode.Polygon;
				}
			}
			
			return true;
		}

		//Adjust canvasPt to block.
		public void PosToBlock(ref Point pt)
		{
			// Snaps a point to the nearest grid position, 16 pixels at 960x540 and 8 otherwise, by
			// adding half a block and dividing with truncation: (23+8)/16 = 1 gives 16, and
			// (24+8)/16 = 2 gives 32. Small negatives truncate toward zero, so -3 becomes 0. Y is
			// then capped at viewerHeight, because 540 is not a multiple of 16 and rounding can
			// give 544.
			int pt_x = 0;
			int pt_y = 0;
			
			if (960 == viewerWidth && 540 == viewerHeight)
			{
				pt_x = ((int)pt.X + 8) / 16;
				pt_y = ((int)pt.Y + 8) / 16;
				
				pt.X = pt_x * 16;
				pt.Y = pt_y * 16;
			}
			else
			{
				pt_x = ((int)pt.X + 4) / 8;
				pt_y = ((int)pt.Y + 4) / 8;
				
				pt.X = pt_x * 8;
				pt.Y = pt_y * 8;
			}
			
			if (pt.Y > viewerHeight)
			{
				pt.Y = viewerHeight;
			}
		}
		
		// Function call related to video lock
		public void VideoBaseLock(bool isEnabled, IntelligentRuleParameter rule)
		{
			// Enables or disables the display comboboxes, region editing and the option button
			// together, on the UI thread; the refresh button is also disabled when IsControled
			// exists and returns false.
			if( this.Dispatcher.Thread != Thread.CurrentThread)
			{	// Operate in this thread
				this.Dispatcher.Invoke(new Action<bool, IntelligentRuleParameter>(VideoBaseLock), new object[] {isEnabled, rule});
				return;
			}
			
			// Set the ShowMode ComboBox.
			Control_ComboBox_ShowMode.IsEnabled = isEnabled;

			// Set the ShowObject ComboBox.
			Control_ComboBox_ShowObject.IsEnabled = isEnabled;
			
			// Event Handler Manager Call
			EventHandlerManager(isEnabled, rule);
			
			// Set Option Button.
			SetEnableOptionButton(isEnabled);
			if (IsControled != null && !IsControled()) {
				isEnabled = false;
			}
			
			// Variable Frame setting.
			SetEnableRefreshButton(isEnabled);
		}

		// Set the RefreshButton.
		public void SetEnableRefreshButton(bool isControl)
		{
			Control_Button_Refresh.IsEnabled = isControl;
		}
		
		// Set the OptionButton.
		public void SetEnableOptionButton(bool isControl)
		{
			Control_Button_Option.IsEnabled = isControl;
		}
		
		// Control ShowMode ComboBox Switch with the mouse wheel.
		public void ShowModePreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// A positive delta moves to the previous entry and any other delta, including 0, to
			// the next, stopping at the first and last entries without wrapping.
			int diff = e.Delta;
			
			// Forward.
			if (diff > 0)
			{
				// -1.
				if (Control_ComboBox_ShowMode.SelectedIndex != 0)
				{
					(Control_ComboBox_ShowMode).SelectedIndex = (Control_ComboBox_ShowMode).SelectedIndex - 1;
				}
			}
			// Back.
			else
			{
				// +1.
				if (Control_ComboBox_ShowMode.SelectedIndex != (Control_ComboBox_ShowMode).Items.Count - 1)
				{
					(Control_ComboBox_ShowMode).SelectedIndex = (Control_ComboBox_ShowMode).SelectedIndex + 1;
				}
			}
		}
		
		// Control ShowObject ComboBox Switch with the mouse wheel.
		public void ShowObjectPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Same stepping for the object combobox.
			int diff = e.Delta;
			
			// Forward.
			if (diff > 0)
			{
				// -1.
				if (Control_ComboBox_ShowObject.SelectedIndex != 0)
				{
					(Control_ComboBox_ShowObject).SelectedIndex = (Control_ComboBox_ShowObject).SelectedIndex - 1;
				}
			}
			// Back.
			else
			{
				// +1.
				if (Control_ComboBox_ShowObject.SelectedIndex != (Control_ComboBox_ShowObject).Items.Count - 1)
				{
					(Control_ComboBox_ShowObject).SelectedIndex = (Control_ComboBox_ShowObject).SelectedIndex + 1;
				}
			}
		}

		// Get Video Imag size
		public void GetVideoImgSize(out int width, out int height)
		{
			// Returns the image element's set Width and Height truncated to int, not its rendered
			// size.
			width = (int)Control_Image_VideoImg.Width;
			height = (int)Control_Image_VideoImg.Height;
		}
		
		public void ChangeRatioRect(IntelligentRuleParameter rule)
		{
			// Shows a centred gold rectangle whose area is the chosen fraction of the rule's
			// region, in the viewer's aspect ratio. A null rule, an unhandled detection type, a
			// rule without a region or a failed conversion hides it instead.
			double overlayRatio = 0;
			int blockCount = 0;
			
			if (rule == null) {
				Control_Rectangle_ChangeRatio.Visibility = Visibility.Collapsed;
				return;
			}
			
			if (IntelligentSettingToolValue.RuleType.ObjectPresence == rule.Detection ||
			    IntelligentSettingToolValue.RuleType.AbandonedObject == rule.Detection)
			{
				// The stored ratio is divided by 10000, so 2500 gives 0.25. Presence and
				// abandoned-object rules get an outline, tamper detection a solid fill, and
				// passing detection an outline sized from TrackSize.
				overlayRatio = rule.OverlayRatioMin / 10000.0;
				var goldColor = new SolidColorBrush(Colors.Gold);
				Control_Rectangle_ChangeRatio.Fill = null;
				Control_Rectangle_ChangeRatio.Stroke = goldColor;
				Control_Rectangle_ChangeRatio.StrokeThickness = 5;
				Control_Rectangle_ChangeRatio.Visibility = Visibility.Visible;
			}
			else if (IntelligentSettingToolValue.RuleType.TamperDetection == rule.Detection)
			{
				overlayRatio = rule.RegionCoveredMin / 10000.0;
				var goldColor = new SolidColorBrush(Colors.Gold);
				Control_Rectangle_ChangeRatio.Fill = goldColor;
				Control_Rectangle_ChangeRatio.Stroke = null;
				Control_Rectangle_ChangeRatio.StrokeThickness = 0;
				Control_Rectangle_ChangeRatio.Visibility = Visibility.Visible;
			}
			else if (IntelligentSettingToolValue.RuleType.PassingDetection == rule.Detection)
			{
				overlayRatio = rule.TrackSize / 10000.0;
				var goldColor = new SolidColorBrush(Colors.Gold);
				Control_Rectangle_ChangeRatio.Fill = null;
				Control_Rectangle_ChangeRatio.Stroke = goldColor;
				Control_Rectangle_ChangeRatio.StrokeThickness = 5;
				Control_Rectangle_ChangeRatio.Visibility = Visibility.Visible;
			}
			else
			{
				Control_Rectangle_ChangeRatio.Visibility = Visibility.Collapsed;
				return;
			}
			
			if (rule.Region == null)
			{
				Control_Rectangle_ChangeRatio.Visibility = Visibility.Collapsed;
				return;
			}
			
			const int iMaxPolyLen = 255;
			int count = 0;
			uint checkSum = 0;
			string tmpStr = null;
			// pPolySet receives the region as a bitmap of 255 bytes, 2040 bits, one bit per block;
			// polyXY holds up to 32 points as x,y byte pairs.
			byte[] pPolySet = new byte[iMaxPolyLen];
			string[] pArr  = new string[iMaxPolyLen * 8];
			byte[] polyXY = new byte[64];
			int i;
			
			// For obstruction.
			int polyCount = 0;
			uint polyLengths = 0;
			
			// Passing detection is measured against the full-frame points from
			// SetPolyXYTamperDetection with the four-point mask 8, not against its line.
			if (IntelligentSettingToolValue.RuleType.PassingDetection == rule.Detection)
			{	// Get Screen Size.
				IntelligentRuleParameter.SetPolyXYTamperDetection(polyXY);
				
				polyLengths = 8;
			}
			else
			{
				// Sets the polyXY.
				foreach (Point point in rule.PixelBlockPoints)
				{
					// Each block point takes two bytes, x then y; Convert.ToByte throws for values
					// outside 0..255.
					polyXY[polyCount] = Convert.ToByte(point.X);
					polyXY[++polyCount] = Convert.ToByte(point.Y);
					polyCount++;
				}
				
				polyLengths = UInt32.Parse(rule.PolyLengths, NumberStyles.AllowHexSpecifier);
			}
			
			// A non-zero return from the conversion hides the rectangle.
			checkSum = IntelligentService.ConvertPolygonsToShape(pPolySet,
			                                                     polyLengths,
			                                                     polyXY,
			                                                     UInt32.Parse(rule.PolyFills, NumberStyles.AllowHexSpecifier));
			
			if (checkSum != 0)
			{
				Control_Rectangle_ChangeRatio.Visibility = Visibility.Collapsed;
				return;
			}
			
			// Each byte is written as an 8-digit binary string and its 1 digits are counted,
			// giving the number of blocks in the region.
			for (int j = 0; j < iMaxPolyLen; j++)
			{
				tmpStr = Convert.ToString(pPolySet[j], 2).PadLeft(8, '0');
				for (i = 0; i < 8; i++)
				{
					pArr[count] = tmpStr.Substring(i, 1);
					if (pArr[count] == "1")
					{
						blockCount ++;
					}
					count ++;
				}
			}
			
			// Pixels per block are 256 (16x16) at 960x540 and 64 (8x8) otherwise.
			int teminalCount = 0;
			int intermediateCount = 0;
			
			if (960 == viewerWidth && 540 == viewerHeight)
			{
				teminalCount = 256;
				intermediateCount = 64;
			}
			else
			{
				teminalCount = 64;
				intermediateCount = 16;
			}
				
			double width = 0;
			double height = 0;
			
			// When every block is set, intermediateCount times the blocks per row is subtracted.
			// At 960x540 without QVGA, 2040*256 - 64*60 = 518400 = 960*540; in QVGA, 1530*256 -
			// 64*45 = 388800 = 720*540.
			if(GetMaxBlockCount() > blockCount)
			{
				 count = blockCount * teminalCount;
			}
			else
			{
				count = blockCount * teminalCount - intermediateCount * GetHorizontalMaxBlockCount();
			}
			
			count = (int)(count * overlayRatio);
			int minLen = GetMaxMinScale();
			
			int retioLen = GetAspectRatioLongSide();
			int retioShortLen = GetAspectRatioShortSide();
			
			// Picks the smallest size in the viewer's aspect ratio whose area reaches the target.
			// For 16:9, 25% of 518400 is 129600, which needs 144*j*j >= 129600, so j = 30 and the
			// rectangle is 480x270. If no j up to GetMaxMinScale fits, width and height stay 0.
			for (int j = 1; j <= minLen; j++)
			{
				if (count <= (j * retioLen)*(j * retioShortLen))
				{
					width = j * retioLen;
					height = j * retioShortLen;
					break;
				}
			}
			
			Control_Rectangle_ChangeRatio.Width = width;
			Control_Rectangle_ChangeRatio.Height = height;
			
			// The rectangle is centred in the viewer; Right and Bottom are stored alongside Left
			// and Top.
			Control_Rectangle_ChangeRatio.SetValue(Canvas.LeftProperty, (double)(viewerWidth - Control_Rectangle_ChangeRatio.Width) / 2);
			Control_Rectangle_ChangeRatio.SetValue(Canvas.RightProperty, (double)(((viewerWidth - Control_Rectangle_ChangeRatio.Width) / 2) + Control_Rectangle_ChangeRatio.Width));
			Control_Rectangle_ChangeRatio.SetValue(Canvas.TopProperty, (double)(viewerHeight - Control_Rectangle_ChangeRatio.Height) / 2);
			Control_Rectangle_ChangeRatio.SetValue(Canvas.BottomProperty, (double)(((viewerHeight - Control_Rectangle_ChangeRatio.Height) / 2) + Control_Rectangle_ChangeRatio.Height));
		}
		
		// Max Block Count Get
		private int GetMaxBlockCount() {
			// Block count of a fully set region: 2040 normally and 1530 for QVGA; ChangeRatioRect
			// uses it to detect a full frame.
			int result = 2040;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				result = 1530;
			}
			else
			{
				result = 2040;
			}
			
			return result;
		}
		
		// Horizontal max block count Get.
		private int GetHorizontalMaxBlockCount() {
			
			// Blocks per row of a full frame: 60 normally and 45 for QVGA, giving 2040/60 = 34 and
			// 1530/45 = 34 rows.
			int result = 60;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				result = 45;
			}
			else
			{
				result = 60;
			}
			
			return result;
		}
		
		// Max min scale Get.
		private int GetMaxMinScale() {
			// Upper bound for the size multiplier j in ChangeRatioRect: 120 normally and 180 for
			// QVGA.
			int result = 120;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				result = 180;
			}
			else
			{
				result = 120;
			}
			
			return result;
		}
		
		// Max minRetio scale long Get.
		private int GetAspectRatioLongSide() {
			// Aspect ratio used for the ratio rectangle and the tilt limit: 16:9 normally and 4:3
			// for QVGA.
			int result = 16;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				result = 4;
			}
			else
			{
				result = 16;
			}
			
			return result;
		}
		
		// Max minRetio scale short Get.
		private int GetAspectRatioShortSide() {
			int result = 9;
			
			if (IntelligentRuleParameter.IsReceivingVideoQVGA())
			{
				result = 3;
			}
			else
			{
				result = 9;
			}
			
			return result;
		}
		
		// Blocks display timer setting.
		public void BlockTimerStart()
		{
			// Restarts the 2-second block timer; stopping it first makes a new start count the
			// full interval again.
			if (UpdateBlockTimer)
			{
				blockTimer.Stop();
			}
			
			blockTimer.Start();
			UpdateBlockTimer = true;
		}
		
		public void IndicationTimerStart()
		{
			indicationTimer.Start();
		}
		// Setting indicationTimerTick.
		public void IndicationTimerTick(object sender, EventArgs e)
		{
			// Fires once: hides the ratio rectangle and stops until IndicationTimerStart runs
			// again.
			Control_UserControl_Video.Control_Rectangle_ChangeRatio.Visibility = Visibility.Collapsed;
			
			indicationTimer.Stop();
		}
		
		public void IndicationTimerStop()
		{
			indicationTimer.Stop();
		}
		
		// Setting BlockTimerTick.
		public void BlockTimerTick(object sender, EventArgs e)
		{
			// Fires once: hides blocks and stops until BlockTimerStart runs again.
			isShowBlock = false;
			
			blockTimer.Stop();
		}

		/// <summary>
		/// Gives a region its rule colour. A line gets a 0.5-opacity stroke 5 pixels wide and keeps
		/// its fill; every other mode gets the same 0.3-opacity brush for both stroke and fill.
		/// </summary>
		private void SetBrushToShape(Shape shape, IntelligentSettingToolValue.DrawMode drawMode, int color, int ruleno)
		{
			// The shape of the border by color.
			SolidColorBrush brush = new SolidColorBrush( ViewConverter.ToColor(color, ruleno) );
			
			// In case of Line, opacity = 50 it's.
			if (IntelligentSettingToolValue.DrawMode.Line == drawMode) {
				brush.Opacity = RULE_REGION_SHAPE_STROKE_OPACITY;
				shape.Stroke = brush;
				
				//Line thickness
				shape.StrokeThickness = RULE_REGION_SHAPE_STROKE_THICKNESS;
				shape.StrokeMiterLimit = RULE_REGION_SHAPE_STROKE_MITER_LIMIT;
				return;
			}
			
			// In case of polygon, opacity = 30 it's.
			brush.Opacity = RULE_REGION_SHAPE_FILL_OPACITY;
			shape.Stroke = brush;
			shape.Fill = brush;
		}
		
		// When event click the option button.
		private void OptionButton_Click(object sender, RoutedEventArgs e) {
			if (OptionButton_ClickEventHandler != null) {
				OptionButton_ClickEventHandler.Invoke(sender, e);
			}
		}
		
		/// <summary>
		/// Public static and writable, so a change affects every instance. VIEWER_REC_* is the
		/// small viewer size, doubled for the large one, and the vertex counts bound both drawn and
		/// loaded shapes.
		/// </summary>
		public static int DISPLAY_XMIN = 0;
		public static int DISPLAY_YMIN = 0;
		public static int VIEWER_REC_XSIZE = 480;
		public static int VIEWER_REC_YSIZE = 270;
		public static int MAX_VERTEX_COUNT = 32;
		public static int MIN_VERTEX_COUNT = 3;
		public static int MIN_LINE_POINT_COUNT = 2;
		
		/// <summary>
		/// Static drawing state shared by all instances: the handler counter, the thumb table, the
		/// vertex thumbs and the rubber-band segment. pointCollection and previousThumb, by
		/// contrast, belong to each instance.
		/// </summary>
		private static int PointHandlerCounter = 0;
		private static Hashtable pointCount = new Hashtable();
		private static List<IntelligentThumb> pointThumbCollection = new List<IntelligentThumb>();
		private static LineGeometry previousLineGeometry = null;
		
		// Camera information keys for the video control.
		public static string[] CameraInfoParametersForVideoControl = new string[]
		{
			"s.control",
			"c.1.view.restriction",
			"c.1.pan.limit.min",
			"c.1.pan.limit.max",
			"c.1.pan.min",
			"c.1.pan.max",
			"c.1.pan",
			"c.1.tilt.limit.min",
			"c.1.tilt.limit.max",
			"c.1.tilt.min",
			"c.1.tilt.max",
			"c.1.tilt",
			"c.1.zoom.limit.min",
			"c.1.zoom.limit.max",
			"c.1.zoom.min",
			"c.1.zoom.max",
			"c.1.zoom",
			"w.{0}.pan.limit.min",
			"w.{0}.tilt.limit.min"
		};
		
		// Camera information value types for the video control.
		public static Type[] CameraInfoParametersTypeForVideoControl = new Type[]
		{
			typeof(string),
			typeof(bool),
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
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int),
			typeof(int)
		};
		
		// Index of each camera information key.
		public enum CameraInfoParameterForVideoControl : int
		{
			/// <summary>
			/// Each value is an index: entry n of CameraInfoParametersForVideoControl and of
			/// CameraInfoParametersTypeForVideoControl belongs to the member with value n, so all
			/// three have to change together. ControlRight expects a string and ViewRestriction a
			/// bool; every other entry is an int.
			/// </summary>
			ControlRight = 0,
			ViewRestriction = 1,
			PanLimitMin = 2,
			PanLimitMax = 3,
			PanControlLimitMin = 4,
			PanControlLimitMax = 5,
			Pan = 6,
			TiltLimitMin = 7,
			TiltLimitMax = 8,
			TiltControlLimitMin = 9,
			TiltControlLimitMax = 10,
			Tilt = 11,
			ZoomLimitMin = 12,
			ZoomLimitMax = 13,
			ZoomControlLimitMin = 14,
			ZoomControlLimitMax = 15,
			Zoom = 16,
			DigitalPTZPanLimitMin = 17,
			DigitalPTZTiltLimitMin = 18,
		}
	}
}
