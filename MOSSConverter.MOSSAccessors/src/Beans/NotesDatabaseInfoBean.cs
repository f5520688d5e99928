/*
 * Carries the database-level facts read for one Notes database: title, categories, server name,
 * path, design and template class names, build version, replica ID and its access control entries.
 * Each property is a plain field wrapper with no validation or defaults, so any value never set
 * stays null. NotesDatabaseInfoAccessor creates and fills one instance per read.
 */
using System;
using System.Collections;

namespace MOSSConverter.MOSSAccessors.Beans
{
    public class NotesDatabaseInfoBean
    {
        #region "プロパティ"
        private String _Title;
        public String Title
        {
            get { return (_Title); }
            set { _Title = value; }
        }

        private String _Categories;
        public String Categories
        {
            get { return (_Categories); }
            set { _Categories = value; }
        }

        private String _DatabaseServerName;
        public String DatabaseServerName
        {
            get { return (_DatabaseServerName); }
            set { _DatabaseServerName = value; }
        }

        private String _DatabasePath;
        public String DatabasePath
        {
            get { return (_DatabasePath); }
            set { _DatabasePath = value; }
        }

        private String _DesignClassName;
        public String DesignClassName
        {
            get { return (_DesignClassName); }
            set { _DesignClassName = value; }
        }

        private String _TemplateClassName;
        public String TemplateClassName
        {
            get { return (_TemplateClassName); }
            set { _TemplateClassName = value; }
        }

        private String _BuildVersion;
        public String BuildVersion
        {
            get { return (_BuildVersion); }
            set { _BuildVersion = value; }
        }


        private String _ReplicaID;
        public String ReplicaID
        {
            get { return (_ReplicaID); }
            set { _ReplicaID = value; }
        }


        /// <summary>
        /// Untyped list that NotesDatabaseInfoAccessor fills with one NotesACLInfoBean per child of
        /// the ACL node, in document order, so readers must cast each element.
        /// </summary>
        private ArrayList _AclInfoList;
        public ArrayList AclInfoList
        {
            get { return (_AclInfoList); }
            set { _AclInfoList = value; }
        }

        #endregion //"プロパティ"


    }
}
