/*
 * Fills a list with one record object per native record in an item's value. The constructor runs
 * Initialize, which passes the item's value block and length to the native enumerator. Each
 * callback creates a record through CDRecord.NewInstance and appends it, so list order follows
 * callback order, which the image savers rely on when they find segments by index.
 */
using System;
using System.Collections.Generic;

using ObtaNixNative = MOSSConverter.MiviVio.Native.ObtaNixNative;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDRecordList : List<CDRecord>
    {
        private Items.Item item;

        internal CDRecordList(MiviVio.Items.Item item)
        {
            this.item = item;
            this.Initialize();
        }

        protected virtual void Initialize()
        {
            ObtaNixNative.EnumCDRecordListCallBackDelegate callBack
                = new ObtaNixNative.EnumCDRecordListCallBackDelegate(InitializeCallBack);
            UInt16 sts = ObtaNixNative.EnumCDRecordList(this.item.ValueBlockId, this.item.ValueLength, callBack);
            ObtaNixException.ThrowExceptionIfError(sts);
        }

        protected virtual void InitializeCallBack(IntPtr lpvRecord, Native.CDRecordType wRecordType, UInt32 dwRecordLen)
        {
            CDRecord cd = CDRecord.NewInstance(this.item, lpvRecord, wRecordType, dwRecordLen);
            this.Add(cd);
        }
    }
}
