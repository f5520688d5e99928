/*
 * Wraps a design note and picks its class from the document type: forms become FormDocument, views
 * become ViewDocument, and anything else stays a plain DesignDocument. NewInstance reads the
 * note's design-flag string through the native layer once and passes it to the constructor, where
 * it stays fixed. The flag helpers test whether characters occur in that string. Names are read
 * lazily from the $TITLE item and cached. Title is the first of those names.
 */
using System;
using System.Collections.Generic;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Databases;
using MOSSConverter.MiviVio.Items;
namespace MOSSConverter.MiviVio.Documents {
  public class DesignDocument : Document {
    protected const char DESIGN_FLAG_SUBFORM = 'U';
    protected const char DESIGN_FLAG_FOLDER_VIEW = 'F';
    protected const char DESIGN_FLAG_CALENDAR_VIEW = 'c';
    protected const string DESIGN_FLAGS_SUBCLASS = "UW#yi@GFXstmzk=Kg%";
    readonly string sDesignFlags;
    internal static DesignDocument NewInstance(Database db, IntPtr hNote, DocumentType wType) {
      // Only the masked bits choose the subclass; the unmasked wType is still handed to the
      // constructor.
      DocumentType wDesignType = wType & (DocumentType)TYPEMASK;
      string sDesignFlags;
      ushort wRC = ObtaNixNative.GetDocumentDesignFlags(hNote, out sDesignFlags);
      // On a failing return code the native note handle is closed before the exception is thrown,
      // so no object is left owning it.
      if (wRC != 0) {
        ObtaNixNative.CloseDocument(hNote);
        ObtaNixException.ThrowExceptionIfError(wRC);
      }
      switch (wDesignType) {
        case DocumentType.Form:
          return new FormDocument(db, hNote, wType, sDesignFlags);
        case DocumentType.View:
          return new ViewDocument(db, hNote, wType, sDesignFlags);
        default:
          return new DesignDocument(db, hNote, wType, sDesignFlags);
      }
    }
    protected static bool HasDesignFlag(string sDesignFlags, char cCheckFlag) {
      // A flag counts as set if its character occurs anywhere in the string, whatever its
      // position.
      int iIndex = sDesignFlags.IndexOf(cCheckFlag);
      return iIndex >= 0;
    }
    protected static bool HasDesignFlagsAll(string sDesignFlags, string sCheckFlags) {
      // An empty sCheckFlags yields true here, while HasDesignFlagsAny yields false for it because
      // IndexOfAny finds nothing.
      foreach (char cCheckFlag in sCheckFlags)
        if (!HasDesignFlag(sDesignFlags, cCheckFlag))
          return false;
      return true;
    }
    protected static bool HasDesignFlagsAny(string sDesignFlags, string sCheckFlags) {
      char[] cCheckFlags = sCheckFlags.ToCharArray();
      int iIndex = sDesignFlags.IndexOfAny(cCheckFlags);
      return iIndex >= 0;
    }
    internal DesignDocument(Database db, IntPtr hNote, DocumentType wType, string sDesignFlags)
      : base(db, hNote, wType) {
      this.sDesignFlags = sDesignFlags;
    }
    public override string Title {
      get {
        // Names always holds at least one entry, so index 0 exists; for a title "Main | M" this
        // returns "Main".
        return Names[0];
      }
    }
    public virtual string DesignFlags {
      get {
        return sDesignFlags;
      }
    }
    /// <summary>
    /// Stays null until Names is first read, then holds the cached result.
    /// </summary>
    string[] sNames = null;
    protected virtual string[] GetNames() {
      List<string> names = new List<string>();
      Item iTitle = GetItem("$TITLE");
      if (iTitle != null) {
        // $Title can be text or text list
        if (iTitle.Type == ItemType.Text) {
          // text with aliases that are delimited by |
          foreach (string sName in ((string)iTitle.Value).Split(new char[] { '|' }))
            names.Add(sName.Trim());
        } else if (iTitle.Type == ItemType.TextList)
          names.AddRange((string[])iTitle.Values);
      }
      // A text $TITLE that is empty still splits into one empty name, so only a missing item or an
      // empty list falls back to UNID.
      if (names.Count == 0)
        names.Add(UNID); // if there is no title, use the UNID instead
      return names.ToArray();
    }
    public virtual string[] Names {
      get {
        if (sNames == null)
          sNames = GetNames();
        return sNames;
      }
    }
  }
}
