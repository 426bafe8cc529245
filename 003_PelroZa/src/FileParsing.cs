/*
 * Supplies one shared sv-SE CultureInfo for parsing, created once for the whole program.
 */
using System.Globalization;

namespace PelroZa
{
    class FileParsing
    {
        public static CultureInfo Culture {
            get { return s_cultureForParsing; }
        }
        static CultureInfo s_cultureForParsing = new CultureInfo("sv-SE");
    }
}
