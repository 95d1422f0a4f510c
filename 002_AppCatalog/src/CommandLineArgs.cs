using System;
using Support;



namespace App.Catalog
{
    /// <summary>
    /// Command line parameters.
    /// </summary>
    internal class CommandLineArgs
    {
        #region Attributes
        private string mDatabaseFilename;
        /// <summary>
        /// Nullable so that a missing switch can be told apart from a given value of 0.
        /// </summary>
        private int? mPortNumber;
        private int? mBroadcastPortNumber;
        private bool mConfigureFirewall;
        #endregion

        #region String Constants

        /// <summary>
        /// Command line help.
        /// </summary>
        private const string c_constHELP =
            "Required Command Line Parameters:\n\n" +
            "/OPEN <kitbase 2 database>\n" +
            "/PORT <network port number>\n" +
            "/BROADCASTPORT <network port number>\n\n" +
            "Optional Command Line Parameters:\n\n" +
            "/FIREWALL - configure firewall (flag)";

        /// <summary>
        /// Constant for help.
        /// </summary>
        private const string c_constHELP_SHORT = "/HELP";

        /// <summary>
        /// Constant for database filename.
        /// </summary>
        internal const string c_constDATABASE_FILENAME = "/OPEN";

        /// <summary>
        /// Constant for port number.
        /// </summary>
        internal const string c_constPORT = "/PORT";

        /// <summary>
        /// Constant for broadcast port number.
        /// </summary>
        internal const string c_constBROADCAST_PORT = "/BROADCASTPORT";

        /// <summary>
        /// Constant for the configure firewall flag.
        /// </summary>
        internal const string c_constFIREWALL = "/FIREWALL";
        #endregion

        #region Messages
        /// <summary>
        /// Sync Server command line help.
        /// </summary>
        private const string c_msgHELP =
            "Sync Server Command Line Help\n\n" +
            "Required Command Line Parameters:\n\n" +
            "/OPEN <kitbase 2 database>\n" +
            "/PORT <network port number>\n" +
            "/BROADCASTPORT <network port number>\n\n" +
            "Optional Command Line Parameters:\n\n" +
            "/FIREWALL - configure firewall (flag)";

        /// <summary>
        /// Message for invalid commnad line parameter.
        /// </summary>
        private const string c_msgINVALID_PARAMETER =
            " command line parameter is invalid.\n\n" +
            "Required Command Line Parameters:\n\n" +
            "/OPEN <kitbase 2 database>\n" +
            "/PORT <network port number>\n" +
            "/BROADCASTPORT <network port number>\n\n" +
            "Optional Command Line Parameters:\n\n" +
            "/FIREWALL - configure firewall (flag)";

        /// <summary>
        /// Message for mandatory commnad line parameter.
        /// </summary>
        private const string c_msgMISSING_PARAMETER =
            " command line parameter must be supplied.\n\n" +
            "Required Command Line Parameters:\n\n" +
            "/OPEN <kitbase 2 database>\n" +
            "/PORT <network port number>\n" +
            "/BROADCASTPORT <network port number>\n\n" +
            "Optional Command Line Parameters:\n\n" +
            "/FIREWALL - configure firewall (flag)";

        /// <summary>
        /// Message for parameter not being followed by a mandatory string parameter.
        /// </summary>
        private const string c_msgSTRING_PARAMETER_EXPECTED =
            " must be followed by another parameter.\n\n" +
            "Required Command Line Parameters:\n\n" +
            "/OPEN <kitbase 2 database>\n" +
            "/PORT <network port number>\n" +
            "/BROADCASTPORT <network port number>\n\n" +
            "Optional Command Line Parameters:\n\n" +
            "/FIREWALL - configure firewall (flag)";

