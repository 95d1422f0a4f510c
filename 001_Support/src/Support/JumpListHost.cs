/*
 * Extends RecentDatabases, leaving both list operations to the base class. Promote also drops any
 * jump list reference the object holds.
 */
using System.Collections.Generic;
using System.Windows.Shell;

namespace Support
{
	class JumpListHost
		:RecentDatabases
	{
		private JumpList objJumpList;

		public JumpListHost()
			:base()
		{
		}

        public override void Promote(string fullPath)
		{
			base.Promote(fullPath);
			// Drops the held jump list after the base list changes.
			if (objJumpList != null)
			{
				objJumpList = null;
			}
		}
        public override void Remove(string fullPath)
		{
			base.Remove(fullPath);
		}

	}
}
