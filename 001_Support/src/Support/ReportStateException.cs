/*
 * Plain exception type that forwards its message to the base Exception.
 */
using System;

namespace Support
{
    internal class ReportStateException : Exception
    {
        public ReportStateException(string msg)
            : base(msg)
        {
        }
    }
}
