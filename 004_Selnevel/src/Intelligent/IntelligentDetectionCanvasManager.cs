/*
 * Manages the children of one WPF Canvas: adding and removing elements, moving one to the top,
 * tracking a single resize adorner, and wiring mouse handlers to one shape at a time. Each public
 * method takes the same lock and, when it changes the canvas, calls UpdateLayout. The five shape
 * events are copied onto a shape only when AddCtrlEventHandler runs, and RemoveCtrlEventHandler
 * must undo that before another shape can be wired.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;

namespace Selnevel.Intelligent {
    /// <summary>
    /// This class manages the shapes drawn in the canvas.
    /// </summary>
    public class IntelligentDetectionCanvasManager
    {
        private Canvas _canvas;
        public UIElement ResizeAdorner { get; private set; }
        /// <summary>
        /// Shared by every public method, so calls on one instance never overlap; removeAdorner
        /// relies on its caller holding it.
        /// </summary>
        private object lockObject;

        public IntelligentDetectionCanvasManager(Canvas canvas)
        {
            _canvas = canvas;
            lockObject = new object();
        }

        /// <summary>
        /// Delegates are immutable, so a shape gets only the handlers subscribed here before
        /// AddCtrlEventHandler runs; later subscriptions do not reach that shape.
        /// </summary>
        public event MouseButtonEventHandler OnShapeDownEventHandler;

        public event MouseEventHandler OnShapeMoveEventHandler;

        public event MouseButtonEventHandler OnShapeUpEventHandler;

        public event MouseEventHandler OnShapeEnterEventHandler;

        public event MouseEventHandler OnShapeLeaveEventHandler;

        /// <summary>
        /// The single shape currently wired to the events above, or null when none is.
        /// </summary>
        private Shape eventShape = null;

        /// <summary>
        /// Removing and re-adding puts the target last in Children, which draws it above siblings
        /// that share its ZIndex. An element not on the canvas is left out, but layout is still
        /// refreshed.
        /// </summary>
        public void BringToTop(UIElement target)
        {
            lock (lockObject)
            {
                if (_canvas.Children.Contains(target))
                {
                    _canvas.Children.Remove(target);
                    _canvas.Children.Add(target);
                }
                _canvas.UpdateLayout();
            }
        }

        public void AddChild(UIElement element)
        {
            lock (lockObject)
            {
                if(null == element){
                    return;
                }
                _canvas.Children.Add(element);
                _canvas.UpdateLayout();
            }
        }

        //Remove all drawn shapes in the canvas
        public void RemoveAllChildren()
        {
            lock (lockObject)
            {
                if (null == _canvas) return;
                var count = _canvas.Children.Count;
                // Walks backward so RemoveAt does not shift the indices still to be visited, and
                // stops above index 4, so the first four children are kept. For example, with 7
                // children it checks indices 6, 5 and 4; with 4 or fewer it checks none.
                for (int i = count; i > 4; i--)
                {
                    var element = _canvas.Children[i-1];
                    if (element is Rectangle || element is Polygon || element is Polyline || element is global::System.Windows.Controls.Image)
                    {
                        _canvas.Children.RemoveAt(i-1);
                    }
                }
                _canvas.UpdateLayout();
            }
        }

        public void RemoveAdorner()
        {
            lock (lockObject)
            {
                try
                {
                    // Any exception while removing is swallowed, so callers get no error.
                    this.removeAdorner();
                }
                catch (Exception)
                {
                }
            }
        }

        public void RemoveElements(IEnumerator enumerator)
        {
            lock (lockObject)
            {
                while (enumerator.MoveNext())
                {
                    // Each item is cast to UIElement, so an item of another type throws
                    // InvalidCastException.
                    _canvas.Children.Remove((UIElement)enumerator.Current);
                }
                _canvas.UpdateLayout();
            }
        }

        public void RemoveElement(UIElement element)
        {
            lock (lockObject)
            {
                _canvas.Children.Remove(element);
                _canvas.UpdateLayout();
            }
        }


        //Remove the adorner shown near the selected shape
        private void removeAdorner()
        {
            // If the tracked adorner is no longer among the children, nothing happens and
            // ResizeAdorner keeps its value.
            if (null != ResizeAdorner && _canvas.Children.Contains(ResizeAdorner))
            {
                var adorner = ResizeAdorner as IntelligentAdorner;
                if (null != adorner)
                {
                    adorner.RemoveEventHandler();
                }
                _canvas.Children.Remove(ResizeAdorner);
                ResizeAdorner = null;
                _canvas.UpdateLayout();
            }
        }

        public void AddAdorner(UIElement newAdorner)
        {
            lock (lockObject)
            {
                try
                {
                    // Only newAdorner itself is taken out here, so adding one that is already
                    // present moves it to the end; a different earlier adorner stays in Children.
                    if (_canvas.Children.Contains(newAdorner))
                    {
                        _canvas.Children.Remove(newAdorner);
                        ResizeAdorner = null;
                        _canvas.UpdateLayout();
                    }
                    _canvas.Children.Add(newAdorner);
                    ResizeAdorner = newAdorner;
                    _canvas.UpdateLayout();
                }
                catch (Exception)
                {                   
                }
            }
        }

        public void AddCtrlEventHandler(Shape shape)
        {
            lock (lockObject)
            {
                // A second shape is ignored until RemoveCtrlEventHandler clears eventShape.
                if (null != eventShape || null == shape) return;
                eventShape = shape;
                eventShape.PreviewMouseLeftButtonDown += OnShapeDownEventHandler;
                eventShape.PreviewMouseMove += OnShapeMoveEventHandler;
                eventShape.PreviewMouseLeftButtonUp += OnShapeUpEventHandler;
                eventShape.MouseEnter += OnShapeEnterEventHandler;
                eventShape.MouseLeave += OnShapeLeaveEventHandler;
            }
        }

        public void RemoveCtrlEventHandler()
        {
            lock (lockObject)
            {
                if (null == eventShape) return;
                eventShape.PreviewMouseLeftButtonDown -= OnShapeDownEventHandler;
                eventShape.PreviewMouseMove -= OnShapeMoveEventHandler;
                eventShape.PreviewMouseLeftButtonUp -= OnShapeUpEventHandler;
                eventShape.MouseEnter -= OnShapeEnterEventHandler;
                eventShape.MouseLeave -= OnShapeLeaveEventHandler;
                // Clearing this lets AddCtrlEventHandler wire a new shape.
                eventShape = null;
            }
        }
    }

}
