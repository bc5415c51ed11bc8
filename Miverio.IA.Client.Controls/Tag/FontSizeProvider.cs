/*
 * Supplies font sizes 10 through 16 as doubles.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Controls.Tag
{
    public class FontSizeProvider 
    {
        public static List<double> FontSizes
        {
            // Each get builds a new list, so edits stay with that caller.
            get { return new List<double>() { 10, 11, 12, 13, 14, 15, 16 }; }
        }
    }
}
