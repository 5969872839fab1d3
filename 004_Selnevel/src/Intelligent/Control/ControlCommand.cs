/*
 * Bundles an EventHandler delegate with an EventArgs instance in one object; the constructor
 * stores both as given, and both stay settable afterward.
 */
using System;
using System.Windows;

namespace Selnevel.Intelligent.Control
{
    /// <summary>コントロールの予約コマンド</summary>
    public class ControlCommand
    {
        /// <summary>予約イベント</summary>
        public EventHandler eventHandler { get; set; }
        /// <summary>イベントデータ</summary>
        public EventArgs eventArgs { get; set; }
        /// <summary>コンストラクタ</summary>
        public ControlCommand(EventHandler eventHandler, EventArgs eventArgs)
        {
            this.eventHandler = eventHandler;
            this.eventArgs = eventArgs;
        }
    }
}
