/*
 * Compares Helpers.Pow with Math.Pow, cast to float, for ten raised to ten.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;

namespace TestingWorkbanch.Test
{
    [TestClass]
    public class HelperTests
    {

        [TestMethod]
        public void PowTest1()
        {
            int _a = 10, _b = 10;
            float _c = Helpers.Pow(_a, _b);
            // Math.Pow returns a double, so it is cast to float to match _c.
            Assert.AreEqual(_c, (float)Math.Pow(_a, _b));
        }
    }
}
