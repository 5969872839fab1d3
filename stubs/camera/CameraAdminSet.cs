// Stand-in camera (see StandInCamera.cs): the admin items (admin/adminset.cgi). One transaction may hold
// them open at a time; what it sets is kept apart until it saves, and dropped when it closes unsaved. A close
// from another transaction takes them over: it releases the holder's items.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Selnevel.Stubs.Camera
{
    public partial class StandInCamera
    {
        private readonly Dictionary<string, string> adminItems = new Dictionary<string, string> { { "ra15", "0" }, { "ra16", "0" } };
        private readonly Dictionary<string, string> adminPending = new Dictionary<string, string>();
        private string adminOwner;

        /// <summary>Reads a saved admin item (null if the camera has none).</summary>
        public string GetAdminItem(string item)
        {
            lock (this.adminItems)
            {
                string value;
                return this.adminItems.TryGetValue(item, out value) ? value : null;
            }
        }

        /// <summary>Sets a saved admin item, such as the model in "ra00".</summary>
        public void SetAdminItem(string item, string value)
        {
            lock (this.adminItems)
            {
                this.adminItems[item] = value;
            }
        }

        private void AddPathsAdminSet()
        {
            this.Handle("admin/adminset.cgi", this.AdminSet);
        }

        private void AdminSet(HttpListenerContext context)
        {
            var query = Query(context);
            string id = query["id"];
            string[] items = string.IsNullOrEmpty(query["el"]) ? new string[0] : query["el"].Split(',');
            bool isOwner;
            int returnCode = 0;
            StringBuilder values = new StringBuilder();
            lock (this.adminItems)
            {
                isOwner = (id != null) && (id == this.adminOwner);
                switch (query["em"])
                {
                    case "1":
                        if ((this.adminOwner != null) && !isOwner)
                        {
                            returnCode = 1;
                            break;
                        }
                        this.adminOwner = id;
                        this.adminPending.Clear();
                        break;
                    case "2":
                    case "6":
                        // An item asked without an index ("ea04") also answers its indexed items ("ea04-0", "ea04-1", ...).
                        Dictionary<string, string> current = new Dictionary<string, string>(this.adminItems);
                        if (isOwner)
                        {
                            foreach (KeyValuePair<string, string> pending in this.adminPending)
                            {
                                current[pending.Key] = pending.Value;
                            }
                        }
                        foreach (string item in items)
                        {
                            foreach (KeyValuePair<string, string> stored in current)
                            {
                                int index;
                                if ((stored.Key == item) || (!item.Contains("-") && stored.Key.StartsWith(item + "-") && int.TryParse(stored.Key.Substring(item.Length + 1), out index)))
                                {
                                    values.Append("Val" + stored.Key + "=" + (query["em"] == "2" ? WebUtility.UrlEncode(stored.Value) : string.Empty) + "\n");
                                }
                            }
                        }
                        break;
                    case "3":
                        if (!isOwner)
                        {
                            returnCode = 2;
                            break;
                        }
                        foreach (string item in items)
                        {
                            this.adminPending[item] = query[item] ?? string.Empty;
                        }
                        break;
                    case "4":
                        if (!isOwner)
                        {
                            returnCode = 2;
                            break;
                        }
                        foreach (KeyValuePair<string, string> pending in this.adminPending)
                        {
                            this.adminItems[pending.Key] = pending.Value;
                        }
                        this.adminPending.Clear();
                        break;
                    case "5":
                        if (this.adminOwner == null)
                        {
                            returnCode = 2;
                            break;
                        }
                        this.adminOwner = null;
                        this.adminPending.Clear();
                        break;
                    default:
                        Reply(context, "CommandResult=-1\n");
                        return;
                }
            }
            Reply(context, "CommandResult=0\nReturn=" + returnCode + "\nReboot=0\n" + values);
        }
    }
}
