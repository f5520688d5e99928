/*
 * Turns a metafile header record, plus the segment records right after it, into a PNG file. SaveTo
 * writes a fixed-format header built from the record's display size into a memory stream and
 * appends each segment's data in list order. It then rewinds the stream, loads it as a Bitmap and
 * saves it as PNG. The file name is numbered by the document on first use and reused after that.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDWinMetaHeader : CDRecord, Files.ISavable
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Tag
        {
            public Native.LSIG Header;
            public Int16 mm;
            public Int16 xExt, yExt;
            public Native.RECTSIZE OriginalDisplaySize;
            public UInt32 MetafileSize;
            public UInt16 SegCount;
        }
        private Tag tag;
        private string sFileName;

        internal CDWinMetaHeader(Items.Item item, IntPtr lpvRecord, Native.CDRecordType wRecordType, UInt32 dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
        }

        public void SaveTo(string sPath)
        {
            MiviVio.Items.CompositeItem ci = (MiviVio.Items.CompositeItem)this.Item;
            CDRecordList cds = ci.RootItem.CDRecords;

            using (MemoryStream strm = new MemoryStream())
            {
                WriteHeader(strm);
                // The segments are taken to be the SegCount records that immediately follow this
                // header; a record of another type there makes the cast throw.
                int iRecord = cds.IndexOf(this) + 1;
                ushort uSegment = tag.SegCount;
                while (uSegment-- > 0)
                {
                    CDWinMetaSegment seg = (CDWinMetaSegment)cds[iRecord++];
                    byte[] by = seg.GetData();
                    strm.Write(by, 0, by.Length);
                }

                // Rewinding is needed because Bitmap reads from the current position, which sits
                // at the end after writing.
                strm.Position = 0;
                using (Bitmap bmp = new Bitmap(strm))
                {
                    bmp.Save(sPath, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Writes 22 bytes: a 32-bit constant, a zero word, the rectangle 0, 0, width, height, 1440
        /// units per inch, a zero 32-bit value and a checksum.
        /// </summary>
        private void WriteHeader(Stream strm)
        {
            // The writer is flushed but not disposed, because disposing it would also close strm,
            // which SaveTo keeps writing to.
            BinaryWriter bw = new BinaryWriter(strm);
            ushort x = tag.OriginalDisplaySize.width, y = tag.OriginalDisplaySize.height;
            bw.Write(0x9ac6cdd7);       // 固定値
            bw.Write((UInt16)0);        // 固定値
            bw.Write((Int16)0);         // Left
            bw.Write((Int16)0);         // Top
            bw.Write((Int16)x);         // Right
            bw.Write((Int16)y);         // Bottom
            bw.Write((UInt16)1440);     // Inch
            bw.Write((UInt32)0);        // 固定値

            // CheckSum!
            UInt16 check = 0xCDD7;
            // The checksum is the XOR of the header's 16-bit words. The constant's halves 0xCDD7
            // and 0x9AC6 give 0x5711, zero words leave it unchanged, and x, y and 1440 are then
            // folded in, so x = 0 and y = 0 give 0x52B1.
            check = (UInt16)(check ^ 0x9AC6);
            check = (UInt16)(check ^ x);
            check = (UInt16)(check ^ y);
            check = (UInt16)(check ^ 1440);
            bw.Write(check);

            bw.Flush();
        }

        public Files.FileCategory Category
        {
            get
            {
                return Files.FileCategory.Image;
            }
        }

        private void MakeFileName()
        {
            int iImageFileNo = this.Item.Document.NewImageFileNo();
            sFileName = string.Format("Image{0}.png", iImageFileNo);
        }
        public string UniqueFileName
        {
            get
            {
                if (sFileName == null)
                {
                    this.MakeFileName();
                }
                return sFileName;
            }
        }
        public string OriginalFileName
        {
            get 
            {
                return UniqueFileName;
            }
        }
    }
}