        /// <summary>
        /// Message for parameter not being followed by a mandatory integer parameter.
        /// </summary>
        private const string c_msgINTEGER_PARAMETER_EXPECTED =
            " must be followed by an integer parameter.\n\n" +
            "Required Command Line Parameters:\n\n" +
            "/OPEN <kitbase 2 database>\n" +
            "/PORT <network port number>\n" +
            "/BROADCASTPORT <network port number>\n\n" +
            "Optional Command Line Parameters:\n\n" +
            "/FIREWALL - configure firewall (flag)";

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineArgs"/> class.
        /// </summary>
        /// <param name="args">Arguments.</param>
        public CommandLineArgs( string[] args ) {
            // process each item on the command line
            for ( var i = 0; i < args.Length; i++ ) {
                // Upper-casing makes switches case-insensitive, so "/port" matches "/PORT". Values
                // are read from args unchanged. /HELP anywhere throws at once, even after valid
                // switches.
                var arg = args[i].ToUpper();

                // we only provide limited help
                if ( arg == c_constHELP_SHORT )
                    throw new ReportDisabledException( c_msgHELP );

                if ( arg == c_constDATABASE_FILENAME ) {
                    // The next argument is taken as the value whatever it is, so "/OPEN /PORT"
                    // makes "/PORT" the filename; i++ then skips it. A repeated switch keeps its
                    // last value.
                    this.mDatabaseFilename = GetStringParameter( args, i );
                    i++;
                    continue;
                }
                if ( arg == c_constPORT ) {
                    // Any Int32 is accepted here, including 0 and negative numbers; no port range
                    // is checked.
                    this.mPortNumber = GetIntegerParameter( args, i );
                    i++;
                    continue;
                }
                if ( arg == c_constBROADCAST_PORT ) {
                    this.mBroadcastPortNumber = GetIntegerParameter( args, i );
                    i++;
                    continue;
                }
                if ( arg == c_constFIREWALL ) {
                    // A bare flag that consumes no value.
                    this.mConfigureFirewall = true;
                    continue;
                }

                // we get here commnad line is invalid
                throw new ReportDisabledException( arg + CommandLineArgs.c_msgINVALID_PARAMETER );
            }

            // Checks run after the whole line is read, so switch order does not matter. Only the
            // first missing switch is reported.
            if ( this.mDatabaseFilename == null )
                throw new ReportDisabledException( "To use the kitBase 2 Sync Server the " + c_constDATABASE_FILENAME +
                     c_msgMISSING_PARAMETER );

            if ( !this.mPortNumber.HasValue )
                throw new ReportDisabledException( "To use the kitBase 2 Sync Server the " + CommandLineArgs.c_constPORT +
                     c_msgMISSING_PARAMETER );

            if ( !this.mBroadcastPortNumber.HasValue )
                throw new ReportDisabledException( "To use the kitBase 2 Sync Server the " + CommandLineArgs.c_constBROADCAST_PORT +
                     c_msgMISSING_PARAMETER );
        }

        /// <summary>
        /// Gets the database filename.
        /// </summary>
        /// <value>The database filename.</value>
        public string DatabasePath {
            get { return mDatabaseFilename; }
        }

        /// <summary>
        /// Gets the port number.
        /// </summary>
        /// <value>The port number.</value>
        public int PortNumber {
            // Value cannot throw for either port because the constructor rejects a missing /PORT
            // or /BROADCASTPORT.
            get { return this.mPortNumber.Value; }
        }

        /// <summary>
        /// Gets the broadcast port number.
        /// </summary>
        /// <value>The broadcast port number.</value>
        public int BroadcastPort {
            get { return this.mBroadcastPortNumber.Value; }
        }

        /// <summary>
        /// Gets a value indicating whether configure firewall.
        /// </summary>
        /// <value><c>true</c> if configure firewall; otherwise, <c>false</c>.</value>
        public bool ConfigureFirewall {
            get { return this.mConfigureFirewall; }
        }

        /// <summary>
        /// Extracts a string parameter.
        /// </summary>
        /// <param name="args">Command line arguments list.</param>
        /// <param name="currentIndex">Current argument index.</param>
        /// <returns></returns>
        private string GetStringParameter( string[] args, int currentIndex ) {
            // get next argument if possible
            int nextIndex = currentIndex + 1;
            // A switch in last position has no value to take.
            if ( nextIndex >= args.Length )
                throw new ReportDisabledException( args[currentIndex] + CommandLineArgs.c_msgSTRING_PARAMETER_EXPECTED );

            // get the parameter
            return args[nextIndex];
        }

        /// <summary>
        /// Gets the integer parameter.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ReportDisabledException">
        ///   The parameter is missing or not an integer.
        /// </exception>
        private int GetIntegerParameter( string[] args, int currentIndex ) {
            int i;
            // A switch at the end reports "must be followed by another parameter" from
            // GetStringParameter, not the integer message. The switch is echoed as typed: "/port
            // abc" gives "/port must be followed by an integer parameter."
            if ( !int.TryParse( GetStringParameter( args, currentIndex ), out i ) )
                throw new ReportDisabledException( args[currentIndex] + CommandLineArgs.c_msgINTEGER_PARAMETER_EXPECTED );

            return i;
        }
    }
}
