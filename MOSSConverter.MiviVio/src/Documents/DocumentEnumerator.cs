/*
 * Walks the entries of an open native collection, one note ID per step. MoveNext asks the native
 * call for the next entry from the stored position, which the call advances, and keeps the
 * returned ID. Current then builds a fresh Document for that ID each time it is read. The
 * constructor and Reset both rewind the position to the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObtaNixNative = MOSSConverter.MiviVio.Native.ObtaNixNative;
using Native=MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.Documents
{
    public class DocumentEnumerator : IEnumerator<Document>
    {
        private Databases.Database db;
        private ushort hCol;
        private Native.COLLECTIONPOSITION cp = new Native.COLLECTIONPOSITION();
        private uint nidCurrent;

        internal DocumentEnumerator(Databases.Database db, ushort hCol)
        {
            this.hCol = hCol;
            this.db = db;
            this.cp.Reset();
        }

        #region IEnumerator<Document> メンバ

        /// <summary>
        /// Nothing is cached: reading Current twice creates two Document objects for the same ID.
        /// </summary>
        public Document Current
        {
            get
            {
                return Document.NewInstance(this.db, this.nidCurrent);
            }
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
        }

        #endregion

        #region IEnumerator メンバ

        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        public bool MoveNext()
        {
            bool entryFound;
            UInt16 sts = ObtaNixNative.NextDocumentCollectionEntry(this.hCol, ref this.cp,
                                                                 out this.nidCurrent, out entryFound);
            // A non-zero status throws instead of ending the loop; the loop ends only when the
            // found flag is false.
            ObtaNixException.ThrowExceptionIfError(sts);
            return entryFound;
        }

        public void Reset()
        {
            this.cp.Reset();
        }

        #endregion
    }
}
