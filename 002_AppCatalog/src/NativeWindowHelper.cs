/*
 * Static helpers for WPF windows: reading the entry assembly's title, sizing a window within the
 * screen's work area, removing the minimize button through Win32 style bits, and pushing the
 * dispatcher through a render pass.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;

  
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace App.Catalog {
    internal class NativeWindowHelper {

        public static string ApplicationTitle {
            get {
                var att = Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(),
                typeof(AssemblyTitleAttribute), false) as AssemblyTitleAttribute;
                // Requires the entry assembly to carry an AssemblyTitleAttribute; without one att
                // is null.
                return att.Title;
            }
        }


        public static void ApplyWindowSize( Window w, bool isWide ) {

            if ( isWide ) {
                w.Width = 750;
            }
            else {

                w.Width = 780;
            }
            w.Height = 550;

            // MinWidth is pinned to the width just set, so only the height can shrink, down to
            // 300.
            w.MinWidth = w.Width;
            w.MinHeight = 300;

            // adjust if necessary so doesn't go off screen initially
            var h = SystemParameters.WorkArea.Height;
            // Only height is clamped: on a work area 500 high, 550 becomes 500.
            if ( w.Height > h ) {
                w.Height = h;
            }
        }

        public static void HideMinimizeBox( Window w ) {
            const int GWL_STYLE = -16;
            const int WS_MAXIMIZEBOX = 0x10000;
            const int WS_MINIMIZEBOX = 0x20000;

            var hwnd = new WindowInteropHelper( w ).Handle;
            // The handle exists only once the window's source is initialized; before that it is
            // zero.
            var value = GetWindowLong( hwnd, GWL_STYLE );
            SetWindowLong( hwnd, GWL_STYLE, value & ~WS_MINIMIZEBOX );
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong( IntPtr hWnd, int Index );

        [DllImport("user32.dll")]
        private static extern int SetWindowLong( IntPtr hWnd, int Index, int Value );

        /// <summary>
        /// Forces a render pass by invoking an empty delegate at render priority.
        /// </summary>
        /// <param name="element"></param>
        public static void RefreshRender( UIElement element ) {
            element.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Render, pumpDummyDelegate );
        }
        private static Action pumpDummyDelegate = delegate { };
    }
}
