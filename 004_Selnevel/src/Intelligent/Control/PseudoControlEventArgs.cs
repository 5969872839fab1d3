/*
 * Event data that passes a PseudoParameter object to handlers of a pseudo control request. The
 * constructor stores the given reference, a null one included, and handlers read or replace it
 * through PseudoParam.
 */
using System;
using Selnevel.Intelligent.NetWork;
using Selnevel.Intelligent.NetWork.WVHttp;

namespace Selnevel.Intelligent.Control
{
    public class PseudoControlEventArgs :EventArgs
    {
        /// <summary>
        /// インテリジェント固有の疑似制御のパラメータを設定するクラスのObject
        /// </summary>
        public PseudoParameter PseudoParam { get; set; }

        /// <summary>
        /// コンストラクタです
        /// </summary>
        /// <param name="pseudoParam">疑似制御のパラメータ</param>
        public PseudoControlEventArgs(PseudoParameter pseudoParam)
        {
            PseudoParam = pseudoParam;
        }
    }
}
