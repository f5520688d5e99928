/*
 * Exposes a native document collection handle as a read-only ICollection of Document. Only Count,
 * IsReadOnly and enumeration work. Count asks the native layer on each read and throws on an error
 * code. Enumeration creates a DocumentEnumerator over the same database and handle. Every mutating
 * or lookup member throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.Documents
{
    public class DocumentCollection : ICollection<Document>
    {
        private MOSSConverter.MiviVio.Databases.Database db;
        /// <summary>
        /// This class never releases the handle; it only passes it to native calls and to
        /// enumerators.
        /// </summary>
        private UInt16 hCol;

        internal DocumentCollection(MOSSConverter.MiviVio.Databases.Database db, UInt16 hCol)
        {
            this.db = db;
            this.hCol = hCol;
        }

        #region ICollection<Document> メンバ

        public void Add(Document item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(Document item)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(Document[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public int Count
        {
            get
            {
                UInt32 dwCount;
                UInt16 wError = ObtaNixNative.GetDocumentCollectionCount(hCol, out dwCount);
                ObtaNixException.ThrowExceptionIfError(wError);
                return (int)dwCount;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public bool Remove(Document item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable<Document> メンバ

        public IEnumerator<Document> GetEnumerator()
        {
            // Each call returns a new enumerator object built from the same database and handle.
            return new DocumentEnumerator(db, hCol);
        }

        #endregion

        #region IEnumerable メンバ

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
