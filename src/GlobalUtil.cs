/*
 * Shared enums: report output formats numbered 1 to 6, log severity levels, and size-prefix bases
 * of 1000 and 1024.
 */
namespace RaldeZo
{
    public enum ReportFormat
    {
        Excel2003 = 1,
        Excel2007 = 2,
        PDF = 3,
        CSV = 4,
        WORD = 5,
        HTML = 6
    };

    public enum GPGOutputLogType { Information, Warning, Critical }

    public enum SizePrefix
    {
        SI_Prefix = 1000,
        Binary_Prefix = 1024
    }
}
