/*
 * Holds the default tag colours as #AARRGGBB strings and the three named keys that
 * CustomTagCache's type map accepts besides title type numbers.
 */
using Telerik.Windows.Controls;

namespace Miverio.IA.Client.Controls
{
    public class CustomTagCommon
    {
        public CustomTagCommon() { 

        }
        public static string BackgroundColor = "#FFDCE6F2";
        public static string ForegroundColor = "#FF1F497D";

        public static string RecordRowsTag = "RecordRowsTag";
        public static string ObjectTag = "ObjectTag";
        public static string ArchiveTag = "ArchiveTag";
    }
}
