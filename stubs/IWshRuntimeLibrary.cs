// Stand-in for the COM interop assembly of the Windows Script Host Object Model
// (IWshRuntimeLibrary, wshom.ocx), which is generated from the type library on Windows and not
// served as a package. Only the members that DatabaseTabs.CreateShortcut calls are held:
// WshShellClass.CreateShortcut(path) and IWshShortcut's TargetPath, Arguments, Description and
// Save. On Windows they hand on, late bound, to the registered "WScript.Shell" COM object; where
// it is not registered, creating WshShellClass throws.
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string Description { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        private readonly object shell;

        public WshShellClass()
        {
            Type type = Type.GetTypeFromProgID("WScript.Shell");
            if (type == null)
            {
                throw new PlatformNotSupportedException("WScript.Shell");
            }
            shell = Activator.CreateInstance(type);
        }

        public object CreateShortcut(string pathLink)
        {
            return new ComShortcut(ComObject.Invoke(shell, "CreateShortcut", BindingFlags.InvokeMethod, pathLink));
        }

        private class ComShortcut : IWshShortcut
        {
            private readonly object shortcut;

            public ComShortcut(object shortcut)
            {
                this.shortcut = shortcut;
            }

            public string TargetPath
            {
                get { return (string)ComObject.Invoke(shortcut, "TargetPath", BindingFlags.GetProperty); }
                set { ComObject.Invoke(shortcut, "TargetPath", BindingFlags.SetProperty, value); }
            }

            public string Arguments
            {
                get { return (string)ComObject.Invoke(shortcut, "Arguments", BindingFlags.GetProperty); }
                set { ComObject.Invoke(shortcut, "Arguments", BindingFlags.SetProperty, value); }
            }

            public string Description
            {
                get { return (string)ComObject.Invoke(shortcut, "Description", BindingFlags.GetProperty); }
                set { ComObject.Invoke(shortcut, "Description", BindingFlags.SetProperty, value); }
            }

            public void Save()
            {
                ComObject.Invoke(shortcut, "Save", BindingFlags.InvokeMethod);
            }
        }

        private static class ComObject
        {
            public static object Invoke(object target, string name, BindingFlags flags, params object[] args)
            {
                return target.GetType().InvokeMember(name, flags, null, target, args);
            }
        }
    }
}
