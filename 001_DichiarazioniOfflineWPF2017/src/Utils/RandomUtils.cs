/*
 * Returns random integers from one shared Random instance, taking a lock on each call because
 * Random is not thread-safe.
 */
using System;

namespace DichiarazioniOfflineWPF2017.Utils
{
    public static class RandomUtils
    {
        private static readonly Random random = new Random();
        private static readonly object syncLock = new Object();

        public static int RandomNumber(int min, int max)
        {
            lock (syncLock)
            { // synchronize
                // The upper bound is exclusive: RandomNumber(1, 7) gives 1 through 6.
                return random.Next(min, max);
            }
        }
    }
}
