using System.Diagnostics;

namespace App.Catalog
{
    /// <summary>
    /// Process runner.
    /// </summary>
    internal class ProcessRunner
    {
        #region Attributes
        private string mCommand;
        private string mArguments;
        private string mOutput;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessRunner"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="arguments">The arguments.</param>
        public ProcessRunner(string command, string arguments)
        {
            this.mCommand = command;
            this.mArguments = arguments;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs this instance.
        /// </summary>
        /// <returns></returns>
        public int Execute()
        {
            var exitCode = 0;

            using (var p = new Process()) {
                // show command line process start
                p.StartInfo.UseShellExecute = false;
                // Redirection requires UseShellExecute to be false, which is set just above.
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;

                // start the process
                p.StartInfo.FileName = mCommand;
                p.StartInfo.Arguments = this.mArguments;
                p.Start();

                // read in the results
                var standardErrorTask = p.StandardError.ReadToEndAsync();
                var standardOutput = p.StandardOutput.ReadToEnd();
                // Output and error are each read to the end before WaitForExit, so this blocks
                // until the process closes both streams.
                var standardError = standardErrorTask.Result;

                // wait for it to finish
                p.WaitForExit();
                // ExitCode can only be read after the process has exited, hence the wait first.
                exitCode = p.ExitCode;

                p.Close();

                // Output is null until Execute has run. It always begins with the command line;
                // error text is added only when there is any.
                this.Output = "Run " + this.mCommand + " with " + this.mArguments + "\n" + standardOutput;
                if (standardError != "")  {
                    this.Output = this.Output + "\n" + standardError;
                }
            }
            return exitCode;
        }

        /// <summary>
        /// Gets the output.
        /// </summary>
        /// <value>The output.</value>
        public string Output
        {
            get { return this.mOutput; }
            private set { this.mOutput = value; }
        }
        #endregion
    }
}
