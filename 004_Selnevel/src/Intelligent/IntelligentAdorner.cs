/*
 * Abstract base for adorners drawn over an element. The constructor stores three drag handlers,
 * the viewer's size and visible horizontal range, and two correction delegates in fields that
 * subclasses read. Subclasses supply RemoveEventHandler, and this class itself never calls the
 * stored handlers or delegates.
 */
using System;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Selnevel.Intelligent
{
    /// <summary>
    /// Intelligent Ardorer
    /// </summary>
    /// <remarks>
    /// 各機能の修飾を担当されるクラスです。
    /// </remarks>
    public abstract class IntelligentAdorner : Adorner
    {
        /// <summary>
        /// These hold the handlers passed in by the caller for subclasses to attach to their drag
        /// events; each stays null if the caller passes null.
        /// </summary>
        protected DragStartedEventHandler dragStartedEventHandler = null;
        protected DragDeltaEventHandler dragDeltaEventHandler = null;
        protected DragCompletedEventHandler dragCompletedEventHandler = null;
        /// <summary>
        /// Maps a horizontal position to a corrected one; the next delegate takes no argument and
        /// returns a correction value.
        /// </summary>
        protected Func<double, double> correctHorizontalPosDelegate = null;
        protected Func<double> getCorrectValueForVGADelegate = null;

        /// <summary>
        /// 水平方向可視範囲の最小値
        /// </summary>
        protected double viewerXMin;

        /// <summary>
        /// 水平方向可視範囲の最大値
        /// </summary>
        protected double viewerXMax;

        /// <summary>
        /// ビューワー幅
        /// </summary>
        public double ViewerWidth
        {
            // The properties read and write the public fields below, so a change made through
            // either name is seen through the other.
            get { return this.viewerWidth; }
            set { this.viewerWidth = value; }
        }

        /// <summary>
        /// ビューワーの高さ
        /// </summary>
        public double ViewerHeight
        {
            get { return this.viewerHeight; }
            set { this.viewerHeight = value; }
        }

        /// <summary>
        /// ビューワー幅の値
        /// </summary>
        public double viewerWidth = 960;

        /// <summary>
        /// ビューワーの高さの値
        /// </summary>
        public double viewerHeight = 540;

        /// <summary>
        /// IntelligentAdornerの構築です。
        /// </summary>
        /// <param name="adornedElement">修飾要素</param>
        /// <param name="dragStarted">DragStarted処理</param>
        /// <param name="dragDelta">DragDelta処理</param>
        /// <param name="dragCompleted">DragCompleted処理</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="viewerXMin">水平方向可視範囲の最小値</param>
        /// <param name="viewerXMax">水平方向可視範囲の最大値</param>
        /// <param name="correctHorizontalPosDelegate">水平方向座標の補正処理</param>
        /// <param name="getCorrectValueForVGADelegate">VGAプレビュー時の補正値取得処理</param>
        public IntelligentAdorner(UIElement adornedElement,
            DragStartedEventHandler dragStarted,
            DragDeltaEventHandler dragDelta, DragCompletedEventHandler dragCompleted,
            double width, double height,
            double viewerXMin, double viewerXMax, Func<double, double> correctHorizontalPosDelegate, Func<double> getCorrectValueForVGADelegate)
            : base(adornedElement)
        {
            this.dragStartedEventHandler = dragStarted;
            this.dragCompletedEventHandler = dragCompleted;
            this.dragDeltaEventHandler = dragDelta;

            // The 960 and 540 field defaults are replaced here by the caller's width and height.
            this.viewerWidth = width;
            this.viewerHeight = height;
            this.viewerXMin = viewerXMin;
            this.viewerXMax = viewerXMax;
            this.correctHorizontalPosDelegate = correctHorizontalPosDelegate;
            this.getCorrectValueForVGADelegate = getCorrectValueForVGADelegate;
        }

        /// <summary>
        /// Has no body here, so every concrete subclass must implement it.
        /// </summary>
        public abstract void RemoveEventHandler();
    }
}
