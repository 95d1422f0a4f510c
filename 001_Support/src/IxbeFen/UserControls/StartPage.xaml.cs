using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CymeNex.ApplicationSettings;
using Support;
using IxbeFen.Utility;
using System.Reflection;

namespace IxbeFen.UserControls
{
	/// <summary>
	/// Interaction logic for StartPage.xaml
	/// </summary>
	public partial class StartPage : UserControl
	{
		public static readonly RoutedEvent NewClickedEvent = EventManager.RegisterRoutedEvent("NewClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));
		public static readonly RoutedEvent OpenClickedEvent = EventManager.RegisterRoutedEvent("OpenClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));
		public static readonly RoutedEvent ImportKitBaseClickedEvent = EventManager.RegisterRoutedEvent("ImportKitBaseClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));
		public static readonly RoutedEvent ImportSpreadsheetClickedEvent = EventManager.RegisterRoutedEvent("ImportSpreadsheetClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));
		public static readonly RoutedEvent NewFromSyncServerClickedEvent = EventManager.RegisterRoutedEvent("NewFromSyncServerClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));
		public static readonly RoutedEvent NewFromSyncLocationClickedEvent = EventManager.RegisterRoutedEvent("NewFromSyncLocationClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));
		public static readonly RoutedEvent NewDatabaseFromTemplateFileClickedEvent = EventManager.RegisterRoutedEvent("NewDatabaseFromTemplateFileClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StartPage));
		/// <summary>
		/// Registered with its own delegate type so handlers receive OpenRecentEventArgs and can
		/// read FullPath and Name.
		/// </summary>
		public static readonly RoutedEvent OpenRecentClickedEvent = EventManager.RegisterRoutedEvent("OpenRecentClick", RoutingStrategy.Bubble, typeof(OpenRecentClickedEventHandler), typeof(StartPage));

		/// <summary>
		/// Carries the chosen recent database to handlers; both values are set once in the
		/// constructor and cannot be changed afterwards.
		/// </summary>
		public class OpenRecentEventArgs : RoutedEventArgs
		{

			private string _filePath;
			private string _name;

			public OpenRecentEventArgs(RoutedEvent routedEvent, string fullPath, string name)
				: base(routedEvent)
			{
				this.FullPath = fullPath;
				this.Name = name;
			}

			public string FullPath
			{
				get { return this._filePath; }
				private set { this._filePath = value; }
			}

			public string Name
			{
				get { return this._name; }
				private set { this._name = value; }
			}

		}

		public delegate void OpenRecentClickedEventHandler(object sender, OpenRecentEventArgs e);
		
		public event RoutedEventHandler NewClick
		{

			add { this.AddHandler(NewClickedEvent, value); }
			remove { this.RemoveHandler(NewClickedEvent, value); }

		}
		public event RoutedEventHandler OpenClick
		{

			add { this.AddHandler(OpenClickedEvent, value); }
			remove { this.RemoveHandler(OpenClickedEvent, value); }

		}

		public event RoutedEventHandler ImportKitBaseClick
		{

			add { this.AddHandler(ImportKitBaseClickedEvent, value); }
			remove { this.RemoveHandler(ImportKitBaseClickedEvent, value); }

		}

		public event RoutedEventHandler ImportSpreadsheetClick
		{

			add { this.AddHandler(ImportSpreadsheetClickedEvent, value); }
			remove { this.RemoveHandler(ImportSpreadsheetClickedEvent, value); }

		}

		public event RoutedEventHandler NewFromSyncServerClick
		{

			add { this.AddHandler(NewFromSyncServerClickedEvent, value); }
			remove { this.RemoveHandler(NewFromSyncServerClickedEvent, value); }

		}
		public event RoutedEventHandler NewFromSyncLocationClick
		{

			add { this.AddHandler(NewFromSyncLocationClickedEvent, value); }
			remove { this.RemoveHandler(NewFromSyncLocationClickedEvent, value); }

		}

		public event RoutedEventHandler NewDatabaseFromTemplateFileClick
		{

			add { this.AddHandler(NewDatabaseFromTemplateFileClickedEvent, value); }
			remove { this.RemoveHandler(NewDatabaseFromTemplateFileClickedEvent, value); }

		}
		
		/// <summary>
		/// Added through AddHandler like the other events, so the event bubbles and can be handled
		/// on any ancestor element.
		/// </summary>
		public event OpenRecentClickedEventHandler OpenRecentClick
		{

			add { this.AddHandler(OpenRecentClickedEvent, value); }
			remove { this.RemoveHandler(OpenRecentClickedEvent, value); }

		}

		public StartPage()
		{
			
			InitializeComponent();

			try
			{
				
				RefreshRecentDatabasesList();

				// Show version and copyright

				try
				{

					Assembly asm = Assembly.GetExecutingAssembly();

					lblVersion.Content = "v" + VersionHelper.VersionString;

					lblCopyright.Content = ((AssemblyCopyrightAttribute)asm.GetCustomAttribute(typeof(AssemblyCopyrightAttribute))).Copyright + ", Northwind Tools Inc.";

				}
				catch (Exception ex)
				{
					lblCopyright.Content = ex.Message;
				}

			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		public void RefreshRecentDatabasesList()
		{

			// Clearing first lets this method be called again to refresh the panel without
			// duplicating buttons.
			this.panelRecent.Children.Clear();

			JumpListHost utility = new JumpListHost();

			foreach (RecentDatabase recent in utility.Items)
			{

				// Tag keeps the whole RecentDatabase for btnOpenRecent_Click to read back, and the
				// tooltip shows its full path.
				Button button = new Button
				{
					Style = ((Style)this.FindResource(ToolBar.ButtonStyleKey)),
					HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
					HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
					Focusable = false,
					Padding = new Thickness(28, 2, 2, 2),
					Content = recent.Name,
					FontSize = 16,
					Foreground = SystemColors.HotTrackBrush,
					ToolTip = recent.FullPath,
					Tag = recent
				};

				button.Click += new RoutedEventHandler(btnOpenRecent_Click);

				this.panelRecent.Children.Add(button);

			}
			
		}

		/// <summary>
		/// Each of these button handlers raises one bubbling event with plain RoutedEventArgs;
		/// whatever handles the event decides what happens.
		/// </summary>
		private void btnNew_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				this.RaiseEvent(new RoutedEventArgs(NewClickedEvent));
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void btnOpen_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				this.RaiseEvent(new RoutedEventArgs(OpenClickedEvent));
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void btnImportKitBase_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				this.RaiseEvent(new RoutedEventArgs(ImportKitBaseClickedEvent));
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void btnImportSpreadsheet_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				this.RaiseEvent(new RoutedEventArgs(ImportSpreadsheetClickedEvent));
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void btnNewFromSyncServer_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				this.RaiseEvent(new RoutedEventArgs(NewFromSyncServerClickedEvent));
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void btnNewFromSyncLocation_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				this.RaiseEvent(new RoutedEventArgs(NewFromSyncLocationClickedEvent));
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void btnNewDatabaseFromTemplateFile_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				this.RaiseEvent(new RoutedEventArgs(NewDatabaseFromTemplateFileClickedEvent));
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}
		
		private void btnOpenRecent_Click(object sender, RoutedEventArgs args)
		{

			try
			{

				// The sender must be a button built in RefreshRecentDatabasesList; any other
				// sender fails the cast, and the exception goes to ErrorHandler.
				RecentDatabase recentDb = (RecentDatabase)((Button)sender).Tag;

				this.RaiseEvent(new OpenRecentEventArgs(OpenRecentClickedEvent, recentDb.FullPath, recentDb.Name));

			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void link_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				// Opens the hyperlink's address through the shell so the system's default handler
				// for that URI is used.
				Process.Start(new ProcessStartInfo(((Hyperlink)sender).NavigateUri.ToString()) { UseShellExecute = true });
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
			
		}

		private void video_Click(object sender, RoutedEventArgs args)
		{

			try
			{
				// The button's Tag must be a string path or address, which the shell opens with
				// its default program; any other Tag fails the cast.
				Process.Start(new ProcessStartInfo((string)((Button)sender).Tag) { UseShellExecute = true });
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void btnMailingList_Click(object sender, RoutedEventArgs args)
		{

			try
			{

				// ShowDialog blocks until the mailing-list form is closed.
				MailingListForm dlg = new MailingListForm();

				dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;

				dlg.ShowDialog();

			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

	}
}
