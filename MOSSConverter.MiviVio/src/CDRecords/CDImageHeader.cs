/*
 * Reads a fixed image header record and writes the image out by concatenating the data of the
 * segment records that follow it. SaveTo finds this header in the root item's record list and
 * takes the next SegCount records as CDImageSegment instances, so the segments must come right
 * after the header in that list. The file name is made on first request from a document-wide
 * sequence number and the image type, then cached.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;

using MOSSConverter.MiviVio.Files;

namespace MOSSConverter.MiviVio.CDRecords {
	public class CDImageHeader : CDRecord, ISavable {
		public enum TypeEnum : ushort { GIF=1, JPEG, BMP }
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct Tag {
			public LSIG Header;
			public TypeEnum ImageType;
			public ushort Width;
			public ushort Height;
			public uint ImageDataSize;
			public uint SegCount;
			public uint Flags;
			public uint Reserved;
		}

		private Tag tag;
		private string sFileName;

		internal CDImageHeader(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
			: base(item, lpvRecord, wRecordType, dwRecordLen) {
			this.tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
		}

		public TypeEnum ImageType {
			get { return tag.ImageType; }
		}

		public void SaveTo(String sPath) {
			CompositeItem item = ((CompositeItem)this.Item).RootItem;
			CDRecordList records = item.CDRecords;
			using (FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write)) {
				int i = records.IndexOf(this) + 1;
				// Counts down from SegCount. With a SegCount of 0 the loop body never runs, and an
				// empty file is created, truncating any existing one.
				for (uint seg = tag.SegCount; seg-- > 0; ) {
					// A record of any other type within that run makes this cast throw
					// InvalidCastException.
					CDImageSegment segment = (CDImageSegment)records[i++];
					byte[] bData = segment.GetData();
					fs.Write(bData, 0, bData.Length);
				}
			}
		}

		public FileCategory Category { 
			get { return FileCategory.Image; }
		}

		private void MakeFileName() {
			String sSuffix;
			switch (this.ImageType) {
				case TypeEnum.GIF: sSuffix = "gif"; break;
				case TypeEnum.JPEG: sSuffix = "jpg"; break;
				case TypeEnum.BMP: sSuffix = "bmp"; break;
				default: sSuffix = null; break;
			}
			// Each call takes a new number from the document, which is why the name is cached. For
			// example, number 3 gives Image3.jpg for JPEG and UnknownImage3 for an unrecognized
			// type.
			int seqno = Item.Document.NewImageFileNo();
			if (sSuffix != null)
				this.sFileName = String.Format("Image{0}.{1}", seqno, sSuffix);
			else
				this.sFileName = String.Format("UnknownImage{0}", seqno);
		}

		public string UniqueFileName {
			get {
				if (this.sFileName == null) {
					MakeFileName();
				}
				return this.sFileName;
			}
		}

		/// <summary>
		/// No separate original name is kept, so this returns the generated unique name.
		/// </summary>
		public string OriginalFileName {
			get { return this.UniqueFileName; }
		}
	}
}
