/*
 * Each read builds a new list of 17 font sizes from 8 to 36, so callers may modify their copy
 * freely.
 */
using System.Collections.Generic;

namespace RelationshipDepict.Diagram
{
    public class FontSizeProvider
    {
        public static List<double> FontSizes
        {
            get
            {
                return new List<double>() { 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 32, 36 };
            }
        }
    }
}
