/*
 * Reads a link record: the fixed header supplies a link ID, and the trailing string supplies
 * comment, hint and anchor. The link text is looked up by that ID in the document's link list on
 * first use and cached, and LinkType classifies it as an anchor, note, view or database link.
 */
using System;
using System.Runtime.InteropServices;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDLink2 : CDRecord
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Tag
        {
            public WSIG Header;
            public ushort LinkID;
        }

        /// <summary>
        /// What exactly this link points to.
        /// </summary>
        public enum LinkTypeEnum
        {
            Anchor,
            Note,
            View,
            Database,
            Unknown
        }

        /// <summary>
        /// The actual structure.
        /// </summary>
        CDLink2.Tag tag;

        private string sComment;
        private string sHint;
        private string sAnchor;
        private string sNotesLink;

        internal CDLink2(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            this.tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));

            // Offset and remaining length both move past the fixed header, so only the trailing
            // string bytes are read.
            uint offset = (uint)Marshal.SizeOf(typeof(Tag));
            dwRecordLen -= (uint)Marshal.SizeOf(typeof(Tag));

            string sOut;
            // An error code from the native read becomes an exception here, before sOut is used.
            ushort error = ObtaNixNative.GetCDRecordString(lpvRecord, offset, dwRecordLen, out sOut);
            ObtaNixException.ThrowExceptionIfError(error);

            // Fields are NUL-separated in the order comment, hint, anchor, and a missing trailing
            // field becomes empty, so "c\0h" gives hint "h" and an empty anchor.
            String[] parameters = sOut.Split(new char[] { '\0' });
            this.sComment = parameters.Length >= 1 ? parameters[0] : String.Empty;
            this.sHint = parameters.Length >= 2 ? parameters[1] : String.Empty;
            this.sAnchor = parameters.Length >= 3 ? parameters[2] : String.Empty;
        }

        public string Comment
        {
            get { return this.sComment; }
        }

        public string Hint
        {
            get { return this.sHint; }
        }

        public string Anchor
        {
            get { return this.sAnchor; }
        }

        /// <summary>
        /// Gets the notes streamed linkname for this item.
        /// </summary>
        private void GetNotesLink()
        {
            LinkListItem li = this.Item.Document.LinkList;
            if (li != null)
            {
                this.sNotesLink = (string)li.Values[this.tag.LinkID];
            }
            else
            {
                this.sNotesLink = String.Empty;
            }
        }

        /// <summary>
        /// The notes streamed link for this item.
        /// </summary>
        public virtual string NotesLink
        {
            get
            {
                // Null means the lookup has not run yet, and a missing link list yields an empty
                // string.
                if (this.sNotesLink == null)
                {
                    this.GetNotesLink();
                }
                return this.sNotesLink;
            }
        }

        /// <summary>
        /// What exactly this link points to.
        /// </summary>
        public virtual LinkTypeEnum LinkType
        {
            get
            {
                string[] parts = this.NotesLink.Split(new char[] { '/' });
                // Only a link of exactly six slash-separated parts is classified; anything else,
                // including the empty string, is Unknown.
                if (parts.Length != 6)
                {
                    return LinkTypeEnum.Unknown;
                }
                // Checks run from the last part inward: a non-zero sixth part means a note,
                // refined to Anchor when anchor text was read.
                if (parts[5] != "00000000000000000000000000000000")
                {
                    if (this.sAnchor != String.Empty)
                    {
                        return LinkTypeEnum.Anchor;
                    }
                    return LinkTypeEnum.Note;
                }
                else if (parts[4] != "00000000000000000000000000000000")
                {
                    // The sixth part is all zeros here, so a non-zero fifth part marks a view.
                    return LinkTypeEnum.View;
                }
                else
                {
                    // With both parts all zeros, the database itself is the target.
                    return LinkTypeEnum.Database;
                }
            }
        }
    }
}
