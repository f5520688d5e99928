/*
 * Steps through the items of an open note, optionally limited to one name. The first MoveNext
 * fetches the first item, and later calls fetch the item after the previous block ID. The native
 * calls write the new block ID and data type straight into the fields, and Current builds a new
 * Item from them on each read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObtaNixNative = MOSSConverter.MiviVio.Native.ObtaNixNative;
using MOSSConverter.MiviVio.Databases;
using MOSSConverter.MiviVio.Documents;
using Native=MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.Items
{
    public class ItemEnumerator : IEnumerator<Item>
    {
        private Documents.Document doc;
        private IntPtr hNote;
        private string sName;
        private Native.BLOCKID bidItem;
        private ConverterSchemas.ItemType wDataType;

        /// <summary>
        /// Passes a null name to the full constructor.
        /// </summary>
        internal ItemEnumerator(Documents.Document doc, IntPtr hNote)
            : this(doc, hNote, null)
        {
        }

        /// <summary>
        /// Reset sets this back to true, so the next MoveNext starts from the first item again.
        /// </summary>
        private bool fBeforeFirst = true;
        internal ItemEnumerator(Documents.Document doc, IntPtr hNote, string sName)
        {
            this.doc = doc;
            this.hNote = hNote;
            this.sName = sName;
        }

        #region IEnumerator<Item> メンバ

        public Item Current
        {
            get
            {
                return Item.NewInstance(this.doc, this.wDataType, this.bidItem);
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
            get
            {
                return this.Current;
            }
        }

        public bool MoveNext()
        {
            UInt16 sts;
            if ( this.fBeforeFirst )
            {
                sts = ObtaNixNative.GetItemInfoFirst(this.hNote, this.sName,
                                           out this.bidItem, out this.wDataType);
                // The flag clears only on success; if the first call fails, the flag stays set and
                // the next call tries the first item again.
                if ( sts == 0 )
                {
                    this.fBeforeFirst = false;
                }
            } else {
                sts = ObtaNixNative.GetItemInfoNext(this.hNote, this.bidItem, this.sName,
                                           out this.bidItem, out this.wDataType);
            }
            // A status whose error code is 546 ends the enumeration with false; any other non-zero
            // status throws.
            if (ObtaNixNative.GetErrorCode(sts) == 546)
            {
                return false;
            }
            ObtaNixException.ThrowExceptionIfError(sts);
            return true;
        }

        public void Reset()
        {
            this.fBeforeFirst = true;
        }

        #endregion
    }
}
