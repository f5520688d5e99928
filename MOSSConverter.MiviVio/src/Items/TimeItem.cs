/*
 * Reads a time item's value through the native layer and returns it as a DateTime, or null when
 * the native call gives back an empty string; multi-value reads are handed to the base class.
 */
using System;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Items
{
    public class TimeItem : Item
    {
        #region Constructors
        internal TimeItem(Document doc, ItemType wDataType, BLOCKID bidItem) : base(doc, wDataType, bidItem) { }
        #endregion Constructors

        #region ItemMethods
        protected override object GetValue()
        {		
            string sValue;
            UInt16 iStatus = ObtaNixNative.GetItemTimeValue (bidValue, out sValue);
            ObtaNixException.ThrowExceptionIfError(iStatus);
            // An empty string stands for no stored time, so null is returned rather than letting
            // DateTime.Parse throw on empty input.
            if (sValue.Length > 0)
            {
                return DateTime.Parse(sValue);
            }
            return null;
        }
        #endregion ItemMethods
        #region ItemPropertyMethods
        protected override Object[] GetValues()
        {
            return base.GetValueValues();
        }
        #endregion ItemPropertyMethods
    }
}
