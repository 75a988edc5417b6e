/*
 * Holds one process-wide result of a repair: whether it succeeded, an error code, a message and
 * the device state recorded before the repair.
 */
using ReiBoot.Enum;
using System;

namespace ReiBoot.Manager
{
    internal class RepairResultMgr
    {
        private static object _lock = new object();
        private static RepairResultMgr _instance;
        public static RepairResultMgr Instance
        {
            get
            {
                // The unlocked null test skips locking once the instance exists. The second test
                // inside the lock keeps two threads that both saw null from each creating an
                // instance.
                if (null == _instance)
                {
                    lock (_lock)
                    {
                        if (null == _instance)
                        {
                            _instance = new RepairResultMgr();
                        }
                    }
                }
                return RepairResultMgr._instance;
            }
        }
        private RepairResultMgr()
        {
        }

        public DeviceState DeviceStateBefoneRepair
        {
            get;
            set;
        }
        public Boolean IsSuccessed
        {
            get;
            set;
        }
        public Int32 ErrorCode
        {
            get;
            set;
        }
        public String Message
        {
            get;
            set;
        }
    }
}
