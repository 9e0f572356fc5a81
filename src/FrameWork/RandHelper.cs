/*
 * Shared random integers in [min, max), so Next(1, 7) gives 1 to 6.
 */
using System;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 随机数
    /// </summary>
    public class RandHelper
    {
        private static readonly Random _random = new Random();

        public static int Next(int min, int max)
        {
            // Random is not thread-safe, so calls are serialized on it.
            lock (_random)
            {
                return _random.Next(min, max);
            }
        }
    }
}
