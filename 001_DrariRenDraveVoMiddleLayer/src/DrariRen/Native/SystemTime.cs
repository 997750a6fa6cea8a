/*
 * Managed layout of the Win32 SYSTEMTIME structure for platform calls: eight 16-bit fields in the
 * native order, packed on 2-byte boundaries.
 */
using System;
using System.Runtime.InteropServices;

namespace DrariRen.Native
{
    [StructLayout(LayoutKind.Sequential, Pack=2)]
    public struct SYSTEMTIME
    {
        [MarshalAs(UnmanagedType.U2)]
        public short Year;
        [MarshalAs(UnmanagedType.U2)]
        public short Month;
        [MarshalAs(UnmanagedType.U2)]
        public short DayOfWeek;
        [MarshalAs(UnmanagedType.U2)]
        public short Day;
        [MarshalAs(UnmanagedType.U2)]
        public short Hour;
        [MarshalAs(UnmanagedType.U2)]
        public short Minute;
        [MarshalAs(UnmanagedType.U2)]
        public short Second;
        [MarshalAs(UnmanagedType.U2)]
        public short Milliseconds;
        /// <summary>
        /// Gives year/month/day, then hour/minute/second, all separated by '/' and unpadded; day of
        /// week and milliseconds are left out.
        /// </summary>
        public override string ToString()
        {
            return Year.ToString() + "/" + Month.ToString() + "/" + Day.ToString() + " " +
                Hour.ToString() + "/" + Minute.ToString() + "/" + Second.ToString();
        }
    }
}
