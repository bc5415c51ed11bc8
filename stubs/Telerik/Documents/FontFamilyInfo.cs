// Stands in for Telerik.Windows.Documents.Layout.FontFamilyInfo (Telerik document processing): a font family with the name it is shown under.
using System.Windows.Media;

namespace Telerik.Windows.Documents.Layout
{
    public class FontFamilyInfo
    {
        private readonly string displayName;

        public FontFamilyInfo(FontFamily fontFamily, string displayName)
        {
            FontFamily = fontFamily;
            this.displayName = displayName;
        }

        public FontFamily FontFamily { get; }

        /// <summary>The given display name, or else the family's source name.</summary>
        public string DisplayName
        {
            get { return displayName ?? FontFamily?.Source; }
        }
    }
}
