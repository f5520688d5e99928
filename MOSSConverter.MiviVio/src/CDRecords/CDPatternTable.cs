/*
 * Copies every byte after the 6-byte LSIG header of a pattern table record into an array that
 * GetTable returns.
 */
using System;
using System.Runtime.InteropServices;

using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;

namespace MOSSConverter.MiviVio.CDRecords {
	public class CDPatternTable : CDRecord {
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct Tag {
			public LSIG Header;
		}

		private Tag tag;
		private byte[] bTable;

		internal CDPatternTable(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
			: base(item, lpvRecord, wRecordType, dwRecordLen) {
			this.tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
			uint dwHeaderLen = (uint)Marshal.SizeOf(typeof(Tag));
			// A record length at or below the header size leaves an empty table: 6 or fewer bytes
			// give length 0, and Marshal.Copy then copies nothing.
			dwRecordLen = dwRecordLen > dwHeaderLen ? dwRecordLen - dwHeaderLen : 0;

			bTable = new byte[dwRecordLen];
			lpvRecord = new IntPtr(lpvRecord.ToInt64() + Marshal.SizeOf(typeof(Tag)));
			Marshal.Copy(lpvRecord, bTable, 0, bTable.Length);
		}

		virtual internal byte[] GetTable() {
			return bTable;
		}
	}
}
