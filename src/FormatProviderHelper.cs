/*
 * Shares two culture format providers, Thai (th-TH) and US English (en-US), for formatting and
 * parsing.
 */
using System;
using System.Globalization;

namespace RaldeZo {
    public static class FormatProviderHelper {
        public static IFormatProvider formatProviderTH = CultureInfo.GetCultureInfo("th-TH");
        public static IFormatProvider formatProviderEN = CultureInfo.GetCultureInfo("en-US");
    }
}
