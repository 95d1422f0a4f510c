/*
 * Plain exception type that carries only the message passed to it.
 */
using System;

namespace Support
{
    internal class ReportException : Exception
    {
        public ReportException(string msg)
            : base(msg)
        {
        }
    }
}
