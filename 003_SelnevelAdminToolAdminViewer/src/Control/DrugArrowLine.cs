/*
 * Draws a two-layer arrow line: a thick black arrow with a thinner blue arrow stacked over it,
 * both following the grid's own visibility. SetArrowValue places both lines between the same two
 * points and pulls the blue tip back so the black one shows around it.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Selnevel.AdminTool.AdminViewer.Control
{
	public class DrugArrowLine : Grid
	{
		private ArrowLine arrowBottom;
		private ArrowLine arrowTop;


		public DrugArrowLine()
		{
			// Both arrows start collapsed and stay hidden until the grid's visibility changes;
			// arrowTop is added after arrowBottom, so it is drawn over it.
			arrowBottom = new ArrowLine()
			{
				Stroke = VideoControl.COLOR_BLACK,
				Fill = VideoControl.COLOR_BLACK,
				StrokeThickness = 4.0,
				Visibility = Visibility.Collapsed
			};
			arrowTop = new ArrowLine()
			{
				Stroke = VideoControl.COLOR_BLUE,
				Fill = VideoControl.COLOR_BLUE,
				StrokeThickness = 2.0,
				Visibility = Visibility.Collapsed
			};

			Children.Add(arrowBottom);
			Children.Add(arrowTop);

			this.IsVisibleChanged += DrugArrow_IsVisibleChanged;
		}


		private void DrugArrow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Copies the grid's Visibility into both child arrows.
			arrowBottom.Visibility = this.Visibility;
			arrowTop.Visibility = this.Visibility;
		}


		public void SetArrowValue(Point startPoint, Point endPoint)
		{
			arrowBottom.X1 = startPoint.X;
			arrowBottom.Y1 = startPoint.Y;
			arrowBottom.X2 = endPoint.X;
			arrowBottom.Y2 = endPoint.Y;

			var diffX = (endPoint.X - startPoint.X);
			var diffY = (endPoint.Y - startPoint.Y);
			// Shortens the blue line by 2 units so the black tip stays visible; for (0,0) to
			// (10,0) the length is 10, rate is 0.8 and the blue line ends at (8,0). Lines of
			// length 2 or less, including zero length (2/0 gives infinity), clamp rate to 0.
			var rate = Math.Max(0.0, (1.0 - 2.0 / Math.Sqrt((diffX * diffX) + (diffY * diffY))));
			arrowTop.X1 = startPoint.X;
			arrowTop.Y1 = startPoint.Y;
			arrowTop.X2 = startPoint.X + diffX * rate;
			arrowTop.Y2 = startPoint.Y + diffY * rate;
		}
	}


}
