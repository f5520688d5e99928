using System;
using System.Collections.Generic;
using MOSSConverter.MiviVio.Documents;

namespace MOSSConverter.MiviVio.Items
{
    /// <summary>
    /// ItemCollection
    /// </summary>
    public class ItemCollection : ICollection<Item>, System.Collections.IEnumerable
    {
        /// <summary>
        /// The document object this item belongs to.
        /// </summary>
        Document doc;

        /// <summary>
        /// The note handle for the note containing the items.
        /// </summary>
        IntPtr hNote;

        /// <summary>
        /// Name of the item, if filtering for a specific item.
        /// </summary>
        string sName;

        /// <summary>
        /// With no name filter, enumeration yields every item of the note.
        /// </summary>
        internal ItemCollection(Document doc, IntPtr hNote)
            : this(doc, hNote, null)
        {
        }

        /// <summary>
        /// A non-null name limits enumeration to items of that name, which affects Count, Contains
        /// and CopyTo alike.
        /// </summary>
        internal ItemCollection(Document doc, IntPtr hNote, string sName)
        {
            this.doc = doc;
            this.hNote = hNote;
            this.sName = sName;
        }

        public void Add(Item item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(Item item)
        {
            // Nothing is cached, so each call walks the note's items again from the start. Each
            // walk makes new Item objects, so an item is matched by its document and item block.
            foreach (Item current in this)
            {
                if (item != null && item.Document == doc && current.bidItem.Equals(item.bidItem))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Performs no bounds check beforehand; a short array fails partway through with some
        /// elements already written.
        /// </summary>
        public void CopyTo(Item[] array, int arrayIndex)
        {
            foreach (Item current in this)
            {
                array[arrayIndex++] = current;
            }
        }

        /// <summary>
        /// Counted by full enumeration, so this costs a walk over the items on every read.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (Item current in this)
                {
                    count++;
                }
                return count;
            }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool Remove(Item item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each call creates a new enumerator, so separate loops over the same collection do not
        /// share a position.
        /// </summary>
        public IEnumerator<Item> GetEnumerator()
        {
            return new ItemEnumerator(doc, hNote, sName);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
