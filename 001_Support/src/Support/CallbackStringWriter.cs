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

		public delegate void WriteCallback(string text);

		public CallbackStringWriter(WriteCallback writeCallback)
		{
			this.callback = writeCallback;
		}

		protected override void Dispose(bool disposing)
		{
			// Finalizer-driven disposal throws, because the callback cannot be run safely from a
			// finalizer.
			if (disposing == false)
				throw new System.NotSupportedException(StringTable.GetString(85163));

			// Cleared so a second dispose (Close inside a using block) does not call it again.
			if (this.callback != null)
				this.callback(base.GetStringBuilder().ToString());
			this.callback = null;
			base.Dispose(disposing);
		}
	}
}
