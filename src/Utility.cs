using System;
using System.Text;
using System.Windows.Forms;

namespace DorneVex
{
    /// <summary>
    /// Conversions between the form's values and the controller's menu memory.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Time of day in whole seconds.
        /// </summary>
        public static int Utility_getTimeSeconds(DateTime time)
        {
            return time.Hour * 3600 + time.Minute * 60 + time.Second;
        }

        public static string Utility_getTimeString(DateTime time)
        {
            return time.ToString("HH:mm:ss");
        }

        public static string Utility_getTimeString(ushort seconds)
        {
            return Utility_getTimeString(DateTime.Today.AddSeconds(seconds));
        }

        /// <summary>
        /// Reads a zero-ended UTF-8 string.
        /// </summary>
        public static unsafe string Utility_convertUtf8ToUnicode(sbyte* text)
        {
            int length = 0;
            while (text[length] != 0)
            {
                length++;
            }
            return new string(text, 0, length, Encoding.UTF8);
        }

        /// <summary>
        /// Copies a zero-ended string into a slot of size bytes, cutting it to fit.
        /// </summary>
        public static unsafe void strcpy_s(sbyte* dst, int size, sbyte* src)
        {
            int i = 0;
            while (i < size - 1 && src[i] != 0)
            {
                dst[i] = src[i];
                i++;
            }
            dst[i] = 0;
        }

        /// <summary>
        /// The text as the controller stores it: each CR LF becomes LF.
        /// </summary>
        public static string szGetText(this TextBox box)
        {
            return box.Text.Replace("\r\n", "\n");
        }
    }
}
