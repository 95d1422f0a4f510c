/*
 * Exception that carries a caller's message; it is thrown when the view's database is not linked.
 */
using System;

namespace Support
{
    internal class ReportDisabledException : Exception
    {
        public ReportDisabledException(string msg)
            : base(msg)
        {
        }
    }
}
