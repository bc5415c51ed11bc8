/*
 * Supplies seventeen ascending font sizes from 8 to 36, as a new list on each read.
 */
using System.Collections.Generic;

namespace RelationshipDepict.ThinkingMap
{
    public class FontSizeProvider
    {
        public static List<double> FontSizes=>new List<double> { 8, 9, 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 32, 36 };
    }
}
