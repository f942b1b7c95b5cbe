/*
 * Holds a start and stop TimeDate compared in one of two modes. A dated period compares full
 * ticks. A time-only period, when ignoreDate is set (the default), compares ToTime ticks alone,
 * and a start after stop marks a span that wraps through 24000 ticks. IsContains and InverseLerp
 * treat the wrap the same way, and the + operator merges two periods of one mode.
 */
using System;

namespace Assets.Scripts.Tools
{
    public struct TimeDatePeriod
    {
        private readonly bool _ignoreDate;
        private readonly TimeDate _start;
        private readonly TimeDate _stop;

        public TimeDatePeriod(TimeDate start, TimeDate stop, bool ignoreDate = true)
        {
            // Only dated periods must be ordered; in a time-only period a start after stop is the
            // wrapping case.
            if (!ignoreDate && start.Ticks > stop.Ticks)
            {
                throw new ArgumentException("Start is greater than stop");
            }
            _start = start;
            _stop = stop;
            _ignoreDate = ignoreDate;
        }

        public TimeDate Start
        {
            get
            {
                return _start;
            }
        }

        public TimeDate Stop
        {
            get
            {
                return _stop;
            }
        }

        public bool IsContains(TimeDate timeDate)
        {
            if (_ignoreDate)
            {
                var time = timeDate.ToTime();
                var start = Start.ToTime();
                var stop = Stop.ToTime();
                if (start > stop)
                {
                    // For a wrapped span with start 20000 and stop 4000, time 2000 or 22000 is
                    // inside and 10000 is not.
                    return (time <= stop) ||
                           (time >= start && time.Ticks <= 24000u);
                }
                
                return time >= start && time <= stop;
            }

            return timeDate >= Start && timeDate <= Stop;
        }

        public float InverseLerp(TimeDate dateTime)
        {
            uint start, stop, time;

            if (_ignoreDate)
            {
                start = Start.ToTime().Ticks;
                stop = Stop.ToTime().Ticks;
                time = dateTime.ToTime().Ticks;

                // Unwrap the span: start 20000, stop 4000 and time 2000 become 20000, 28000 and
                // 26000, so the result is 6000 / 8000 = 0.75.
                if (stop < start)
                {
                    if (time <= stop)
                    {
                        time += 24000u;
                    }
                    stop += 24000u;
                }
            }
            else
            {
                start = Start.Ticks;
                stop = Stop.Ticks;
                time = dateTime.Ticks;
            }

            // Returning early keeps the unsigned subtraction from wrapping, and a zero-length span
            // returns 1 before any division by zero.
            if (time < start)
            {
                return 0f;
            }
            if (time >= stop)
            {
                return 1f;
            }
            return (float)(time - start) / (stop - start);
        }

        public override string ToString()
        {
            return String.Format("TimeDate: start {0}, end {1}", Start, Stop);
        }


        public override int GetHashCode()
        {
            // The Start hash is shifted 16 bits, then XORed with the Stop hash; like Equals, it
            // ignores _ignoreDate.
            return Start.GetHashCode() << 16 ^ Stop.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TimeDatePeriod))
            {
                return false;
            }
            return Start == ((TimeDatePeriod)obj).Start && Stop == ((TimeDatePeriod)obj).Stop;
        }


        public static TimeDatePeriod operator +(TimeDatePeriod a, TimeDatePeriod b)
        {
            // Modes must match; the result runs from the earlier start to the later stop, so
            // 100–300 plus 200–500 gives 100–500.
            if (a._ignoreDate != b._ignoreDate)
            {
                throw new ArgumentException("Time periods of different types");
            }
            TimeDate start = a.Start < b.Start ? a.Start : b.Start;
            TimeDate stop = a.Stop > b.Stop ? a.Stop : b.Stop;
            return new TimeDatePeriod(start, stop, a._ignoreDate);
        }
    }
}
