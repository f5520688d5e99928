using System;
using System.Collections.Generic;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Databases;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.CDRecords;
using MOSSConverter.MiviVio.Files;
using System.IO;

namespace MOSSConverter.MiviVio.Documents
{
	/// <summary>
	/// Encapsulates a Lotus Notes document.
	/// </summary>
	public class Document : IDisposable
	{
		private Database db;
		private IntPtr hDB;
		private IntPtr hNote;
		private DocumentType wType;
		private bool fDisposed;
		protected List<Item> lstAllItem;
		// 文書クラスのビット (Default と Private を除く)
		internal const ushort TYPEMASK = 0x6FFF;

		/// <summary>Creates a new Document instance.</summary>
		internal static Document NewInstance(Database db, uint nid)
		{
			IntPtr hNote;
			ushort wResult = ObtaNixNative.OpenDocument(db.Handle, nid, out hNote);
			ObtaNixException.ThrowExceptionIfError(wResult);

			ushort wType;
            // If the class cannot be read, the note handle is closed before throwing, because no
            // Document owns it yet to release it.
            if ((wResult = ObtaNixNative.GetDocumentClass(hNote, out wType)) != 0)
			{
                ObtaNixNative.CloseDocument(hNote);
                ObtaNixException.ThrowExceptionIfError(wResult);
			}

            // Only the masked bits choose the subclass; the full flag word is still passed on so
            // IsDefault and IsPrivate can test Default and Private.
            DocumentType wDocType = (DocumentType)(wType & TYPEMASK);
			Document note;
            if (wDocType == DocumentType.Document)
            {
                note = new DataDocument(db, hNote, (DocumentType)wType);
            }
            else
            {
                note = DesignDocument.NewInstance(db, hNote, (DocumentType)wType);
            }
			return note;
		}

        protected readonly Dictionary<string, List<Item>> dicNamedItems = new Dictionary<string, List<Item>>();

		internal Document(Database db, IntPtr hNote, DocumentType wType)
		{
			this.db = db;
			this.hDB = db.Handle;
			this.hNote = hNote;
            this.wType = wType;
		}

		~Document()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool fDisposing)
		{
			if (fDisposed)
				return;

			// The handle is zeroed before the error check, so a native failure still leaves
			// nothing for a later call or the finalizer to close.
			if (hNote != IntPtr.Zero)
			{
				ushort wResult = ObtaNixNative.CloseDocument(hNote);
				hNote = IntPtr.Zero;
				// From the finalizer a failed close is not thrown: it would end the process.
				if (fDisposing)
					ObtaNixException.ThrowExceptionIfError(wResult);
			}

			fDisposed = true;
		}

		/// <summary>Gets the document handle.</summary>
		internal IntPtr Handle
		{
			get
			{
				return hNote;
			}
		}

		/// <summary>Gets the owner database.</summary>
		internal Database Database
		{
			get
			{
				return db;
			}
		}

		/// <summary>
		/// Gets the unid of the document.
		/// </summary>
		public virtual string UNID
		{
			get
			{
				string strUnid;
				ushort wResult = ObtaNixNative.GetDocumentUNID(hNote, out strUnid);
				ObtaNixException.ThrowExceptionIfError(wResult);
				return strUnid;
			}
		}

		/// <summary>
		/// Gets the parent unid of the document.
        /// Returns null if the document has no parent.
		/// </summary>
		public virtual string ParentUNID
		{
			get
			{
				Item item = GetItem("$REF");
                if (item == null)
                    return null;
                else
                    return (string)item.Value;
			}
		}

		/// <summary>
		/// Gets the type of the document.
		/// </summary>
		public virtual DocumentType Type
		{
			get
			{
                return (DocumentType)((ushort)wType & TYPEMASK);
			}
		}

		/// <summary>
		/// Gets whether the document's DB or Template is the default DB or Template.
		/// </summary>
		public virtual bool IsDefault
		{
			get
			{
                return (wType & DocumentType.Default) != 0;
			}
		}

		/// <summary>
		/// Gets whether the document is private.
		/// </summary>
		public virtual bool IsPrivate
		{
			get
			{
				return ((wType & DocumentType.Private) != 0);
			}
		}

