using System;
using System.Collections.Generic;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Databases;
using MOSSConverter.MiviVio.Items;

namespace MOSSConverter.MiviVio.Documents
{
    /// <summary>
    /// A document that is a Notes view.
    /// </summary>
    public class ViewDocument : DesignDocument
    {
        /// <summary>
        /// Creates a new document.
        /// </summary>
        /// <param name="db">The database this document exists in.</param>
        /// <param name="hNote">The note handle for the underlying document.</param>
        /// <param name="wType">The type of document.</param>
        /// <param name="sDesignFlags">String of designator flags for this document.</param>
        internal ViewDocument(Database db, IntPtr hNote, DocumentType wType, string sDesignFlags)
            : base(db, hNote, wType, sDesignFlags)
        {
        }

        /// <summary>
        /// Returns true if this is a view (not a folder or calendar).
        /// </summary>
        public virtual bool IsView
        {
            get
            {
                // A view is anything that carries none of the subclass design flags, which covers
                // folders and calendars.
                return !HasDesignFlagsAny(DesignFlags, DESIGN_FLAGS_SUBCLASS);
            }
        }

        /// <summary>
        /// Returns true if this is a folder.
        /// </summary>
        public virtual bool IsFolder
        {
            get
            {
                // Folder and calendar checks test one flag each and are independent, so both could
                // be true on the same design.
                return HasDesignFlag(DesignFlags, DESIGN_FLAG_FOLDER_VIEW);
            }
        }

        /// <summary>
        /// Returns true if this is a calendar.
        /// </summary>
        public virtual bool IsCalendar
        {
            get
            {
                return HasDesignFlag(DesignFlags, DESIGN_FLAG_CALENDAR_VIEW);
            }
        }

        /// <summary>
        /// The list of columns (ViewFormatItemColumn).
        /// </summary>
        public virtual IList<ViewFormatItemColumn> Columns
        {
            get
            {
                // The cast fails if the "$ViewFormat" item exists but is not a ViewFormatItem;
                // only a missing item yields null.
                ViewFormatItem vfi = (ViewFormatItem)this.GetItem("$ViewFormat");
                if (vfi == null)
                {
                    // A design without a view format gives an empty, freshly allocated list rather
                    // than null.
                    return new List<ViewFormatItemColumn>();
                }
                return vfi.Columns;
            }
        }
    }
}
