/*
 * Extends the wrapping millisecond TickCount into a growing long; Mark records the current value
 * and Elapsed subtracts it from a fresh reading.
 */
using System;

namespace Contest3Hour4
{
    class TickTimer
    {
        private int last = Environment.TickCount;
        private long marker = Environment.TickCount;
        private long accumulator = 0;

        public long Value
        {
            get
            {
                int ticks = Environment.TickCount;
                // A drop means TickCount wrapped, e.g. last 2147483647 then ticks -2147483648:
                // adding 2^32 makes Value 2147483648.
                if (ticks < last)
                    accumulator += 0x100000000L;
                last = ticks;
                return (ticks + accumulator);
            }

        }

        public void Mark()
        {
            marker = Value;
        }

        public long Elapsed
        {
            get
            {
                return Value - marker;
            }
        }
    }
}
