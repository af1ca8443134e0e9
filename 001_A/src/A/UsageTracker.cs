/*
 * Counts program usage (runs, distinct days and an extra counter) together with first and last use
 * dates, stored through Storage as a fixed 28-byte record. Accessors load lazily on first use, and
 * each setter, RegisterUse, Undo and Reset saves immediately. RegisterUse records which counters
 * it bumped in RunCounted and DayCounted so Undo can take them back. When Storage.XX is true, a
 * stored date later than now counts as clock tampering: Exhaust then sets the counters to 32767
 * and the first use date to MinDate, and the verdict is cached in ClockState.
 */
using System;

namespace A
{
    internal class UsageTracker
    {
        private int daysUsed;
        private int runCount;
        private int extraCount;
        private DateTime firstUseDate = DateTime.Now;
        private DateTime lastUseDate = MinDate;
        internal RW Storage;
        private bool loaded;
        internal bool DayCounted;
        internal bool RunCounted;
        /// <summary>
        /// -1 means not yet checked, 0 no tampering and 1 tampering; IsClockTampered computes it
        /// only while it is -1.
        /// </summary>
        internal int ClockState = -1;

        public UsageTracker(RW storage)
        {
            this.Storage = storage;
        }

        static DateTime MinDate = new DateTime(1900, 1, 1);

        private void EnsureLoaded() {
            if (!this.loaded) {
                this.Load();
                this.loaded = true;
            }
        }

        internal DateTime FirstUseDate {
            get {
                this.EnsureLoaded();
                return this.firstUseDate;
            }
        }

        internal DateTime LastUseDate {
            get {
                this.EnsureLoaded();
                return this.lastUseDate;
            }
        }

        internal int DaysUsed {
            get {
                this.EnsureLoaded();
                return this.daysUsed;
            }
            set {
                this.EnsureLoaded();
                this.daysUsed = value;
                this.Save();
            }
        }

        internal int RunCount {
            get {
                this.EnsureLoaded();
                return this.runCount;
            }
            set {
                this.EnsureLoaded();
                this.runCount = value;
                this.Save();
            }
        }

        internal int DaysSinceFirstUse {
            get {
                this.EnsureLoaded();
                // Counts calendar days inclusively: first use today gives 1 and yesterday gives 2.
                // A first use date in the future or more than 32767 days back gives 32767.
                TimeSpan elapsed = DateTime.Now.Date - this.FirstUseDate.Date;
                int days = 0;
                if (elapsed.Days < 0 || elapsed.Days > 32767) {
                    days = 32767;
                }
                else {
                    days = elapsed.Days + 1;
                }
                return days;
            }
            set {
                this.EnsureLoaded();
                // Setting 0 puts first use at now, so the getter then reads 1.
                this.firstUseDate = DateTime.Now.AddDays((double)(-value));
                this.Save();
            }
        }

        internal int ExtraCount {
            get {
                this.EnsureLoaded();
                return this.extraCount;
            }
            set {
                this.EnsureLoaded();
                this.extraCount = value;
                this.Save();
            }
        }

        public void Reset() {
            this.firstUseDate = DateTime.Now;
            this.lastUseDate = MinDate;
            this.daysUsed = 0;
            this.runCount = 0;
            this.extraCount = 0;
            this.Save();
        }

        internal virtual bool Save() {
            byte[] data = this.Serialize();
            if (data != null) {
                this.Storage.VE(data);
            }
            return false;
        }

        private void Exhaust() {
            this.runCount = 32767;
            this.daysUsed = 32767;
            this.extraCount = 32767;
            this.firstUseDate = MinDate;
        }

        internal virtual void Load() {
            // Set before reading so the IsClockTampered check below, which reaches EnsureLoaded,
            // does not start a second Load.
            this.loaded = true;
            byte[] data = null;
            try {
                data = this.Storage.QE();
            } catch {
                // A failing read leaves every counter at its maximum before the exception
                // propagates.
                this.Exhaust();
                throw;
            }
            if (data != null) {
                this.Deserialize(data);
            }
            else {
                // With no stored record yet, the current field values are written as the first
                // record.
                this.Save();
            }
            if (this.IsClockTampered) {
                this.Exhaust();
            }
        }

        internal void Undo() {
            if (this.DayCounted) {
                this.DayCounted = false;
                this.daysUsed--;
                // Moving the last use date before the first use date makes the next RegisterUse
                // see a different date and count the day again.
                this.lastUseDate = this.firstUseDate.AddDays(-1d);
            }
            if (this.RunCounted) {
                this.RunCounted = false;
                this.runCount--;
            }
            this.Save();
        }

        internal void RegisterUse() {
            if (!this.IsClockTampered) {
                DateTime now = DateTime.Now;
                // Counters stop at 32767; at the cap, this call does not set the flag, so Undo has
                // nothing of it to take back.
                if (this.runCount < 32767) {
                    this.runCount++;
                    this.RunCounted = true;
                }
                // A day counts only when today's date differs from the last use date, so many runs
                // on one day add one day. lastUseDate still moves to now at the cap.
                if (now.Date != this.lastUseDate.Date) {
                    if (this.daysUsed < 32767) {
                        this.DayCounted = true;
                        this.daysUsed++;
                    }
                    this.lastUseDate = now;
                }
                this.Save();
            }
        }

        internal bool IsClockTampered {
            get {
                if (this.ClockState == -1) {
                    this.ClockState = ((!this.DetectClockTampering()) ? 0 : 1);
                }
                return this.ClockState == 1;
            }
        }

        internal bool DetectClockTampering() {
            this.EnsureLoaded();
            // Without Storage.XX, no tampering is ever reported.
            if (!this.Storage.XX) {
                return false;
            }
            DateTime now = DateTime.Now;
            if (this.firstUseDate > now || this.lastUseDate > now) {
                return true;
            }
            return false;
        }

        private byte[] Serialize() {
            // Layout: first and last use as 8-byte FILETIME values at offsets 0 and 8, then
            // daysUsed, runCount and extraCount as 4-byte ints at 16, 20 and 24, all in
            // BitConverter's machine byte order. Deserialize reads the same offsets.
            byte[] data = new byte[28];
            int offset = 0;
            BitConverter.GetBytes(this.firstUseDate.ToFileTime()).CopyTo((Array)data, offset);
            offset += 8;
            BitConverter.GetBytes(this.lastUseDate.ToFileTime()).CopyTo((Array)data, offset);
            offset += 8;
            BitConverter.GetBytes(this.daysUsed).CopyTo((Array)data, offset);
            offset += 4;
            BitConverter.GetBytes(this.runCount).CopyTo((Array)data, offset);
            offset += 4;
            BitConverter.GetBytes(this.extraCount).CopyTo((Array)data, offset);
            offset += 4;
            return data;
        }

        private void Deserialize(byte[] data) {
            int offset = 0;
            // Data shorter than 28 bytes makes BitConverter throw.
            long value = BitConverter.ToInt64(data, offset);
            this.firstUseDate = DateTime.FromFileTime(value);
            offset += 8;
            value = BitConverter.ToInt64(data, offset);
            this.lastUseDate = DateTime.FromFileTime(value);
            offset += 8;
            this.daysUsed = BitConverter.ToInt32(data, offset);
            offset += 4;
            this.runCount = BitConverter.ToInt32(data, offset);
            offset += 4;
            this.extraCount = BitConverter.ToInt32(data, offset);
            offset += 4;
        }
    }
}
