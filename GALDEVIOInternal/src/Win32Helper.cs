/*
 * Window calls into user32 and the program's own folders.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GALDEVIOInternal
{
    public class Win32Helper
    {
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool User32SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Unicode)]
        private static extern int User32FindWindow(string className, string windowName);

        /// <summary>
        /// False where there is no user32 (Mono off Windows), as no window can be brought forward.
        /// </summary>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            try
            {
                return User32SetForegroundWindow(hWnd);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// 0, no window, where there is no user32 (Mono off Windows).
        /// </summary>
        public static int FindWindow(string className, string windowName)
        {
            try
            {
                return User32FindWindow(className, windowName);
            }
            catch (TypeLoadException)
            {
                return 0;
            }
        }

        /// <summary>
        /// The folder the program runs from, where its parts, plug-ins and templates lie.
        /// </summary>
        public static string GetGALDEVIOLocation()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// A path relative to the program's folder, such as a help page.
        /// </summary>
        public static string GetLocalPath(string relativePath)
        {
            return Path.Combine(GetGALDEVIOLocation(), relativePath);
        }

        public static string GetGALDEVIOTemplateLocation()
        {
            return Path.Combine(GetGALDEVIOLocation(), "Templates");
        }

        /// <summary>
        /// The per-user "GALDEVIO Document Output" folder, created on first use.
        /// </summary>
        public static string GetGALDEVIODocumentOutputLocation()
        {
            string outputDirectory = Globals.AppDataFolder + "\\Document Output";
            if (!Directory.Exists(outputDirectory))
            {
                Directory.CreateDirectory(outputDirectory);
            }
            return outputDirectory;
        }
    }
}
