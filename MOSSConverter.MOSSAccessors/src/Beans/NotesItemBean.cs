/*
 * Holds the name, type, value or list of values, number format, keyword flag and keyword UI text
 * of one item as independent get/set properties, with no validation or logic linking them.
 */
using System.Collections;

namespace MOSSConverter.MOSSAccessors.Beans
{
    public class NotesItemBean
    {
        private string _ItemName;
        private string _ItemType;
        private string _ItemValue;
        /// <summary>
        /// Stored separately from _ItemValue; setting either property never touches the other, so
        /// callers decide which one is meaningful for a given item.
        /// </summary>
        private ArrayList _ItemValues;
        private string _NumberFormat;   // 数値用フォーマット
        private bool _IsKeyword;
        private string _KeywordsUI;

        /// <summary>
        /// ItemName
        /// </summary>
        public string ItemName
        {
            get { return _ItemName; }
            set { _ItemName = value; }
        }

        /// <summary>
        /// ItemType
        /// </summary>
        public string ItemType
        {
            get { return _ItemType; }
            set { _ItemType = value; }
        }

        /// <summary>
        /// ItemValue
        /// </summary>
        public string ItemValue
        {
            get { return _ItemValue; }
            set { _ItemValue = value; }
        }


        /// <summary>
        /// ItemValues
        /// </summary>
        public ArrayList ItemValues
        {
            get { return _ItemValues; }
            set { _ItemValues = value; }
        }

        /// <summary>
        /// 数値用のフォーマット
        /// </summary>
        public string NumberFormat
        {
            get { return _NumberFormat; }
            set { _NumberFormat = value; }
        }


        /// <summary>
        /// Keyword型か？
        /// </summary>
        public bool IsKeyword
        {
            get { return _IsKeyword; }
            set { _IsKeyword = value; }
        }

        /// <summary>
        /// キーワード用UI
        /// </summary>
        public string KeywordsUI
        {
            get { return _KeywordsUI; }
            set { _KeywordsUI = value; }
        }

        /// <summary>
        /// Leaves every string and the ArrayList null and IsKeyword false; the list is not created
        /// here, so ItemValues must be assigned before anything is added to it.
        /// </summary>
        public NotesItemBean()
        {
        }

    }

}
