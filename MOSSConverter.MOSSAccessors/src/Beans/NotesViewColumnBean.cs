/*
 * Carries one view column's settings: the item it shows, its title and formula, and three sort
 * flags. Each property is a plain get/set over a private field, so strings start as null and flags
 * as false until set.
 */
namespace MOSSConverter.MOSSAccessors.Beans
{
    public class NotesViewColumnBean
    {
        private string _ItemName;

        public string ItemName
        {
            get { return _ItemName; }
            set { _ItemName = value; }
        }
        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        private string _Formula;

        public string Formula
        {
            get { return _Formula; }
            set { _Formula = value; }
        }
        private bool _IsSort;

        public bool IsSort
        {
            get { return _IsSort; }
            set { _IsSort = value; }
        }
        /// <summary>
        /// Nothing here ties IsSortDescending or IsSortCategorize to IsSort. All three are set
        /// independently.
        /// </summary>
        private bool _IsSortDescending;

        public bool IsSortDescending
        {
            get { return _IsSortDescending; }
            set { _IsSortDescending = value; }
        }

        private bool _IsSortCategorize;

        public bool IsSortCategorize
        {
            get { return _IsSortCategorize; }
            set { _IsSortCategorize = value; }
        }
    }
}
