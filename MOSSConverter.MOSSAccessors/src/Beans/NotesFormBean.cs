/*
 * Holds what is read for one form design: its names, the default, private, form and subform flags,
 * and its field list. Each property only stores and returns its backing field.
 */
using System.Collections;

namespace MOSSConverter.MOSSAccessors.Beans
{
    public class NotesFormBean
    {
        /// <summary>
        /// Null until assigned. ArrayList does not fix the element type, so readers cast each entry
        /// themselves.
        /// </summary>
        private ArrayList _FormNames;
        public ArrayList FormNames
        {
            get { return _FormNames; }
            set { _FormNames = value; }
        }
        private bool _IsDefault;

        public bool IsDefault
        {
            get { return _IsDefault; }
            set { _IsDefault = value; }
        }
        private bool _IsPrivate;

        public bool IsPrivate
        {
            get { return _IsPrivate; }
            set { _IsPrivate = value; }
        }
        private bool _IsForm;

        public bool IsForm
        {
            get { return _IsForm; }
            set { _IsForm = value; }
        }
        private bool _IsSubForm;

        public bool IsSubForm
        {
            get { return _IsSubForm; }
            set { _IsSubForm = value; }
        }

        private ArrayList _FieldList;

        public ArrayList FieldList
        {
            get { return _FieldList; }
            set { _FieldList = value; }
        }		
    }
}
