/*
 * Wraps a natively opened database handle and exposes its metadata, design notes, documents, ACL
 * and help documents through calls into ObtaNixNative, turning each nonzero return code into an
 * exception via ObtaNixException. The constructor opens the data handle, and every later member
 * reads through it, so the object is usable only between construction and Dispose. Designs and
 * Documents lazily open native collection handles, and Documents also opens a second database
 * handle. These are all kept in fields and released together by Dispose, which is reached either
 * explicitly or from the finalizer.
 */
using System;
using System.Collections.Generic;
using MOSSConverter.MiviVio.Documents;
using System.Reflection;
using System.IO;
using MOSSConverter.MiviVio.Acl;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.Databases
{
    public class Database : IDisposable
    {
        /// <summary>
        /// Passes an empty server name, so ServerName reads back as an empty string for databases
        /// opened this way.
        /// </summary>
        public Database(string sDatabasePath) : this("", sDatabasePath)
        {
        }

        public Database(string sServerName, string sDatabasePath)
        {
            // The fields are assigned only after the native open succeeds; if it fails, the
            // constructor throws and the object is never returned to the caller.
            ushort nRetCode = ObtaNixNative.OpenDatabase(sServerName, sDatabasePath, out this.hDBData);
            ObtaNixException.ThrowExceptionIfError(nRetCode);
            this.sServerName = sServerName;
            this.sDatabasePath = sDatabasePath;
        }

        /// <summary>
        /// Runs only if Dispose() was never called, because Dispose() suppresses finalization; it
        /// passes false so close failures are not thrown.
        /// </summary>
        ~Database()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each handle is zeroed before its close result is checked. If one close throws, a later
        /// call to Dispose therefore never closes that handle again. From the finalizer a failed
        /// close is not thrown, since an exception on the finalizer thread ends the process.
        /// </summary>
        protected virtual void Dispose(bool fDisposing)
        {
            // fDisposed is set only after all four closes succeed; if an explicit close throws,
            // the handles after it stay open and a second Dispose call goes on to close them.
            if (fDisposed)
                return;

            if (hDBData != IntPtr.Zero)
            {
                ushort nRetCode;

                nRetCode = ObtaNixNative.CloseDatabase(hDBData);
                hDBData = IntPtr.Zero;
                if (fDisposing)
                    ObtaNixException.ThrowExceptionIfError(nRetCode);
            }

            if (hDBView != IntPtr.Zero)
            {
                ushort nRetCode;

                // The helper view database opened by Documents is a database handle, so it is
                // released with CloseDatabase rather than the collection close.
                nRetCode = ObtaNixNative.CloseDatabase(hDBView);
                hDBView = IntPtr.Zero;
                if (fDisposing)
                    ObtaNixException.ThrowExceptionIfError(nRetCode);
            }

            if (hColDesigns != 0)
            {
                ushort nRetCode;

                nRetCode = ObtaNixNative.CloseDocumentCollection(hColDesigns);
                hColDesigns = 0;
                if (fDisposing)
                    ObtaNixException.ThrowExceptionIfError(nRetCode);
            }

            if (hColDocuments != 0)
            {
                ushort nRetCode;

                nRetCode = ObtaNixNative.CloseDocumentCollection(hColDocuments);
                hColDocuments = 0;
                if (fDisposing)
                    ObtaNixException.ThrowExceptionIfError(nRetCode);
            }

            fDisposed = true;
        }

        /// <summary>
        /// Returns IntPtr.Zero once Dispose has closed the data handle.
        /// </summary>
        internal IntPtr Handle
        {
            get
            {
                return hDBData;
            }
        }

        public DocumentCollection Designs
        {
            get
            {
                // The wrapper is built once and cached. The hColDesigns check lets a handle that
                // was opened earlier be reused if building the wrapper threw on a previous call.
                if (colDesigns == null)
                {
                    if (hColDesigns == 0)
                    {
                        uint nidView;
                        ushort nRetCode;

                        nRetCode = ObtaNixNative.GetDesignView(hDBData, out nidView);
                        ObtaNixException.ThrowExceptionIfError(nRetCode);
                        // Here the same database supplies both the notes and the view, unlike
                        // Documents, which takes its view from the helper database; the flag
                        // passed is false, while Documents passes true.
                        nRetCode = ObtaNixNative.OpenDocumentCollection(hDBData, hDBData, nidView, false, out hColDesigns);
                        ObtaNixException.ThrowExceptionIfError(nRetCode);
                    }
                    colDesigns = new DocumentCollection(this, hColDesigns);
                }
                return colDesigns;
            }
        }


        public DocumentCollection Documents
        {
            get
            {
                if (colDocuments == null)
                {
                    // Documents are listed through a view in a separate helper database,
                    // ObtaNixCollection.nsf, which must sit beside this assembly. That handle is
                    // kept in hDBView and closed in Dispose.
                    if (hDBView == IntPtr.Zero)
                    {
                        string sLibraryPath,sFileName;
                        ushort nRetCode;

                        sLibraryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                        sFileName = Path.Combine(sLibraryPath, "ObtaNixCollection.nsf");
                        nRetCode = ObtaNixNative.OpenDatabase("", sFileName, out hDBView);
                        ObtaNixException.ThrowExceptionIfError(nRetCode);
                    }

                    // If FindView or the collection open throws, hDBView stays open and is reused
                    // on the next read rather than reopened; Dispose still closes it.
                    if (hColDocuments == 0)
                    {
                        uint nidView;
                        ushort nRetCode;

                        nRetCode = ObtaNixNative.FindView(hDBView, "($All)", out nidView);
                        ObtaNixException.ThrowExceptionIfError(nRetCode);
                        // Notes come from this database's hDBData while the view definition comes
                        // from the helper database in hDBView.
                        nRetCode = ObtaNixNative.OpenDocumentCollection(hDBData, hDBView, nidView, true, out hColDocuments);
                        ObtaNixException.ThrowExceptionIfError(nRetCode);
                    }
                    colDocuments = new DocumentCollection(this, hColDocuments);
                }
                return colDocuments;
            }
        }

        /// <summary>
        /// No caching: each call asks the native layer for the note id again and builds a new
        /// Document through Document.NewInstance.
        /// </summary>
        public Document GetHelpAboutDocument()
        {
            uint nidDocument;
            Document docHelpAbout;
            ushort nRetCode;

            nRetCode = ObtaNixNative.GetHelpAboutDocument(hDBData, out nidDocument);
            ObtaNixException.ThrowExceptionIfError(nRetCode);
            docHelpAbout = Document.NewInstance(this, nidDocument);
            return docHelpAbout;
        }

        public Document GetHelpUsingDocument()
        {
            uint nidDocument;
            Document docHelpUsing;
            ushort nRetCode;

            nRetCode = ObtaNixNative.GetHelpUsingDocument(hDBData, out nidDocument);
            ObtaNixException.ThrowExceptionIfError(nRetCode);
            docHelpUsing = Document.NewInstance(this, nidDocument);
            return docHelpUsing;
        }

        /// <summary>
        /// Title, Categories, TemplateClass, DesignClass, FullPath and ReplicaID are not cached;
        /// each read makes a fresh native call and can throw.
        /// </summary>
        public string Title
        {
            get
            {
                string sTitle;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseTitle(hDBData, out sTitle);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return sTitle;
            }
        }


        public string Categories
        {
            get
            {
                string sCategories;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseCategories(hDBData, out sCategories);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return sCategories;
            }
        }

        public string TemplateClass
        {
            get
            {
                string sDatabaseClass;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseClass(hDBData, out sDatabaseClass);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return sDatabaseClass;
            }
        }

        public string DesignClass
        {
            get
            {
                string sDatabasedDesignClass;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseDesignClass(hDBData, out sDatabasedDesignClass);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return sDatabasedDesignClass;
            }
        }

        /// <summary>
        /// Holds the value given to the constructor, not a value read back from the native handle.
        /// </summary>
        public string ServerName
        {
            get
            {
                return sServerName;
            }
        }

        public string DatabasePath
        {
            get
            {
                return sDatabasePath;
            }
        }

        public string FullPath
        {
            get
            {
                string sDatabaseFullPath;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseFullPath(hDBData, out sDatabaseFullPath);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return sDatabaseFullPath;
            }
        }

        /// <summary>
        /// Created once on first access and reused; the AccessControlList receives this Database.
        /// </summary>
        public AccessControlList ACL
        {
            get
            {
                if (acl == null)
                {
                    acl = new AccessControlList(this);
                }
                return acl;
            }
        }

        public string ReplicaID
        {
            get
            {
                string sReplicaID;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseReplicaID(hDBData, out sReplicaID);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return sReplicaID;
            }
        }

        public virtual DateTime Created
        {
            get
            {
                string sCreated;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseCreated(hDBData, out sCreated);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                // DateTime.Parse uses the current culture and throws FormatException if the native
                // string cannot be parsed.
                return DateTime.Parse(sCreated);
            }
        }

        public virtual DateTime Modified
        {
            get
            {
                string sModified;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseModified(hDBData, out sModified);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return DateTime.Parse(sModified);
            }
        }

        public virtual ushort BuildVersion
        {
            get
            {
                ushort nBuildVersion;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseBuildVersion(hDBData, out nBuildVersion);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return nBuildVersion;
            }
        }

        public virtual ushort ODSVersion
        {
            get
            {
                ushort nODSVersion;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseODSVersion(hDBData, out nODSVersion);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return nODSVersion;
            }
        }

        public virtual uint CurrentSize
        {
            get
            {
                uint nSize;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseCurrentSize(hDBData, out nSize);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                return nSize;
            }
        }

        public virtual uint AllocatedSize
        {
            get
            {
                uint nSize;
                ushort nRetCode;

                nRetCode = ObtaNixNative.GetDatabaseAllocatedSize(hDBData, out nSize);
                ObtaNixException.ThrowExceptionIfError(nRetCode);
                // Rounds the native value up to whole units of 1024: 0 gives 0, 1024 gives 1 and
                // 1025 gives 2.
                nSize = (nSize + 1023) / 1024;
                return nSize;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the lookup fails with error code 1028; every
        /// other failure throws.
        /// </summary>
        public virtual FormDocument FindFormDocument(string sName)
        {
            FormDocument docForm = null;
            uint nidDocument;
            ushort nRetCode;

            nRetCode = ObtaNixNative.FindFormDesignDocument(hDBData, sName, out nidDocument);
            if (nRetCode == 0)
            {
                // The cast throws InvalidCastException if Document.NewInstance does not return a
                // FormDocument for this note.
                docForm = (FormDocument)Document.NewInstance(this, nidDocument);
            }
            else if (ObtaNixNative.GetErrorCode(nRetCode) != 1028)
            {
                ObtaNixException.ThrowExceptionIfError(nRetCode);
            }
            return docForm;
        }

        /// <summary>
        /// Starts as an empty dictionary; the setter replaces the reference as given, including
        /// with null.
        /// </summary>
        public virtual IDictionary<string, string> FontMappings
        {
            get
            {
                return dicFontMappings;
            }

            set
            {
                dicFontMappings = value;
            }
        }

        private IntPtr hDBData;
        private IntPtr hDBView = IntPtr.Zero;
        /// <summary>
        /// Zero means no designs collection is open; Designs opens it and Dispose closes it and
        /// resets it to zero.
        /// </summary>
        private ushort hColDesigns;
        private ushort hColDocuments;
        private string sServerName;
        private string sDatabasePath;
        /// <summary>
        /// Set only at the end of Dispose(bool), so a Dispose that threw part way does not mark the
        /// object as disposed.
        /// </summary>
        private bool fDisposed;
        private DocumentCollection colDesigns;
        private DocumentCollection colDocuments;
        private AccessControlList acl;
        private IDictionary<string, string> dicFontMappings = new Dictionary<string, string>();
    }
}
