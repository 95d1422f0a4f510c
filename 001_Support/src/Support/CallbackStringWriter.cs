using System.IO;
using System.Text;

namespace Support
{
	/// <summary>
	/// Buffers text and hands it to the callback exactly once, on explicit dispose.
	/// </summary>
	class CallbackStringWriter : StringWriter
	{
		private WriteCallback callback;

		public delegate void WriteCallback(string a);

		public CallbackStringWriter(WriteCallback a)
		{
			this.callback = a;
		}

		protected override void Dispose(bool disposing)
		{
			// Finalizer-driven disposal throws, because the callback cannot be run safely from a
			// finalizer.
			if (disposing == false)
				throw new System.NotSupportedException(StringTable.GetString(85163));

			this.callback(base.GetStringBuilder().ToString());
			// Cleared so a second dispose does not call it again; a second explicit dispose would
			// throw on the null callback.
			this.callback = null;
			base.Dispose(disposing);
		}
	}
}
