/*
 * Holds one field's definition as settable properties with no logic of their own. It covers the
 * field's type, text, default formula, number and date formats, and keyword choices. Keyword
 * choices can be held in two shapes, an index-ordered list or a key-value table. Nothing here
 * keeps the two in step or requires either one to be set.
 */
using System.Collections;
using System.Collections.Generic;
using MOSSConverter.ConverterSchemas;
namespace MOSSConverter.MOSSAccessors.Beans
{
    public class NotesFieldBean
    {
        private string _FieldName;
        private ItemType _FieldType;
        private string _FieldDescription;
        private string _DefaultValueFormula;
        /// <summary>
        /// The enum-typed fields hold value 0 of their enum until a setter runs, and the bools
        /// start false.
        /// </summary>
        private NumberFormatType _NumberFormat;
        private NumberAttribute _NumberAttribute;
        /// <summary>
        /// IsKeyword and IsKeywordFormula are independent flags; nothing here makes one imply the
        /// other or clears one when the other is set.
        /// </summary>
        private bool _IsKeyword;
        private bool _IsKeywordFormula;
        private ItemFieldFlags _KeywordsUI;
        /// <summary>
        /// A SortedList enumerates by ascending integer key, so choices come back in index order
        /// whatever order they were added in, and adding a second entry with the same index throws.
        /// </summary>
        private SortedList<int, string> _KeywordSortedValues;
        /// <summary>
        /// A Hashtable has no defined enumeration order, so these entries do not keep any order of
        /// their own.
        /// </summary>
        private Hashtable _KeywordValues;
        private DateTimeOverAllFormatType _DateTimeOverAllFormat;
        public string FieldName
        {
            get { return _FieldName; }
            set { _FieldName = value; }
        }
        public ItemType FieldType
        {
            get { return _FieldType; }
            set { _FieldType = value; }
        }
        public string FieldDescription
        {
            get { return _FieldDescription; }
            set { _FieldDescription = value; }
        }
        public string DefaultValueFormula
        {
            get { return _DefaultValueFormula; }
            set { _DefaultValueFormula = value; }
        }
        public NumberFormatType NumberFormat
        {
            get { return _NumberFormat; }
            set { _NumberFormat = value; }
        }
        public NumberAttribute NumberAttribute
        {
            get { return _NumberAttribute; }
            set { _NumberAttribute = value; }
        }
        public bool IsKeyword
        {
            get { return _IsKeyword; }
            set { _IsKeyword = value; }
        }
        public bool IsKeywordFormula
        {
            get { return _IsKeywordFormula; }
            set { _IsKeywordFormula = value; }
        }
        //
        // Keywords属性の表示形式
        //   Flag CheckBoxes  =  Checkbox
        //   Flag Radio       =  Radio button
        //   Flag Menu        =  Dropdown menu
        //   ListBoxFlags List once       =  Multiple Selections, FILLCHOICES
        //   ListBoxFlags Multi           =  Multiple Selections
        //   ListBoxFlags UseList         =  not-used
        //   ListBoxFlags Dialog          =  Multiple Selections, REFRESH
        //   ListBoxFlags Header          =  Multiple Selections, ADDHEADINGS
        //
        public ItemFieldFlags KeywordsUI
        {
            get { return _KeywordsUI; }
            set { _KeywordsUI = value; }
        }
        //
        // Keywordsの定義がインデックスを付けた形式
        //
        public SortedList<int, string> KeywordSortedValues
        {
            // The setter stores the caller's list object itself, so later changes to that list
            // show through this property.
            get { return _KeywordSortedValues; }
            set { _KeywordSortedValues = value; }
        }
        //
        // Keywordsの定義が連想配列型の形式
        //
        public Hashtable KeywordValues
        {
            get { return _KeywordValues; }
            set { _KeywordValues = value; }
        }
        //
        // 日付型のフォーマット
        //
        public DateTimeOverAllFormatType DateTimeOverAllFormat
        {
            get { return _DateTimeOverAllFormat; }
            set { _DateTimeOverAllFormat = value; }
        }
    }
}
