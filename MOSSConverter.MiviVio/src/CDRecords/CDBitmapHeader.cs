/*
 * Rebuilds a bitmap image from a header record and the records that follow it in the root item's
 * record list, and writes it as a BMP file. The constructor only reads the packed header. SaveTo
 * later finds the bitmap segments, the optional color table and the optional pattern table by
 * their positions after this record, sets the palette, and decodes each segment's run-length data
 * row by row into the locked pixel buffer. The row counter carries across segments, so later
 * segments continue where earlier ones stopped. The file name is numbered by the document the
 * first time it is asked for and is reused after that.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDBitmapHeader : CDRecord, Files.ISavable
    {
        [Flags]
        public enum FlagEnum : ushort
        {
            REQUIRES_PALETTE = 1,
            COMPUTE_PALETTE = 2
        }
        
        /// <summary>
        /// Pack = 1 keeps the managed layout byte-for-byte equal to the native record, so
        /// PtrToStructure reads each field at its native offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Tag
        {
            public Native.LSIG Header;
            public Native.RECTSIZE Dest, Crop;
            public FlagEnum Flags;
            public UInt16 wReserved;
            public UInt32 lReserved;
            public UInt16 Width, Height;
            public UInt16 BitsPerPixel;
            public UInt16 SamplesPerPixel;
            public UInt16 BitsPerSample;
            public UInt16 SegmentCount, ColorCount, PatternCount;
        }
        private Tag tag;
        private byte[] bPatternTable;
        private string sFileName;

        internal CDBitmapHeader(Items.Item item, IntPtr lpvRecord, Native.CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
        }

        public FlagEnum Flags
        {
            get { return tag.Flags; }
        }

        public void SaveTo(string sPath)
        {
            MiviVio.Items.CompositeItem ci = (MiviVio.Items.CompositeItem)this.Item;
            CDRecordList cds = ci.RootItem.CDRecords;

            // The search starts just after this header and skips records until the first bitmap
            // segment; if none follows, indexing past the end of the list throws.
            int iRecord = cds.IndexOf(this) + 1;
            uint uSegment = tag.SegmentCount;
            while (!(cds[iRecord] is CDBitmapSegment))
            {
                iRecord++;
            }

            // After the first segment the code expects SegmentCount segments, then a color table
            // when ColorCount is above zero, then a pattern table when PatternCount is above zero.
            // Example: with the first segment at index 6, 3 segments and a color table, the color
            // table is at 9 and the pattern table at 10.
            if (tag.PatternCount > 0)
            {
                CDPatternTable cdp = (CDPatternTable)cds[iRecord + (int)uSegment + (tag.ColorCount > 0 ? 1 : 0)];
                bPatternTable = cdp.GetTable();
            }

            // GetPixelFormat throws NotSupportedException for any bit depth other than 1, 8 and
            // 16, before a bitmap is created.
            PixelFormat pxf = GetPixelFormat();
            using (Bitmap bmp = new Bitmap(tag.Width, tag.Height, pxf))
            {
                // A color table takes priority; only a 1-bit image without one goes through
                // SetMonochromePallet.
                if (tag.ColorCount > 0)
                {
                    CDColorTable cdc = (CDColorTable)cds[iRecord + (int)uSegment];
                    SetColorPallet(bmp, cdc.GetTable());
                }
                else if (tag.BitsPerPixel == 1)
                {
                    SetMonochromePallet(bmp);
                }

                // Locking the full rectangle write-only gives a raw buffer in the same pixel
                // format; the finally block unlocks it even when decoding throws.
                BitmapData bd = bmp.LockBits(new Rectangle(0, 0, tag.Width, tag.Height),
                                             ImageLockMode.WriteOnly, pxf);
                try
                {
                    int iLine = 0;
                    // Segments are consumed in list order from the first one found; iLine is
                    // passed by reference, so each segment keeps filling rows where the previous
                    // one stopped.
                    while (uSegment-- > 0)
                    {
                        CDBitmapSegment seg = (CDBitmapSegment)cds[iRecord++];
                        byte[] by = seg.GetData();
                        this.WriteData(bd, ref iLine, by);
                    }
                }
                finally
                {
                    bmp.UnlockBits(bd);
                }

                bmp.Save(sPath, ImageFormat.Bmp);
            }
        }
        private void SetColorPallet(Bitmap bmp, byte[] bColorTable)
        {
            // Each color takes three consecutive table bytes in red, green, blue order, so color i
            // reads bytes 3i to 3i+2; only the first ColorCount palette entries are replaced.
            ColorPalette cp = bmp.Palette;
            for (int i = 0; i < tag.ColorCount; i++)
            {
                int r = bColorTable[i * 3 + 0];
                int g = bColorTable[i * 3 + 1];
                int b = bColorTable[i * 3 + 2];
                Color c = Color.FromArgb(r, g, b);
                cp.Entries[i] = c;
            }
            // The edited palette is assigned back because the Palette getter hands out a copy.
            bmp.Palette = cp;
        }
        private void SetMonochromePallet(Bitmap bmp)
        {
            Color[] cs = bmp.Palette.Entries;
            cs[0] = Color.Black;
            cs[1] = Color.White;
        }
        /// <summary>
        /// Decodes one segment's run-length data into successive rows of the locked buffer until
        /// the data runs out or the last row is filled.
        /// </summary>
        private void WriteData(BitmapData bd, ref int iLine, byte[] bData)
        {
            int lenData = bData.Length;
            // Bytes of pixel data per row, rounded up. Width 10 at 1 bit gives 10 / 8 = 1 with a
            // remainder, so 2 bytes; at 8 bits it gives 10 bytes, and at 16 bits 20 bytes.
            int lenLine = tag.Width * tag.BitsPerPixel / 8;
            if (tag.Width * tag.BitsPerPixel % 8 > 0)
            {
                lenLine++;
            }

            int iDataSize = GetDataSize();
            for (int iData = 0; iData < lenData && iLine < bd.Height; )
            {
                // Rows are addressed with Stride rather than lenLine because the bitmap's rows can
                // be padded beyond the pixel data width.
                IntPtr lpvLine = new IntPtr(bd.Scan0.ToInt64() + bd.Stride * iLine);

                int iWriteBytes = 0;
                while (iWriteBytes < lenLine)
                {
                    // The top two bits of each control byte select the run type and the low six
                    // bits hold a count; for example 0xC5 gives type 192 with count 5.
                    int ct = bData[iData] & 192, cc = bData[iData++] & 63;
                    switch (ct)
                    {
                    // Literal run: cc units are copied as they stand, and the data index skips all
                    // of them even when the row clip wrote fewer.
                    case 0:
                        WriteDataSub(bData, iData, lpvLine, ref iWriteBytes, cc, iDataSize, lenLine);
                        iData += cc * iDataSize;
                        break;

                    // Pattern run: the count widens to 14 bits with the next byte (0x41 followed
                    // by 0x02 gives 1 * 256 + 2 = 258). A pattern index byte then selects a
                    // 24-byte pattern, and 8 units of it are written per repetition.
                    case 64:
                        cc = cc * 256 + bData[iData++];
                        byte[] patdata = GetPattern(bData, ref iData);
                        while (cc-- > 0)
                        {
                            WriteDataSub(patdata, 0, lpvLine, ref iWriteBytes, 8, iDataSize, lenLine);
                        }
                        break;

                    // Repeat run with a 14-bit count: the single unit after the count bytes is
                    // written cc times, then skipped once.
                    case 128:
                        cc = cc * 256 + bData[iData++];
                        while (cc-- > 0)
                        {
                            WriteDataSub(bData, iData, lpvLine, ref iWriteBytes, 1, iDataSize, lenLine);
                        }
                        iData += iDataSize;
                        break;

                    // Short repeat run: works like the previous case, but the count is only the
                    // low six bits and no extra count byte is read.
                    case 192:
                        while (cc-- > 0)
                        {
                            WriteDataSub(bData, iData, lpvLine, ref iWriteBytes, 1, iDataSize, lenLine);
                        }
                        iData += iDataSize;
                        break;
                    }
                }

                // A row ends only once exactly lenLine bytes are written, because WriteDataSub
                // clips each write to the room left in the row.
                iLine++;
            }
        }
        /// <summary>
        /// Copies iCount units of iDataSize bytes from bData into the row at the current write
        /// offset, clipped to the room left up to iWriteMax. Example: 8 units of 2 bytes with 6
        /// bytes left writes only 6 bytes and brings iWriteBytes to the maximum.
        /// </summary>
        private void WriteDataSub(byte[] bData, int iIndex, IntPtr lpv, ref int iWriteBytes, int iCount, int iDataSize, int iWriteMax)
        {
            int iWrite = iCount * iDataSize;
            if (iWrite > iWriteMax - iWriteBytes)
            {
                iWrite = iWriteMax - iWriteBytes;
            }

            lpv = new IntPtr(lpv.ToInt64() + iWriteBytes);
            Marshal.Copy(bData, iIndex, lpv, iWrite);
            iWriteBytes += iWrite;
        }
        /// <summary>
        /// Reads one pattern index byte and returns a copy of the matching 24 bytes from the table
        /// loaded in SaveTo, which must have run first; index 3 copies table bytes 72 to 95.
        /// </summary>
        private byte[] GetPattern(byte[] bData, ref int iIndex)
        {
            byte[] bResult = new byte[24];
            int iPattern = bData[iIndex++] * 24;
            Array.Copy(bPatternTable, iPattern, bResult, 0, 24);

            return bResult;
        }
        private PixelFormat GetPixelFormat()
        {
            PixelFormat result;
            switch (tag.BitsPerPixel)
            {
            case 8:
                result = PixelFormat.Format8bppIndexed;
                break;

            case 1:
                result = PixelFormat.Format1bppIndexed;
                break;

            case 16:
                result = PixelFormat.Format16bppRgb555;
                break;

            default:
                throw new NotSupportedException();
            }
            return result;
        }
        /// <summary>
        /// Size in bytes of one run unit: one byte at 1 and 8 bits per pixel, two bytes at 16.
        /// </summary>
        private int GetDataSize()
        {
            int result;
            switch (tag.BitsPerPixel)
            {
            case 8:
            case 1:
                result = 1;
                break;

            case 16:
                result = 2;
                break;

            default:
                throw new NotSupportedException();
             }
             return result;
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
            sFileName = string.Format("Image{0}.bmp", iImageFileNo);
        }
        /// <summary>
        /// The name is made on first access only, so each record takes one image number from the
        /// document and returns the same name afterwards.
        /// </summary>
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
        /// <summary>
        /// The original name is simply the generated one.
        /// </summary>
        public string OriginalFileName
        {
            get 
            { 
                return UniqueFileName;
            }
        }
    }
}
