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

        /// <summary>
        /// The base list is updated first; any cached jump list is then dropped so it does not show
        /// stale entries.
        /// </summary>
        public override void Promote(string a)
		{
			base.Promote(a);
			if (objJumpList != null)
			{
				objJumpList = null;
			}
		}
        public override void Remove(string a)
		{
			base.Remove(a);
		}

	}
}
