using System;

namespace TestingWorkbanch
{
    public static class Helpers
    {
        /// <summary>
        /// a to the power b; a float, since 10^10 does not fit an int.
        /// </summary>
        public static float Pow(int a, int b)
        {
            return (float)Math.Pow(a, b);
        }
    }
}
