/*
 * Outline fill and type of a diagram shape, plus a merge of several outlines into their shared
 * settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace RelationshipDepict.Diagram.Object
{
    public class Outline
    {
        public Color Background
        {
            get;
            set;
        }
        public int OutlineType
        {
            get;
            set;
        }
        /// <summary>
        /// Empty input yields null. A property is copied only when all inputs agree; otherwise it
        /// keeps its default, 0 or default Color. Example: types 2 and 2 with different backgrounds
        /// give OutlineType 2 and the default Background.
        /// </summary>
        public static Outline CreateCommon(IEnumerable<Outline> outlines)
        {
            Outline outlinesP = new Outline();
            if (outlines.Count() == 0)
            {
                return null;
            }
            if (outlines.Select(T => T.OutlineType).Distinct().Count() == 1)
            {
                outlinesP.OutlineType = outlines.First().OutlineType;
            }
            if (outlines.Select(T => T.Background).Distinct().Count() == 1)
            {
                outlinesP.Background = outlines.First().Background;
            }
            return outlinesP;
        }

    }
}
