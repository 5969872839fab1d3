using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Selnevel.AdminTool.AdminViewer
{
	/// <summary>
	/// Keeps any child whose Uid is "TopMost" last in the collection, so it draws above its
	/// siblings.
	/// </summary>
	public class GridBase : Grid
	{
		private bool arranging;

		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			if (base.Children != null && !arranging)
			{
				arranging = true;
				try
				{
				for (int i = 0; i < base.Children.Count; i++)
				{
					FrameworkElement element = base.Children[i] as FrameworkElement;
					// Moving an element to the end shifts later children down one slot, so the
					// loop may see some twice; the guard keeps these moves from re-entering here.
					if (element != null && element.Uid == "TopMost" && i != base.Children.Count - 1)
					{
						base.Children.RemoveAt(i);
						base.Children.Add(element);
					}
				}
				}
				finally
				{
					arranging = false;
				}
			}
			base.OnVisualChildrenChanged(visualAdded, visualRemoved);
		}
	}
}
