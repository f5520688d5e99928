/*
 * Copies the payload that follows a 10-byte segment header into a managed array, which
 * CDImageHeader.SaveTo writes out in record order.
 */
using System;
using System.Runtime.InteropServices;

using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;

namespace MOSSConverter.MiviVio.CDRecords {
	public class CDImageSegment : CDRecord {
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct Tag {
			public LSIG Header;
			public ushort DataSize;
			public ushort SegSize;
		}

		private Tag tag;
		private byte[] bData;

		internal CDImageSegment(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
			: base(item, lpvRecord, wRecordType, dwRecordLen) {
			this.tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));

			uint dwHeaderLen = (uint)Marshal.SizeOf(typeof(Tag));
			uint dwAvailable = dwRecordLen > dwHeaderLen ? dwRecordLen - dwHeaderLen : 0;
			// The copy takes DataSize bytes, capped by what the record holds past the header.
			// DataSize 100 in an 80-byte record copies 70 bytes, and a record no longer than the
			// header yields an empty array.
			this.bData = new byte[Math.Min(tag.DataSize, dwAvailable)];
			lpvRecord = new IntPtr(lpvRecord.ToInt64() + Marshal.SizeOf(typeof(Tag)));
			Marshal.Copy(lpvRecord, bData, 0, bData.Length);
		}

		virtual internal byte[] GetData() {
			return bData;
		}
	}
}
