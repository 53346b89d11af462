/*
 * Opens a workbook, saves a copy of it, or closes it through Excel automation, and retries while
 * Excel refuses the call. Each operation has a short overload that forwards to the full one with
 * defaultRetries and defaultDurationBetweenRetries, which is 10 attempts one second apart. The
 * full overloads share one loop. Each attempt clears a retry flag, and only a COMException
 * carrying one of the three listed error codes sets it again, after a sleep. Any other
 * COMException ends the loop on the next pass, and other exception types are not caught.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Threading;
using System.Runtime.InteropServices;

namespace GALDEVIOInternal
{
    public class ExcelUtils
    {
        private object missing = Type.Missing;
        /// <summary>
        /// These are public and static, so changing them affects every later call to the short
        /// overloads.
        /// </summary>
        public static int defaultRetries = 10;
        public static int defaultDurationBetweenRetries = 1000;

        /// <summary>
        /// Boxed once and reused as the SaveChanges argument of Close, which takes an object.
        /// </summary>
        private static object otrue = true;
        private static object ofalse = false;

        public static Workbook TryOpenWorkbook(_Application app, string fileName)
        {
            return (TryOpenWorkbook(app, fileName, defaultRetries, defaultDurationBetweenRetries));
        }

        /// <summary>
        /// Attempts to open a workbook
        /// Sometime opening a workbook fails if a different macro is running or if a dialog box is open in excel
        /// This function retries until the workbook is opened or a timeout is reached
        /// </summary>
        /// <param name="app">excel _Application object</param>
        /// <param name="fileName">fully qualified name of file to open</param>
        /// <param name="retries">number lf retries to attempt before giving up</param>
        /// <param name="durationBetweenRetries">milliseconds to wait before sending another retry</param>
        /// <returns>A reference to the workbook that was opened if successful, else null</returns>
        public static Workbook TryOpenWorkbook(_Application app, string fileName, int retries, int durationBetweenRetries)
        {
            // Type.Missing makes the interop call use Excel's default for each optional Open
            // argument.
            object missingValue = Type.Missing;
            bool retry = true;
            Workbook workbook = null;

            for (int i = 0; i < retries; i++)
            {
                // The flag is cleared at the start of each attempt. An attempt that succeeds, or
                // that fails with an error not in the list, therefore stops the loop here on the
                // next pass.
                if (!retry)
                {
                    break;
                }

                try
                {
                    retry = false;
                    workbook = app.Workbooks.Open(fileName, missingValue, missingValue, missingValue, missingValue,
                        missingValue, missingValue, missingValue, missingValue, missingValue,
                        missingValue, missingValue, missingValue, missingValue, missingValue);
                }
                catch (COMException comEx)
                {
                    if (comEx.ErrorCode == unchecked((int)0x8001010A) ||
                        comEx.ErrorCode == unchecked((int)0x80010001) ||
                        comEx.ErrorCode == unchecked((int)0x800AC472))
                    {
                        // The sleep also runs after the last attempt, so a run that keeps hitting
                        // listed errors takes retries × durationBetweenRetries, for example 10 ×
                        // 1000 ms = 10 s.
                        Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else
                    {
                        string message = comEx.Message + Environment.NewLine + comEx.StackTrace;
                    }
                }

                if (i == retries - 1)
                {
                    string message = "Timed out waiting to open the workbook: " + fileName;
                }
            }

            // The result is null when every attempt failed or an unlisted error occurred. With
            // retries of zero or less, no attempt is made at all.
            return workbook;
        }

        public static string TrySaveCopyAs(Workbook workbook, string fileName)
        {
            return (TrySaveCopyAs(workbook, fileName, defaultRetries, defaultDurationBetweenRetries));
        }

        /// <summary>
        /// Attempts to save a workbook
        /// </summary>
        /// <param name="workbook">the workbook object to save</param>
        /// <param name="fileName">the fully qualified name of the file to save</param>
        /// <param name="retries">number of retries befor giving up</param>
        /// <param name="durationBetweenRetries">milliseconds to wait before sending another retry</param>
        /// <returns>An empty string for success, else the error message</returns>
        public static string TrySaveCopyAs(Workbook workbook, string fileName, int retries, int durationBetweenRetries)
        {
            // An empty string means success. It is overwritten by the exception text or by the
            // timeout text below.
            string returnValue = "";
            object missingValue = Type.Missing;
            bool retry = true;

            for (int i = 0; i < retries; i++)
            {
                if (!retry)
                {
                    break;
                }

                try
                {
                    retry = false;
                    ((_Workbook)workbook).SaveCopyAs(fileName);
                }
                catch (COMException comEx)
                {
                    if (comEx.ErrorCode == unchecked((int)0x8001010A) ||
                        comEx.ErrorCode == unchecked((int)0x80010001) ||
                        comEx.ErrorCode == unchecked((int)0x800AC472))
                    {
                        Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else
                    {
                        returnValue = comEx.Message + Environment.NewLine + comEx.StackTrace;
                    }
                }

                // Only a final attempt that ended in a listed error counts as a timeout. For
                // example, with retries 3, the sequence busy, busy, success leaves the empty
                // string.
                if (retry && i == retries - 1)
                {
                    returnValue = "Timed out trying to save a workbook as : " + fileName;
                }
            }

            return returnValue;
        }

        public static string TryCloseWorkbook(Workbook workbook, bool saveChanges)
        {
            return (TryCloseWorkbook(workbook, saveChanges, defaultRetries, defaultDurationBetweenRetries));
        }

        public static string TryCloseWorkbook(Workbook workbook, bool saveChanges, int retries, int durationBetweenRetries)
        {
            string returnValue = "";
            object missing = Type.Missing;
            bool retry = true;

            for (int i = 0; i < retries; i++)
            {
                if (!retry)
                {
                    break;
                }

                try
                {
                    retry = false;
                    // Chooses whether Excel saves pending changes before closing. The other two
                    // optional arguments keep their defaults.
                    object saveParam = saveChanges ? otrue : ofalse;
                    ((_Workbook)workbook).Close(saveParam, missing, missing);
                }
                catch (COMException comEx)
                {
                    if (comEx.ErrorCode == unchecked((int)0x8001010A) ||
                        comEx.ErrorCode == unchecked((int)0x80010001) ||
                        comEx.ErrorCode == unchecked((int)0x800AC472))
                    {
                        Thread.Sleep(durationBetweenRetries);
                        retry = true;
                    }
                    else
                    {
                        returnValue = comEx.Message + Environment.NewLine + comEx.StackTrace;
                    }
                }

                // Same timeout rule as TrySaveCopyAs: the message is set only when the final
                // attempt still asked for a retry.
                if (retry && i == retries - 1)
                {
                    returnValue = "Timed out trying to close workbook";
                }
            }

            return returnValue;

        }
    }
}
