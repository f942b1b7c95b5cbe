using System;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// A moment of the game clock in ticks. A day is 24000 ticks, an hour 1000, and tick 0 is
    /// 6:00 in the morning (TimeController counts day, evening, night and morning from there).
    /// </summary>
    public struct TimeDate
    {
        private const uint TicksPerDay = 24000u;
        private const uint TicksPerHour = 1000u;
        private const int FirstHour = 6;

        private readonly uint _ticks;

        public TimeDate(uint ticks)
        {
            _ticks = ticks;
        }

        /// <summary>
        /// The time of day h:m:s on the first day.
        /// </summary>
        public TimeDate(int hours, int minutes, int seconds)
        {
            int hoursFromStart = ((hours - FirstHour) % 24 + 24) % 24;
            _ticks = (uint)(hoursFromStart * TicksPerHour + (minutes * 60 + seconds) * TicksPerHour / 3600);
        }

        public uint Ticks
        {
            get { return _ticks; }
        }

        /// <summary>
        /// The time of day alone (the date dropped).
        /// </summary>
        public TimeDate ToTime()
        {
            return new TimeDate(_ticks % TicksPerDay);
        }

        /// <summary>
        /// The part of the day passed since tick 0, from 0 to 1.
        /// </summary>
        public float Normalized
        {
            get { return (float)(_ticks % TicksPerDay) / TicksPerDay; }
        }

        public string ToString(string format)
        {
            return DateTime.MinValue.AddHours(FirstHour).AddSeconds(_ticks * 3600.0 / TicksPerHour).ToString(format);
        }

        public override string ToString()
        {
            return ToString("d HH:mm:ss");
        }

        #region Operators

        public static bool operator ==(TimeDate a, TimeDate b)
        {
            return a._ticks == b._ticks;
        }

        public static bool operator !=(TimeDate a, TimeDate b)
        {
            return a._ticks != b._ticks;
        }

        public static bool operator <(TimeDate a, TimeDate b)
        {
            return a._ticks < b._ticks;
        }

        public static bool operator >(TimeDate a, TimeDate b)
        {
            return a._ticks > b._ticks;
        }

        public static bool operator <=(TimeDate a, TimeDate b)
        {
            return a._ticks <= b._ticks;
        }

        public static bool operator >=(TimeDate a, TimeDate b)
        {
            return a._ticks >= b._ticks;
        }

        #endregion

        public override bool Equals(object obj)
        {
            return obj is TimeDate && this == (TimeDate)obj;
        }

        public override int GetHashCode()
        {
            return _ticks.GetHashCode();
        }
    }
}
