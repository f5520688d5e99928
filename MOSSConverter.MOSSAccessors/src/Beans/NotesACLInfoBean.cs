/*
 * Holds one access-control entry as four settable properties: its name, its access level, and
 * untyped lists of flags and roles, with no checks on any value.
 */
using System.Collections;
namespace MOSSConverter.MOSSAccessors.Beans
{
    public class NotesACLInfoBean
    {
        private string _ACLName;
        private string _ACLLevel;
        /// <summary>
        /// Both lists are null until assigned, and an ArrayList puts no rule on the type of its
        /// elements.
        /// </summary>
        private ArrayList _FlagList;
        private ArrayList _RoleList;
        /* エントリ名称 */
        public string ACLName
        {
            get { return _ACLName; }
            set { _ACLName = value; }
        }
        /* 権限レベル */
        public string ACLLevel
        {
            get { return _ACLLevel; }
            set { _ACLLevel = value; }
        }
        /* ユーザフラグリスト */
        public ArrayList FlagList
        {
            get { return _FlagList; }
            set { _FlagList = value; }
        }
        /* Notesロールリスト */
        public ArrayList RoleList
        {
            get { return _RoleList; }
            set{_RoleList = value;}
        }
    }
}