		/// <summary>
		/// Gets the name of the author of the document.
		/// </summary>
		public virtual string Author
		{
			get
			{
				string strName;
				ushort wResult = ObtaNixNative.GetDocumentAuthor(hNote, out strName);
                // Error code 546 does not throw: the author falls back to the first value of
                // $UpdatedBy, or null when that item is absent.
                if (ObtaNixNative.GetErrorCode(wResult) == 546)
                {
                    Item item = GetItem("$UpdatedBy");
                    strName = (item != null) ? (string)item.Value : null;
                }
                else
                {
                    ObtaNixException.ThrowExceptionIfError(wResult);
                }
				return strName;
			}
		}

		/// <summary>
		/// Gets the date and time that the document was created.
		/// </summary>
		public virtual DateTime Created
		{
			get
			{
				string strDate;
				ushort wResult = ObtaNixNative.GetDocumentCreated(hNote, out strDate);
				ObtaNixException.ThrowExceptionIfError(wResult);
				return DateTime.Parse(strDate);
			}
		}

		/// <summary>
		/// Gets who edited the document last time.
		/// </summary>
		public virtual string UpdatedBy
		{
			get
			{
                Item item = GetItem("$UpdatedBy");
                if (item == null) return null;
                object[] avNames = item.Values;
                // The last entry of $UpdatedBy is taken; an empty list gives null.
                return (avNames.Length > 0) ? (string)avNames[avNames.Length - 1] : null;
			}
		}

		/// <summary>
		/// Gets the date and time that the document was modified.
		/// </summary>
		public virtual DateTime Modified
		{
			get
			{
				string strDate;
				ushort wResult = ObtaNixNative.GetDocumentModified(hNote, out strDate);
				ObtaNixException.ThrowExceptionIfError(wResult);
				return DateTime.Parse(strDate);
			}
		}

		/// <summary>
		/// Gets the date and time that the document was last accessed.
		/// </summary>
		public virtual DateTime Accessed
		{
			get
			{
				string strDate;
				ushort wResult = ObtaNixNative.GetDocumentAccessed(hNote, out strDate);
				ObtaNixException.ThrowExceptionIfError(wResult);
				return DateTime.Parse(strDate);
			}
		}

		/// <summary>
		/// Gets the name of the document.
		/// </summary>
		public virtual string Title
		{
			get
			{
				// The title is the UNID unless a subclass overrides it.
				return UNID;
			}
		}

		#region Items

		private void ScanItems()
		{
			// lstAllItem doubles as the scanned flag; callers run ScanItems only while it is null,
			// and dicNamedItems is not cleared here, so a second run would add every item twice.
			lstAllItem = new List<Item>();
			ItemCollection items = new ItemCollection(this, hNote);
            foreach( Item item in items)
            {
                // Names are keyed upper-cased with the current culture, so lookups through GetItem
                // and GetItems are case-insensitive.
                string name = item.Name.ToUpper();
                List<Item> list;
                if (!dicNamedItems.TryGetValue(name, out list))
                {
                    list = new List<Item>();
                    dicNamedItems.Add(name, list);
                }
                // A later composite item with an already seen name is merged into the first one:
                // its CD records are appended in document order, its own list is emptied and
                // RootItem points at the first. It stays in dicNamedItems but not in lstAllItem,
                // so Items shows one combined field.
                if (item is CompositeItem && list.Count > 0)
                {
                    CompositeItem ci = (CompositeItem)list[0];
                    CompositeItem ciSource = (CompositeItem)item;
                    // Merge
                    ci.CDRecords.AddRange(ciSource.CDRecords);
                    ciSource.CDRecords.Clear();
                    ciSource.RootItem = ci;
                }
                else
                {
                    lstAllItem.Add(item);
                }
                list.Add(item);
            }
		}

		/// <summary>
		/// Gets all items in the document.
		/// </summary>
		public virtual ICollection<Item> Items
		{
			get
			{
				if (lstAllItem == null)
				{
					ScanItems();
				}
                return lstAllItem;
			}
		}

		/// <summary>
		/// Gets items with the specified name in the document.
		/// </summary>
		public virtual ICollection<Item> GetItems(string sName)
		{
			if (lstAllItem == null)
			{
				ScanItems();
			}
            sName = sName.ToUpper();
            List<Item> li;
            if (!dicNamedItems.TryGetValue(sName, out li ))
                li = new List<Item>(0);
            // The returned list is the one held in dicNamedItems, not a copy; an unknown name
            // gives a new empty list.
            return li;
		}

