/*
 * Exception whose message is always the same string table entry and whose constructor takes no
 * arguments.
 */
using System;
using System.Text;

namespace Support
{
    internal class ReportUnavailableException : Exception
    {
        public ReportUnavailableException()
            : base(StringTable.GetString(18375))
        {
        }
    }
}
