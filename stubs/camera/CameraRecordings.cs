// Stand-in camera (see StandInCamera.cs): the recordings on the SD card that the recorded-video
// utility (011) lists, fetches and deletes, and the recording memory it locks.
//   -wvdata-01-/exfilelist.cgi?type=E|M|O|T|U&start=yyyyMMddHHmmss&end=…   ids of that type in the range, a line each
//   -wvdata-01-/exfiledata.cgi?id=…[&codec=jpeg|h264]   the file (404 unknown, 415 when of another codec)
//   -wvdata-01-/exfiledelete.cgi?id=…[&id=…] or ?type=&start=&end=   deletes them
//   -wvhttp-01-/exmem.cgi?s=<session>&cmd=lock|unlock|ack|get&id=…|delete&start=&end=
//     stream recordings (type "S") in the recording memory; lock is refused with 503 while another open
//     session holds it, and so is delete
// The camera's clock offset to GMT is the information item "s.gmtoffset" (SetInfo).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace Selnevel.Stubs.Camera
{
    public partial class StandInCamera
    {
        private class Recording
        {
            public string Id, Type, Codec;
            public DateTime Time;
            public byte[] Data;
        }

        private readonly List<Recording> recordings = new List<Recording>();
        private string memoryLockHolder;

        /// <summary>Stores a recording: type "E", "M", "O", "T", "U" (files) or "S" (recording memory).</summary>
        public void AddRecording(string type, string id, DateTime time, string codec, byte[] data)
        {
            lock (this.recordings)
            {
                this.recordings.Add(new Recording { Id = id, Type = type, Time = time, Codec = codec, Data = data });
            }
        }

        /// <summary>Whether the camera still holds a recording.</summary>
        public bool HasRecording(string id)
        {
            lock (this.recordings)
            {
                return this.recordings.Exists(r => r.Id == id);
            }
        }

        private void AddPathsRecordings()
        {
            this.Handle("-wvdata-01-/exfilelist.cgi", context =>
            {
                StringBuilder reply = new StringBuilder();
                lock (this.recordings)
                {
                    foreach (Recording recording in this.recordings.FindAll(this.InRange(context, Query(context)["type"])))
                    {
                        reply.Append(recording.Id + "\n");
                    }
                }
                Reply(context, reply.ToString());
            });
            this.Handle("-wvdata-01-/exfiledata.cgi", context => this.SendRecording(context, Query(context)["codec"], false));
            this.Handle("-wvdata-01-/exfiledelete.cgi", context =>
            {
                string[] ids = Query(context).GetValues("id");
                lock (this.recordings)
                {
                    this.recordings.RemoveAll(ids != null
                        ? (Predicate<Recording>)(r => r.Type != "S" && Array.IndexOf(ids, r.Id) >= 0)
                        : this.InRange(context, Query(context)["type"]));
                }
                Reply(context, string.Empty);
            });
            this.Handle(WVHTTP + "exmem.cgi", this.RecordingMemory);
        }

        private Predicate<Recording> InRange(HttpListenerContext context, string type)
        {
            DateTime start = DateTime.ParseExact(Query(context)["start"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            DateTime end = DateTime.ParseExact(Query(context)["end"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            return r => r.Type == type && r.Time >= start && r.Time <= end;
        }

        private void SendRecording(HttpListenerContext context, string codec, bool isMemory)
        {
            Recording recording;
            lock (this.recordings)
            {
                recording = this.recordings.Find(r => r.Id == Query(context)["id"] && (r.Type == "S") == isMemory);
            }
            if (recording == null)
            {
                Fail(context, 404);
            }
            else if (codec != null && codec != recording.Codec)
            {
                Fail(context, 415);
            }
            else
            {
                Reply(context, recording.Data, "application/octet-stream");
            }
        }

        private void RecordingMemory(HttpListenerContext context)
        {
            string session = this.GetSession(context);
            if (session == null)
            {
                return;
            }
            string command = Query(context)["cmd"];
            if (command == "get")
            {
                this.SendRecording(context, null, true);
                return;
            }
            lock (this.info)
            {
                // a lock ends with its session
                bool isHeldByOther = this.memoryLockHolder != null && this.memoryLockHolder != session
                    && this.sessions.ContainsKey(this.memoryLockHolder);
                if (isHeldByOther && (command == "lock" || command == "delete"))
                {
                    Fail(context, 503);
                    return;
                }
                if (command == "lock")
                {
                    this.memoryLockHolder = session;
                }
                else if (command == "unlock" && this.memoryLockHolder == session)
                {
                    this.memoryLockHolder = null;
                }
            }
            if (command == "delete")
            {
                lock (this.recordings)
                {
                    this.recordings.RemoveAll(this.InRange(context, "S"));
                }
            }
            Reply(context, string.Empty);
        }
    }
}
