/*
 * Event data carrying an optional error and a DW info value, plus start and end times that only
 * code inside the assembly can set. Only info and error have public getters.
 */
using System;

namespace A
{
    internal class LicenseEventArgs : EventArgs
    {
        internal Exception error;
        internal DW info;
        internal System.DateTime startTime;
        internal System.DateTime endTime;

        internal LicenseEventArgs()
        {
        }

        public DW Info
        {
            get
            {
                return this.info;
            }
        }

        public Exception Error
        {
            get
            {
                return this.error;
            }
        }
    }
}
