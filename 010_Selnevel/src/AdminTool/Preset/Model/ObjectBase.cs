/*
 * Abstract base class whose derived classes all share one static Destination value.
 */
using static Selnevel.Common.NetWork.ConnectionData;

namespace Selnevel.AdminTool.Preset.Model
{
    public abstract class ObjectBase
    {
        public static Destination ModelDestination { get; set; }

        /// <summary>
        /// Protected, so only derived classes can construct instances.
        /// </summary>
        protected ObjectBase()
        {
        }
    }
}
