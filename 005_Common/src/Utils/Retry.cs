/*
 * Calls the async Function up to MaxCount times, waiting Interval after each failed try, and
 * returns whether any call gave true; exceptions from Function propagate without retry.
 */
using System;
using System.Threading.Tasks;

namespace Common.Utils
{
    public class Retry
    {
        public int MaxCount { get; set; }
        public TimeSpan Interval { get; set; }
        public Func<Task<bool>> Function { get; set; }

        public Retry()
        {
            MaxCount = 3;
            Interval = TimeSpan.FromMilliseconds(1000);
        }

        public async Task<bool> Execute()
        {
            if (Function == null)
            {
                throw new InvalidOperationException("Retry function not setup.");
            }

            // A MaxCount of zero or less returns false without calling Function.
            for (var i = 0; i < MaxCount; i++)
            {
                if (await Function())
                {
                    return true;
                }

                // Skips the wait after the last try; with the defaults, three failures cost about
                // 2 s of delay.
                if (i + 1 != MaxCount)
                {
                    await Task.Delay(Interval);
                }
            }

            return false;
        }
    }
}
