/*
 * Static window helpers: the application title for message boxes, a default window size clamped to
 * the screen work area, removal of the minimize box through the Win32 window style, and a forced
 * render pass.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Support
{
	internal class WindowHelper
	{
		#region ClearAppWork

		// Constants that we need in the function call
		private const int GWL_STYLE = -16;
		/// <summary>
		/// Win32 style bits; only WS_MINIMIZEBOX is cleared by the code here.
		/// </summary>
		private const int WS_MAXIMIZEBOX = 0x00010000;
		private const int WS_MINIMIZEBOX = 0x00020000;
		// Import GetWindowLong and SetWindowLong function
		[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
		[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
		#endregion

		/// <summary>
		/// The string that appears at the top of any message box
		/// </summary>
		public static string ApplicationTitle
		{
			get
			{
				// Reads the title attribute of the entry assembly; if that attribute is missing,
				// the cast result is null and reading Title throws.
				return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute), false)).Title;
			}
		}

		public static void ApplyWindowSize(Window w, bool useNarrowWidth)
		{
			// Width is 750 or 780, and MinWidth is then set to that width, so the window cannot be
			// narrowed below its starting size.
			w.Width = useNarrowWidth ? 750 : 780;
			w.Height = 550;
			w.MinWidth = w.Width;
			w.MinHeight = 300;

			double workAreaHeight = SystemParameters.WorkArea.Height;
			// On a screen whose work area is shorter than 550, the height is cut to fit the work
			// area.
			if (w.Height > workAreaHeight)
			{
				w.Height = workAreaHeight;
			}
		}

		public static void HideMinimizeBox(Window w)
		{
			// The handle is zero until the window's Win32 source exists, so this only works once
			// the window has been shown or its source initialized.
			IntPtr handle = new WindowInteropHelper(w).Handle;

			int style = GetWindowLong(handle, GWL_STYLE);

			// Reads the current style and clears only the minimize bit, leaving every other style
			// bit as it was.
			SetWindowLong(handle, GWL_STYLE, style & (~WS_MINIMIZEBOX));
		}
		static System.Action EmptyAction = delegate { };

		public static void Refresh(UIElement uiElement)
		{
			// Invoking an empty delegate synchronously at Render priority returns only after the
			// dispatcher has run pending work at that priority or higher, including layout and
			// rendering.
			uiElement.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, EmptyAction);
		}
	}
}
