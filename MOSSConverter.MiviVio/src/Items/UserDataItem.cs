using System;
using System.Linq;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Documents;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.ConverterSchemas;


namespace MOSSConverter.MiviVio.Items
{
	public class UserDataItem: Item
	{
		#region Constructors
		internal UserDataItem(Document doc, ItemType wDataType,  BLOCKID bidItem) : base(doc, wDataType, bidItem) { }
		#endregion Constructors

		#region ItemMethods
		protected override object GetValue()
		{
            string sUserName = "";
			UInt16 iStatus = ObtaNixNative.GetItemUserDataName(bidValue,out sUserName);
			// A failing status throws here, so no name is formatted or returned after a native
			// error.
			ObtaNixException.ThrowExceptionIfError(iStatus);
            // The name is returned wrapped in brackets, so a user data name of Notes becomes
            // [Notes].
            sUserName = string.Format ("[{0}]", sUserName);
			return sUserName;
		}
		#endregion ItemMethods
        #region ItemPropertyMethods
		/// <summary>
		/// Places each record from the item value into an array of 
		/// objects.  For this class, each record is simply the value of 
		/// the item.
		/// </summary>
		/// <returns>Array of records, where each record is an object.</returns>
        protected override Object[] GetValues()
        {
            return base.GetValueValues();
        }
        #endregion ItemPropertyMethods
    }
}