		/// <summary>
		/// Gets an item with the specified name, or null if no such item can be found.
		/// </summary>
		public virtual Item GetItem(string sName)
		{
			if (lstAllItem == null)
			{
				ScanItems();
			}
            sName = sName.ToUpper();
            List<Item> li;
            if (!dicNamedItems.TryGetValue(sName, out li))
                return null;
            else if (li.Count == 0)
                return null;
            else
                return li[0];
        }

        /// <summary>
        /// Gets the names held in text items with the specified flags in the document.
        /// </summary>
        protected virtual string[] GetNames(ItemFlag flags)
        {
            List<string> lst = new List<string>();
            foreach (Item item in Items)
            {
                // Only TEXT and TEXTLIST items count, and every bit in flags must be set on the
                // item.
                if (item.Type == ItemType.Text || item.Type == ItemType.TextList)
                {
                    if ((item.Flags & flags) == flags)
                    {
                        foreach (string s in item.Values)
                        {
                            // Null and empty names are dropped and duplicates removed with an
                            // ordinal, case-sensitive match, keeping first-seen order.
                            if (s != null && s.Length > 0 && !lst.Contains(s))
                                lst.Add(s);
                        }
                    }
                }
            }
            return lst.ToArray();
        }

        /// <summary>
        /// Gets the reader names of the document.
        /// </summary>
        public virtual string[] Readers
        {
            get
            {
                // Computed once and cached for the life of the instance.
                if (sReaders == null)
                {
                    sReaders = GetNames(ItemFlag.Readers);
                }
                return sReaders;
            }
        }

        /// <summary>
        /// Gets the read/write names of the document.
        /// </summary>
        public virtual string[] ReadWriters
        {
            get
            {
                if (sReadWriters == null)
                {
                    sReadWriters = GetNames(ItemFlag.ReadWriters);
                }
                return sReadWriters;
            }
        }

        private string[] sReaders;
        private string[] sReadWriters;

		#endregion

		#region Linked Files (Images)

        private void ScanFiles()
        {
            lstFile = new List<ISavable>();
            foreach (Item item in Items)
            {
                // An item can be both a savable file and a holder of others, in which case it and
                // its files are all listed.
                if (item is ISavable)
                {
                    lstFile.Add((ISavable)item);
                }
                if (item is IHasSavables)
                {
                    lstFile.AddRange(((IHasSavables)item).Files);
                }
            }
        }

		/// <summary>
		/// Gets a collection of embedded files (images, not bitmaps).
		/// </summary>
		public virtual ICollection<ISavable> Files
		{
			get
			{
				if (lstFile == null)
				{
					ScanFiles();
				}
                return lstFile;
			}
		}

        private List<ISavable> lstFile;

        internal virtual int NewImageFileNo()
        {
            // Numbers start at 1 and count per document instance.
            return ++iImageFileNo;
        }

        private int iImageFileNo = 0;

		private bool CheckUnique(string sName)
		{
            // A linear, case-insensitive scan over the names already assigned, so a candidate is
            // compared only with earlier targets.
            foreach (string sUniqueName in dicUniqueName.Values)
			{
                if (string.Equals(sUniqueName, sName, StringComparison.OrdinalIgnoreCase))
					return false;
			}
			return true;
		}

		private void ScanFileNames()
		{
			dicOriginalName = new Dictionary<string,string>();
			dicUniqueName = new Dictionary<string,string>();
			foreach (Item item in this.Items)
			{
				if (item is CompositeItem)
				{
					foreach (CDRecord cdr in ((CompositeItem)item).CDRecords)
					{
						if (cdr is CDHotSpotBegin)
						{
							CDHotSpotBegin hsb = (CDHotSpotBegin)cdr;
							if (hsb.HotSpotType == CDHotSpotBegin.TypeEnum.FILE)
							{
								// Texts[0] is the key callers pass in and Texts[1] the stored file
								// name. Add throws ArgumentException if the same key appears
								// twice.
								string original = hsb.Texts[0];
								string source = hsb.Texts[1];
								dicOriginalName.Add(original, source);
								source = source.Trim();
								int i = 1;
                                string target = source;
                                while (true)
                                {
                                    if (CheckUnique(target))
                                    {
                                        break;
                                    }
                                    else if (i >= 1000)
                                    {
                                        target = Guid.NewGuid().ToString() + (Path.GetExtension(source));
                                        break;
                                    }
                                    else
                                    {
                                        // The suffix is built from the trimmed source each time,
                                        // so it never stacks: "a.txt" becomes "a(1).txt", then
                                        // "a(2).txt" and so on.
                                        string name = Path.GetFileNameWithoutExtension(source);
                                        string ext = Path.GetExtension(source);
                                        target = string.Format("{0}({1}){2}", name, i++, ext);
                                    }
                                }
								// The unique name is stored under the original key, while
								// dicOriginalName keeps the untrimmed source.
								dicUniqueName.Add(original, target);
							}
						}
					}
				}
			}
		}

