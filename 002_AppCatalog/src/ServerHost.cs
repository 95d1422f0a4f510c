/*
 * Holds the process-wide sync server. Start launches the OWIN Web API host with WebApiStartup,
 * creates the session manager the controllers reach through Instance.Sessions, and keeps a log
 * sink for Log. Stop disposes the host and then the sessions.
 */
using System;
using System.Windows;
using Microsoft.Owin.Hosting;
using Support;

namespace App.Catalog
{
	class ServerHost
	{
		private static ServerHost instance = null;
		private static readonly object syncRoot = new object();

		private IDisposable webApp;
		private SyncSessionManager sessions;
		private ILogSink logSink;

		/// <summary>
		/// The lock makes concurrent first calls share one instance.
		/// </summary>
		public static ServerHost Instance
		{
			get
			{
				lock(syncRoot)
				{
					if (instance == null)
					{
						instance = new ServerHost();
					}
				}
				return instance;
            }
		}

		public bool IsRunning
		{
			get
			{
				return webApp != null;
			}
		}

		/// <summary>
		/// Throws if already running. If WebApp.Start throws, neither sessions nor logSink is
		/// assigned.
		/// </summary>
		public void Start(string url, IServerDatabaseRegistry index, ILogSink log, string source)
		{
			if (webApp != null)
			{
				throw new ApplicationException(ResourceStrings.Get(36088));
			}
			log.Write(ResourceStrings.Get(125338) + source + ResourceStrings.Get(125375));
            webApp = WebApp.Start<WebApiStartup>(url);
			sessions = new SyncSessionManager(index, source);
			logSink = log;
        }
		/// <summary>
		/// Each part is checked separately, so a second Stop does nothing. The log sink stays set
		/// after stopping.
		/// </summary>
		public void Stop(ILogSink log)
		{
			if (webApp != null)
			{
				webApp.Dispose();
				webApp = null;
				log.Write(ResourceStrings.Get(125372));
			}
			if (sessions != null)
			{
				log.Write(ResourceStrings.Get(125395));
				sessions.Dispose();
				sessions = null;
				log.Write(ResourceStrings.Get(125418));
			}
		}
		public void Log(string line)
		{
			if (logSink != null)
			{
				logSink.Write(line);
			}
		}

		internal SyncSessionManager Sessions
		{
			get
			{
				return sessions;
			}
		}

		public ServerHost()
		{
		}
	}
}
