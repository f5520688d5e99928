/*
 * Holds two untyped ArrayList collections, view names and layout information, behind plain get/set
 * properties. Both start null, and each setter stores the given list reference rather than a copy.
 */
using System.Xml.Schema;
using System.Collections;

namespace MOSSConverter.MOSSAccessors.Beans
{
    /// <summary>
    /// Notes View Designs
    /// </summary>
    public class NotesViewBean
    {
        private ArrayList _ViewNames = null;
        private ArrayList _LayoutInfos = null;

        public ArrayList ViewNames
        {
            get
            {
                return _ViewNames;
            }
            set
            {
                _ViewNames = value;
            }
        }

        public ArrayList LayoutInfos
        {
            get
            {
                return _LayoutInfos;
            }
            set
            {
                _LayoutInfos = value;
            }
        }
    }
}
