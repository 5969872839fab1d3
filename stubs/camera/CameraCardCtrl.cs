// Stand-in camera (see StandInCamera.cs): the SD card state (cgi-bin/cardctrl?i=1) that the viewer (003)
// reads after a recording stops. Replies one "name value" line per card item the camera holds, such as
// "sdst 1" (state), "sdac 0" (operation), "sdmi 00000" and "sddr 00000" (one digit per directory),
// "sdcc" and "sduc" (capacity and used).
using System.Collections.Generic;
using System.Text;

namespace Selnevel.Stubs.Camera
{
    public partial class StandInCamera
    {
        private readonly Dictionary<string, string> cardItems = new Dictionary<string, string>();

        /// <summary>Sets an SD card item, such as "sdst" to "1".</summary>
        public void SetCardItem(string item, string value)
        {
            lock (this.cardItems)
            {
                this.cardItems[item] = value;
            }
        }

        private void AddPathsCardCtrl()
        {
            this.Handle("cgi-bin/cardctrl", context =>
            {
                StringBuilder reply = new StringBuilder();
                lock (this.cardItems)
                {
                    foreach (KeyValuePair<string, string> item in this.cardItems)
                    {
                        reply.Append(item.Key + " " + item.Value + "\n");
                    }
                }
                Reply(context, reply.ToString());
            });
        }
    }
}
