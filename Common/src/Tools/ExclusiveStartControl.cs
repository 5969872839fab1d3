using System;
using System.Threading;

namespace Selnevel.Common.Tools
{
    /// <summary>
    /// One instance per PC of a tool group, held by a named lock. The frame asks whether a group
    /// is free before it opens a tool of that group.
    /// </summary>
    public class ExclusiveStartControl
    {
        /// <summary>Lock groups; the names the programs use for one group share its value.</summary>
        public enum AdminToolsNames
        {
            AdminTool = 0,
            Log = 1,
            LogController = Log,
            Record = 2,
            RecUtility = Record,
            AdminViewerOpenRecord = Record,
        }

        private Mutex mutex;

        public ExclusiveStartControl()
        {
        }

        /// <summary>Takes the lock of the admin tool group; true when it was free.</summary>
        public bool Start()
        {
            return Start(AdminToolsNames.AdminTool);
        }

        /// <summary>Takes the lock of a group; true when it was free. It is held until <see cref="End"/>.</summary>
        public bool Start(AdminToolsNames name)
        {
            End();
            Mutex candidate = new Mutex(false, GetMutexName(name));
            if (TryTake(candidate))
            {
                mutex = candidate;
                return true;
            }
            candidate.Close();
            return false;
        }

        /// <summary>Gives the lock back.</summary>
        public void End()
        {
            if (mutex != null)
            {
                try
                {
                    mutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                }
                mutex.Close();
                mutex = null;
            }
        }

        /// <summary>True when no one holds the group's lock (it is taken and given back at once).</summary>
        public bool CheckConflict(AdminToolsNames name)
        {
            using (Mutex probe = new Mutex(false, GetMutexName(name)))
            {
                if (!TryTake(probe))
                {
                    return false;
                }
                probe.ReleaseMutex();
                return true;
            }
        }

        private static bool TryTake(Mutex m)
        {
            try
            {
                return m.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                // The last holder ended without giving it back; the lock is now ours.
                return true;
            }
        }

        private static string GetMutexName(AdminToolsNames name)
        {
            return "Selnevel.VBAdminTools.ExclusiveStart." + (int)name;
        }
    }
}
