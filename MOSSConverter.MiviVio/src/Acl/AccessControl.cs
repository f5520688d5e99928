/*
 * Holds one access-control entry as read-only data (name, level, flags and roles), set once by the
 * internal constructor and returned by the getters.
 */
using System;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Acl
{
    public class AccessControl
    {
        private string sName;
        private MOSSConverter.ConverterSchemas.AccessControlLevel wLevel;
        private AccessControlFlags wFlags;
        private string[] sRoles;

        /// <summary>
        /// The roles array is stored as passed, so any later change the caller makes to it shows
        /// through Roles.
        /// </summary>
        internal AccessControl(string sName, AccessControlLevel wLevel, AccessControlFlags wFlags, string[] sRoles)
        {
            this.sName = sName;
            this.wLevel = wLevel;
            this.wFlags = wFlags;
            this.sRoles = sRoles;
        }

        public string Name { get { return sName; } }
        public AccessControlLevel Level { get { return wLevel; } }
        public AccessControlFlags Flags { get { return wFlags; } }
        public string[] Roles { get { return sRoles; } }
    }
}
