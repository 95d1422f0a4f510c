/*
 * Shows exceptions to the user in a message box and writes unexpected ones, with their whole
 * inner-exception chain, to the activity log. ErrorReporter is a single instance created lazily.
 * ReportError picks the icon and text from the exception type, and only the fallback case calls
 * LogException. AssemblyTitleProvider supplies the caption from the entry assembly's title
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using ActivityLog = Support.LogWriter;
using CancelledException = Support.ReportException;
using UserException = Support.ReportDisabledException;

namespace App.Contracts
{
    class ErrorReporter
    {
        static private ErrorReporter _Instance = null;

        /// <summary>
        /// Created on first access, with no locking around the null check.
        /// </summary>
        static public ErrorReporter Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ErrorReporter();
                }
                return _Instance;
            }
        }
        private ErrorReporter()
        {
        }

        public void ReportError(Exception ex)
        {
            // Checks run in order, so an exception matching an earlier type never reaches a later
            // branch.
            if (ex is UserException)
            {
                MessageBox.Show(ex.Message, AssemblyTitleProvider.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (ex is CancelledException)
            {
                MessageBox.Show(ex.Message, AssemblyTitleProvider.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("Oops, let's tell Alviria about this problem that was not expected: " + ex.Message, "Uncontrolled Error", MessageBoxButton.OK, MessageBoxImage.Error);
                LogException(ex);
            }
        }
        public void LogException(Exception ex)
        {
            ActivityLog.Current.WriteLine("MessageOrigin: " + ex.Message);
            ActivityLog.Current.WriteLine("Stack dump:");
            ActivityLog.Current.WriteLine(ex.StackTrace);
            ActivityLog.Current.FlushLog("");

            Exception ex2 = ex.InnerException;
            // Each deeper inner exception adds one more semicolon, so lines for the second-level
            // inner exception start with ";;" and show the nesting depth.
            string semiColons = "";
            while (ex2 != null)
            {
                semiColons += ";";
                ActivityLog.Current.WriteLine(semiColons + "InnerException.Message: " + ex2.Message);
                ActivityLog.Current.WriteLine(semiColons + "Stack dump:");
                ActivityLog.Current.WriteLine(semiColons + ex2.StackTrace);
                ActivityLog.Current.FlushLog("");
                ex2 = ex2.InnerException;
            }
        }
    }

    class AssemblyTitleProvider
    {
        public static string AssemblyTitle
        {
            get
            {
                // If the entry assembly has no AssemblyTitleAttribute, GetCustomAttribute returns
                // null and reading Title throws NullReferenceException.
                return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute), false)).Title;
            }
        }
    }
}
