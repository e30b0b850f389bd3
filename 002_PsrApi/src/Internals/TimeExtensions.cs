/*
 * Timer extension: stopping then starting begins a fresh full interval.
 */
using System.Timers;

namespace PsrApi.Internals
{
    static class TimeExtensions
    {
        public static void Restart(this System.Timers.Timer timer)
        {
            timer.Stop();
            timer.Start();
        }
    }
}
