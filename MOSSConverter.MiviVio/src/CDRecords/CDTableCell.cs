/*
 * Reads a table cell header once in the constructor and derives layout values from it on demand.
 * Margins convert stored twips to points, and Valign is picked from two flag bits. Each border
 * width comes from one of two packed fields: the 4-bit fields of v42Border when USE_V42BORDERS is
 * set, otherwise the 2-bit fields of the Border byte. Row and column indexes feed only the
 * first-row and first-column tests.
 */
using System;
using MOSSConverter.MiviVio.Native;
using System.Runtime.InteropServices;
using System.Drawing;

namespace MOSSConverter.MiviVio.CDRecords
{
    public class CDTableCell : CDRecord
    {
        [Flags]
        public enum FlagEnum : byte
        {
            USE_BKGCOLOR = 0x01,
            USE_V42BORDERS = 0x02,
            INVISIBLEH = 0x04,
            INVISIBLEV = 0x08,
            USE_GRADIENT = 0x10,
            VALIGNCENTER = 0x20,
            GRADIENT_LTR = 0x40,
            VALIGNBOTTOM = 0x80,
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        internal struct Tag
        {
            public BSIG Header;
            public Byte Row;
            public Byte Column;
            public UInt16 LeftMargin;
            public UInt16 RightMargin;
            public UInt16 FractionalWidth;
            public Byte Border;
            public FlagEnum Flags;
            public UInt16 v42Border;
            public Byte RowSpan;
            public Byte ColumnSpan;
            public UInt16 BackgroundColor;
        }

        /// <summary>
        /// Each side has a mask and a shift for both layouts, and its width is (field &amp; mask)
        /// &gt;&gt; shift, giving 0 to 3 for the byte layout and 0 to 15 for the v42 layout.
        /// </summary>
        private const int BorderShiftTop = 4;
        private const UInt16 BorderMaskTop = 0x0030;
        private const int BorderShiftV42Top = 8;
        private const UInt16 BorderMaskV42Top = 0x0F00;
        private const int BorderShiftRight = 2;
        private const UInt16 BorderMaskRight = 0x000C;
        private const int BorderShiftV42Right = 4;
        private const UInt16 BorderMaskV42Right = 0x00F0;
        private const int BorderShiftBottom = 6;
        private const UInt16 BorderMaskBottom = 0x00C0;
        private const int BorderShiftV42Bottom = 12;
        private const UInt16 BorderMaskV42Bottom = 0xF000;
        private const int BorderShiftLeft = 0;
        private const UInt16 BorderMaskLeft = 0x0003;
        private const int BorderShiftV42Left = 0;
        private const UInt16 BorderMaskV42Left = 0x000F;

        public enum ValignEnum : int
        {
            Center,
            Bottom,
            Top,
        }

        private Tag tag;

        internal CDTableCell(MOSSConverter.MiviVio.Items.Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
        }

        public FlagEnum Flags
        {
            get
            {
                return tag.Flags;
            }
        }

        /// <summary>
        /// Row and column indexes are zero-based, so 0 marks the first.
        /// </summary>
        public bool IsFirstColumn
        {
            get
            {
                return (tag.Column == 0);
            }
        }

        public bool IsFirstRow
        {
            get
            {
                return (tag.Row == 0);
            }
        }

        public ValignEnum Valign
        {
            get
            {
                ValignEnum valign;
                // Bottom is tested first, so a cell with both VALIGNBOTTOM and VALIGNCENTER is
                // bottom-aligned; with neither bit set the cell is top-aligned.
                if ((tag.Flags & FlagEnum.VALIGNBOTTOM) != 0)
                {
                    valign = ValignEnum.Bottom;
                }
                else if ((tag.Flags & FlagEnum.VALIGNCENTER) != 0)
                {
                    valign = ValignEnum.Center;
                }
                else
                {
                    valign = ValignEnum.Top;
                }
                return valign;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                // The stored value is used directly as the ColorPallet index.
                return ColorPallet[tag.BackgroundColor];
            }
        }

        public double LeftMargin
        {
            get
            {
                // Twenty twips make a point, so a stored 360 gives 18.0; dividing by 20.0 keeps
                // fractions, and 30 gives 1.5.
                double margin = tag.LeftMargin / 20.0; // twips
                return margin;
            }
        }

        public double RightMargin
        {
            get
            {
                double margin = tag.RightMargin / 20.0; // twips
                return margin;
            }
        }

        public int BorderTopWidth
        {
            get
            {
                // With v42Border = 0x4321 the sides read top 3, right 2, bottom 4, left 1.
                if ((tag.Flags & FlagEnum.USE_V42BORDERS) != 0)
                    return (tag.v42Border & BorderMaskV42Top) >> BorderShiftV42Top;

                // With Border = 0x36 the sides read top 3, right 1, bottom 0, left 2.
                return (tag.Border & BorderMaskTop) >> BorderShiftTop;
            }
        }

        public int BorderRightWidth
        {
            get
            {
                if ((tag.Flags & FlagEnum.USE_V42BORDERS) != 0)
                    return (tag.v42Border & BorderMaskV42Right) >> BorderShiftV42Right;

                return (tag.Border & BorderMaskRight) >> BorderShiftRight;
            }
        }

        public int BorderBottomWidth
        {
            get
            {
                if ((tag.Flags & FlagEnum.USE_V42BORDERS) != 0)
                    return (tag.v42Border & BorderMaskV42Bottom) >> BorderShiftV42Bottom;

                return (tag.Border & BorderMaskBottom) >> BorderShiftBottom;
            }
        }

        public int BorderLeftWidth
        {
            get
            {
                if ((tag.Flags & FlagEnum.USE_V42BORDERS) != 0)
                    return (tag.v42Border & BorderMaskV42Left) >> BorderShiftV42Left;

                return (tag.Border & BorderMaskLeft) >> BorderShiftLeft;
            }
        }
    }
}
