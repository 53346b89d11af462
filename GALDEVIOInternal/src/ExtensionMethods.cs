using System;
namespace GALDEVIOInternal
{
    public static class ExtensionMethods
    {

        public static bool IsANumber(this double val)
        {
            bool result=true;
            // IsInfinity already covers both signed infinity checks; the result is false only for
            // NaN or an infinity.
            if(double.IsInfinity(val)||double.IsNaN(val) || double.IsNegativeInfinity(val) || double.IsPositiveInfinity(val))
            {
                result=false;
            }

            return result;
        
        }

        public static bool IsANumber(this float val)
        {
            bool result = true;
            if (float.IsInfinity(val) || float.IsNaN(val) || float.IsNegativeInfinity(val) || float.IsPositiveInfinity(val))
            {
                result = false;
            }

            return result;

        }

       /// <summary>
       /// Returns true if the given integer is even, false otherwise.
       /// </summary>
       public static bool Even(this int integer)
       {
            bool result=false;
            // Negative odd numbers give a remainder of -1, which is not 0, so they are correctly
            // reported as not even.
            if (integer % 2 == 0)
            {
                result=true;
            }
            return result;
       }

       /// <summary>
       /// Returns a copy of the input string with a CRLF appended to the end 
       /// </summary>
       public static string CRLF(this string str)
       {
               // Uses Environment.NewLine, which is CRLF on Windows; a null str gives just the
               // newline.
               return str +Environment.NewLine;
       }
    }
}
