// Stand-in camera (see StandInCamera.cs): the trial detection of the intelligent tool (004),
// -wvhttp-01-/pseudo.cgi?s=<session>&type=va&mode=2|4&vi09=<rule type>&vi32=x:y,x:y…&vi..=…
// mode 2 starts a trial of the rule given in the vi items for the session, mode 4 ends it. The reply is
// the result: 100 done, 200 a parameter the camera does not take.
using System.Collections.Generic;
using System.Net;

namespace Selnevel.Stubs.Camera
{
    public partial class StandInCamera
    {
        /// <summary>Trial detections running: session → the rule's vi items.</summary>
        private readonly Dictionary<string, Dictionary<string, string>> pseudoRules = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The rule items of the trial detection running for a session (null when none runs).</summary>
        public Dictionary<string, string> GetPseudoRule(string session)
        {
            lock (this.pseudoRules)
            {
                Dictionary<string, string> rule;
                return this.pseudoRules.TryGetValue(session, out rule) ? new Dictionary<string, string>(rule) : null;
            }
        }

        private void AddPathsPseudo()
        {
            this.Handle(WVHTTP + "pseudo.cgi", this.Pseudo);
        }

        private void Pseudo(HttpListenerContext context)
        {
            string session = this.GetSession(context);
            if (session == null)
            {
                return;
            }
            var query = Query(context);
            var rule = new Dictionary<string, string>();
            bool isValid = query["type"] == "va";
            foreach (string item in query.AllKeys)
            {
                if ((item != null) && item.StartsWith("vi"))
                {
                    rule[item] = query[item];
                    int number;
                    isValid &= (item == "vi32") ? IsPolygon(query[item]) : int.TryParse(query[item], out number) && (number >= 0);
                }
            }
            lock (this.pseudoRules)
            {
                if (isValid && (query["mode"] == "2"))
                {
                    this.pseudoRules[session] = rule;
                }
                else if (isValid && (query["mode"] == "4"))
                {
                    this.pseudoRules.Remove(session);
                }
                else
                {
                    isValid = false;
                }
            }
            Reply(context, (isValid ? "100" : "200") + "\n");
        }

        /// <summary>Empty, or "x:y" block points joined by commas.</summary>
        private static bool IsPolygon(string points)
        {
            if (string.IsNullOrEmpty(points))
            {
                return true;
            }
            foreach (string point in points.Split(','))
            {
                string[] xy = point.Split(':');
                byte value;
                if ((xy.Length != 2) || !byte.TryParse(xy[0], out value) || !byte.TryParse(xy[1], out value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
