/*
 * Declares a class implementing IDisposable around one private object field.
 */
using System;

namespace ConsoleApplication16
{
    public class ExternalResourceContainer : IDisposable
    {
        private object externalResource;

        public void Dispose()
        {
        }
    }
}
