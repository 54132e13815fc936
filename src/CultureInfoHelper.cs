/*
 * Provides shared Thai and British English CultureInfo instances; GetCultureInfo returns cached
 * read-only cultures.
 */
using System.Globalization;

namespace RaldeZo
{
    public static class CultureInfoHelper
    {
        #region CultureInfoTH

        public static CultureInfo CultureInfoTH = CultureInfo.GetCultureInfo("th-TH");

        #endregion
        #region CultureInfoEN

        public static CultureInfo CultureInfoEN = CultureInfo.GetCultureInfo("en-GB");

        #endregion        
    }
}
