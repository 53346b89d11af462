/*
 * Helpers for Office automation. Registry probes report whether Word, PowerPoint or Excel is
 * registered. Getters attach to a running Excel or PowerPoint through COM or start a new one. The
 * foreground routines restore a minimized window first and then call
 * Win32Helper.SetForegroundWindow, taking the handle either from the application object or by
 * window class name.
 */
using System;
using Microsoft.Win32;
using GALDEVIOInternal;

namespace GALDEVIOInternal
{
    public class OfficeUtils
    {
        /// Helper method to check if Word is installed
        public static bool IsWordInstalled()
        {
            bool result = false;

            // Checks only that the Word.Application class key exists under HKEY_LOCAL_MACHINE;
            // OpenSubKey returns null when it is absent, giving false.
            using (RegistryKey officeAppPathKey =
                            Registry.LocalMachine.
                            OpenSubKey("SOFTWARE\\Classes\\Word.Application"))
            {
                if (officeAppPathKey != null)
                {
                    result = true;
                    officeAppPathKey.Close();
                }
            }

            return result;
        }


        // Helper method to check if Powerpoint is installed
        public static bool IsPowerPointInstalled()
        {
            bool result = false;

            // Same registry probe as IsWordInstalled, for PowerPoint's class key.
            using (RegistryKey officeAppPathKey =
                            Registry.LocalMachine.
                            OpenSubKey("SOFTWARE\\Classes\\PowerPoint.Application"))
            {
                if (officeAppPathKey != null)
                {
                    result = true;
                    officeAppPathKey.Close();
                }
            }

            return result;
        }

        /// Helper method to check if excel is installed
        public static bool IsExcelInstalled()
        {
            bool result = false;

            // Same registry probe, for Excel's class key.
            using (RegistryKey officeAppPathKey =
                            Registry.LocalMachine.
                            OpenSubKey("SOFTWARE\\Classes\\Excel.Application"))
            {
                if (officeAppPathKey != null)
                {
                    result = true;
                    officeAppPathKey.Close();
                }
            }

            return result;
        }


        /// The running Office application registered under progId, or the one start gives when none runs.
        public static T RunningOrNew<T>(string progId, Func<T> start)
        {
            // GetActiveObject looks the ProgID up among running COM objects and throws when none
            // is registered; any exception here, including a failed cast to T, falls through to
            // start.
            try
            {
                return (T)System.Runtime.InteropServices.Marshal.GetActiveObject(progId);
            }
            catch (Exception)
            {
                return start();
            }
        }

        /// The running Excel, or a new one when none runs.
        public static Microsoft.Office.Interop.Excel.Application GetExcelInstance()
        {
            // The lambda runs only when no running Excel is found, so no new instance starts
            // otherwise.
            return RunningOrNew("Excel.Application", () => new Microsoft.Office.Interop.Excel.Application());
        }

        /// The running PowerPoint, or a new one when none runs.
        public static Microsoft.Office.Interop.PowerPoint.Application GetPowerPointInstance()
        {
            return RunningOrNew("PowerPoint.Application", () => new Microsoft.Office.Interop.PowerPoint.Application());
        }

        public static void ForceExcelToForeground(Microsoft.Office.Interop.Excel._Application app)
        {
            if (app == null)
                return;
            // A minimized window is restored to normal before its handle is brought forward, so
            // the window that comes forward is visible.
            if (app.WindowState == Microsoft.Office.Interop.Excel.XlWindowState.xlMinimized)
                app.WindowState = Microsoft.Office.Interop.Excel.XlWindowState.xlNormal;
            // Hwnd is Excel's main window handle as an int, wrapped in IntPtr for the Win32 call.
            IntPtr activeWindow = new IntPtr(app.Hwnd);
            Win32Helper.SetForegroundWindow(activeWindow);
        }
        public static void ForceProjectToForeground(Microsoft.Office.Interop.MSProject.Application app)
        {
            if (app == null)
                return;

            // Project is maximized, not set to normal, when restored from minimized.
            if (app.WindowState == Microsoft.Office.Interop.MSProject.PjWindowState.pjMinimized)
                app.WindowState = Microsoft.Office.Interop.MSProject.PjWindowState.pjMaximized;
            // The handle comes from the window class name, not from app, so the first top-level
            // window of that class is used. A result of zero or less means none was found and
            // nothing is brought forward.
            int windowHnd = Win32Helper.FindWindow("JWinproj-WhimperMainClass", null);
            if (windowHnd > 0)
            {
                IntPtr activeMPWindow = new IntPtr(windowHnd);
                Win32Helper.SetForegroundWindow(activeMPWindow);
            }
        }
        /// <summary>
        /// There is no null check on app here: app is used only when a window of class OpusApp
        /// exists, and then a null app throws.
        /// </summary>
        public static void ForceWordToForeground(Microsoft.Office.Interop.Word._Application app)
        {
            int windowHnd = Win32Helper.FindWindow("OpusApp", null);
            if (windowHnd > 0)
            {
                if (app.WindowState == Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateMinimize)
                    app.WindowState = Microsoft.Office.Interop.Word.WdWindowState.wdWindowStateNormal;
                IntPtr activeWindow = new IntPtr(windowHnd);
                Win32Helper.SetForegroundWindow(activeWindow);
            }
        }
    }


}
