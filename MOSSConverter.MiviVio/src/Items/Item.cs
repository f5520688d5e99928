/*
 * Holds a note item's metadata and gives lazy access to its decoded value. NewInstance maps the
 * item's data type to a concrete subclass. The constructor fetches the name, flags, value block id
 * and value length natively and throws on a nonzero return code. Value and Values each call their
 * abstract producer once and cache the result. GetFirstValue and GetValueValues let a subclass
 * derive one view from the other, and GetTextValue has the native layer render the raw value block
 * as text.
 */
using System;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Documents;
namespace MOSSConverter.MiviVio.Items {
  public abstract class Item {
    readonly Document doc;
    readonly ItemType wDataType;
    readonly ItemFlag wFlags;
    internal readonly BLOCKID bidItem;
    readonly string sName;
    internal readonly BLOCKID bidValue;
    protected readonly uint dwValueLen;
    /// <summary>
    /// Never returns null: Text and UserId share TextItem, type 0 maps to UnknownItem, and any type
    /// not listed falls through to UnexpectedItem.
    /// </summary>
    internal static Item NewInstance(Document doc, ItemType wDataType, BLOCKID bidItem) {
      // Factory method to instantiate the appropriate item class
      Item item;
      switch (wDataType) {
        case ItemType.Text: // 0x0500
        case ItemType.UserId: // 0x0700
          item = new TextItem(doc, wDataType, bidItem);
          break;
        case ItemType.TextList: // 0x0501
          item = new TextListItem(doc, wDataType, bidItem);
          break;
        case ItemType.Number: // 0x0300
          item = new NumberItem(doc, wDataType, bidItem);
          break;
        case ItemType.NumberRange: // 0x0301
          item = new NumberRangeItem(doc, wDataType, bidItem);
          break;
        case ItemType.Time: // 0x0400
          item = new TimeItem(doc, wDataType, bidItem);
          break;
        case ItemType.TimeRange: // 0x0401
          item = new TimeRangeItem(doc, wDataType, bidItem);
          break;
        case ItemType.Composite: // 0x0001: A rich text item
          item = new CompositeItem(doc, wDataType, bidItem);
          break;
        case ItemType.InvalidOrUnknown: // 0
          item = new UnknownItem(doc, wDataType, bidItem);
          break;
        case ItemType.ViewFormat: // 0x0005
          item = new ViewFormatItem(doc, wDataType, bidItem);
          break;
        case ItemType.Object: // 0x0003
          item = new ObjectItem(doc, wDataType, bidItem);
          break;
        case ItemType.NoteRefList: // 0x0004
          item = new RefListItem(doc, wDataType, bidItem);
          break;
        case ItemType.NoteLinkList: // 0x0007
          item = new LinkListItem(doc, wDataType, bidItem);
          break;
        case ItemType.UserData: // 0x000E
          item = new UserDataItem(doc, wDataType, bidItem);
          break;
        case ItemType.Formula: // 0x0600
          item = new FormulaItem(doc, wDataType, bidItem);
          break;
        default:
          item = new UnexpectedItem(doc, wDataType, bidItem);
          break;
      }
      return item;
    }
    internal Item(Document doc, ItemType wDataType, BLOCKID bidItem) {
      this.doc = doc;
      this.wDataType = wDataType;
      this.bidItem = bidItem;
      // The document handle must still be open here, because the name, flags, value block and
      // length are read from it right away.
      ushort wRC = ObtaNixNative.GetItemInfoDetail(doc.Handle, bidItem,
          out this.sName, out this.wFlags, out this.bidValue, out this.dwValueLen);
      ObtaNixException.ThrowExceptionIfError(wRC);
    }
    internal Document Document {
      get {
        return doc;
      }
    }
    internal BLOCKID ValueBlockId {
      get {
        return bidValue;
      }
    }
    internal uint ValueLength {
      get {
        return dwValueLen;
      }
    }
    public virtual string Name {
      get {
        return sName;
      }
    }
    public virtual ItemType Type {
      get {
        return wDataType;
      }
    }
    public virtual ItemFlag Flags {
      get {
        return wFlags;
      }
    }
    /// <summary>
    /// A separate flag, rather than a null check, lets a null result from GetValue be cached too,
    /// so GetValue runs at most once.
    /// </summary>
    bool fValueCached = false;
    object oValue = null;
    public object Value {
      get {
        if (!fValueCached) {
          oValue = GetValue();
          fValueCached = true;
        }
        return oValue;
      }
    }
    protected abstract object GetValue();
    /// <summary>
    /// Suits a subclass whose GetValue is just the first element. That subclass must implement
    /// GetValues itself, since GetValueValues reads Value and the two would call each other
    /// endlessly.
    /// </summary>
    protected virtual object GetFirstValue() {
      object[] value = Values;
      if (value.Length > 0)
        return value[0];
      else
        return null;
    }
    protected virtual string GetTextValue() {
      string sText;
      // The conversion works from the stored type, value block and length, and any nonzero return
      // code is turned into an exception.
      ushort wRC = ObtaNixNative.GetItemConvertedText(wDataType, bidValue, dwValueLen, out sText);
      ObtaNixException.ThrowExceptionIfError(wRC);
      return sText;
    }
    /// <summary>
    /// Cached the same way as Value, so an empty or null array from GetValues is also kept.
    /// </summary>
    bool fValuesCached = false;
    object[] oValues = null;
    public object[] Values {
      get {
        if (!fValuesCached) {
          oValues = GetValues();
          fValuesCached = true;
        }
        return oValues;
      }
    }
    protected abstract object[] GetValues();
    /// <summary>
    /// Wraps the single Value as a one-element array, or gives an empty array when Value is null.
    /// </summary>
    protected virtual object[] GetValueValues() {
      object oValue = Value;
      if (oValue == null)
        return new object[0];
      else
        return new object[] { oValue };
    }
  }
}
