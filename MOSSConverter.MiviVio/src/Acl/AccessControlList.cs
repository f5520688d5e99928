/*
 * Loads a database's access control entries into a list as soon as it is built. The constructor
 * stores the database and runs Initialize, which hands a callback to the native enumerator. Each
 * entry reported through that callback becomes an AccessControl and is appended in the order
 * reported.
 */
using System;
using System.Collections.Generic;
using ObtaNixNative = MOSSConverter.MiviVio.Native.ObtaNixNative;

namespace MOSSConverter.MiviVio.Acl
{
    public class AccessControlList : List<AccessControl>
    {
        private Databases.Database db;

        internal AccessControlList(Databases.Database db)
        {
            this.db = db;
            this.Initialize();
        }

        protected virtual void Initialize()
        {
            ObtaNixNative.EnumAccessControlListCallBackDelegate callBack
                = new ObtaNixNative.EnumAccessControlListCallBackDelegate(InitializeCallBack);
            UInt16 sts = ObtaNixNative.EnumAccessControlList(this.db.Handle, callBack);
            // Any non-zero status from the enumeration throws out of the constructor, so the
            // caller never receives a partly filled list.
            ObtaNixException.ThrowExceptionIfError(sts);
        }

        protected virtual void InitializeCallBack(
            string sName, UInt16 wLevel, IntPtr lpPrivileges, UInt16 wFlags)
        {
            //> とりあえず役割はないので空の配列を設定している
            string[] roles = new string[0];

            // Level and flags arrive as raw numbers and are cast straight to the schema enums; the
            // privileges pointer is not read.
            AccessControl ac
                = new AccessControl(sName, (ConverterSchemas.AccessControlLevel)wLevel,
                                    (ConverterSchemas.AccessControlFlags)wFlags, roles);
            this.Add(ac);
        }
    }
}
