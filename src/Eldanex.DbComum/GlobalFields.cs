/*
 * Holds three string constants shared across the code as named values.
 */
using System;

namespace Eldanex.DbComum
{
    public static class GlobalFields
    {
        public const string TD9001 = "9001";
        public const string TDReg5220 = "5220";
        public const string TDReg5400 = "5400";
    }
}