		internal virtual string GetOriginalFileName(string sFileName)
		{
			// ScanFileNames fills both dictionaries, so either null check triggers the scan.
			if (dicOriginalName == null)
			{
				ScanFileNames();
			}
            string target;
			// A name not found among file hotspots is returned unchanged.
			if (!dicOriginalName.TryGetValue(sFileName, out target))
				return sFileName;
			return target;
		}

		internal virtual string GetUniqueFileName(string sFileName)
		{
			if (dicUniqueName == null)
			{
				ScanFileNames();
			}
            string target;
			if (dicUniqueName.TryGetValue(sFileName, out target))
				return target;
			// A name not found is only trimmed, matching the trimming applied to hotspot names.
			return sFileName.Trim();
		}

        private Dictionary<string, string> dicOriginalName;

        private Dictionary<string, string> dicUniqueName;

		#endregion

		#region Font info

        private void ScanFontFaces()
        {
            dicFontFace = new Dictionary<int, string>();
            // Ids 0 to 4 are always the five default faces, each passed through the database font
            // mappings.
            dicFontFace.Add(0, MapFontFace("Default Serif") );
            dicFontFace.Add(1, MapFontFace("Default Sans Serif") );
            dicFontFace.Add(2, MapFontFace("Default MultiLingual") );
            dicFontFace.Add(3, MapFontFace("Default User Interface") );
            dicFontFace.Add(4, MapFontFace("Default Monospace") );

            Item item = GetItem("$Fonts");
            if (item == null)
                return;
            if (item.Type == ItemType.Composite)
            {
                // In rich text form, each record's face table adds its ids directly.
                foreach (CDFontTable ft in ((CompositeItem)item).CDRecords)
                {
                    foreach (KeyValuePair<int, string> kvp in ft.FontFaces)
                    {
                        dicFontFace.Add( kvp.Key, MapFontFace(kvp.Value) );
                    }
                }
            }
            else if (item.Type == ItemType.TextList)
            {
                string[] names = (string[])item.Values;
                // In list form the entries come in triples whose third element is the face name,
                // with ids continuing from 5. Six entries give ids 5 and 6 from names[2] and
                // names[5]; a trailing partial triple is ignored.
                for (int i = 0; i < names.Length / 3; i++)
                {
                    dicFontFace.Add(i + 5, MapFontFace(names[i * 3 + 2]) );
                }
            }
            else
            {
                // Any other item type for $Fonts is rejected.
                throw new NotSupportedException();
            }
        }

        private string MapFontFace(string sFace)
        {
            string sMappedFace;
            // Faces with no mapping are kept as they are.
            if (this.Database.FontMappings.TryGetValue(sFace, out sMappedFace))
                return sMappedFace;
            else
                return sFace;
        }

		/// <summary>
		/// Gets a mapping from font style id to font name.
		/// </summary>
		public virtual IDictionary<int, string> FontFaces
		{
			get
			{
				if (dicFontFace == null)
				{
					ScanFontFaces();
				}
                return dicFontFace;
			}
		}

        private Dictionary<int, string> dicFontFace;

		#endregion

		#region Link List

		/// <summary>
		/// Gets the link list item.
		/// </summary>
		internal virtual LinkListItem LinkList
		{
			get
			{
				// Forms keep their links in $FormLinks, other documents in $Links; null when the
				// item is absent.
				string sName = (Type == DocumentType.Form) ? "$FormLinks" : "$Links";
				return (LinkListItem)GetItem(sName);
			}
		}

		#endregion
	}
}
