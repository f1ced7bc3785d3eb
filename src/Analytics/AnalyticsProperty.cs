/*
 * Name/value pair for analytics events, laid out sequentially so both strings marshal to native
 * code as ANSI pointers.
 */
using Lanrora.Logger;
using System.Runtime.InteropServices;

namespace Analytics
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct AnalyticsProperty
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string propertyName;

        [MarshalAs(UnmanagedType.LPStr)]
        public string propertyValue;
    }
}
