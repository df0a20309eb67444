// Stand-in for UnityEngine.Random (Unity engine): real math, only the members the game calls.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Generator = new System.Random();
        private static readonly object s_Lock = new object();

        /// <summary>
        /// A float in [0, 1], both ends included.
        /// </summary>
        public static float value
        {
            get
            {
                int n;
                lock (s_Lock)
                {
                    n = s_Generator.Next(0, (1 << 24) + 1);
                }
                return n / (float)(1 << 24);
            }
        }

        /// <summary>
        /// A float in [min, max], both ends included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>
        /// An int in [min, max); when max is below min, in (max, min]; min when they are equal.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            long span = Math.Abs((long)max - min);
            long offset;
            lock (s_Lock)
            {
                offset = s_Generator.NextInt64(span);
            }
            return min < max ? (int)(min + offset) : (int)(min - offset);
        }
    }
}
