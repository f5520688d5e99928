/*
 * Decodes a bar record from a native record buffer. The record holds a fixed 12-byte header with a
 * signature, flag bits and a font ID. When HAS_COLOR is set, a 16-bit color index follows, and
 * then comes the bar text, stored as a formula when ISFORMULA is set and as a string otherwise.
 * All parsing happens once in the constructor: each field is pulled through ObtaNixNative helpers
 * at a running offset, and any error status is raised as an exception. The properties then map the
 * stored indices through ColorPallet and the font ID through FontInfo.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.Fonts;

namespace MOSSConverter.MiviVio.CDRecords {
	public class CDBar : CDRecord {
		public enum BorderEnum : int { SHADOW, NONE, SINGLE, DOUBLE, TRIPLE,
									 /// <summary>
									 /// Border reads only three bits, so it yields 0 through 7.
									 /// OTHER and GRADIENT share the value 7, and TAB (8) and DIAG
									 /// (9) are never returned by it.
									 /// </summary>
									 TWOLINE, WINDOWCAPTION, OTHER = 7, GRADIENT = 7, TAB, DIAG }
		[Flags]
		public enum FlagEnum : uint {
			DISABLED_FOR_NON_EDITORS     = 0x00000001,
			EXPANDED					 = 0x00000002,
			PREVIEW						 = 0x00000004,
			AUTO_EXP_READ				 = 0x00000010,
			AUTO_EXP_PRE				 = 0x00000020,
			AUTO_EXP_EDIT				 = 0x00000040,
			AUTO_EXP_PRINT				 = 0x00000080,
			AUTO_COL_READ				 = 0x00000100,
			AUTO_COL_PRE				 = 0x00000200,
			AUTO_COL_EDIT				 = 0x00000400,
			AUTO_COL_PRINT				 = 0x00000800,
			BORDER_INVISIBLE			 = 0x00001000,
			ISFORMULA					 = 0x00002000,
			HIDE_EXPANDED				 = 0x00004000,
			AUTO_ED_EXP_READ			 = 0x00010000,
			AUTO_ED_EXP_PRE				 = 0x00020000,
			AUTO_ED_EXP_EDIT			 = 0x00040000,
			AUTO_ED_EXP_PRINT			 = 0x00080000,
			AUTO_ED_COL_READ			 = 0x00100000,
			AUTO_ED_COL_PRE				 = 0x00200000,
			AUTO_ED_COL_EDIT			 = 0x00400000,
			AUTO_ED_COL_PRINT			 = 0x00800000,
			INTENDED					 = 0x01000000,
			HAS_COLOR					 = 0x04000000,
			INDENTED					 = 0x80000000
		}
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct Tag {
			public WSIG Header;
			public FlagEnum Flags;
			public uint FontID;
		}

		private Tag tag;
		private String sText;
		private ushort wColor;

		internal CDBar(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
			: base(item, lpvRecord, wRecordType, dwRecordLen) {
			tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
			// dwOffset tracks where the next field starts and dwRecordLen how many bytes remain
			// after it; both begin just past the 12-byte header.
			uint dwOffset = (uint)Marshal.SizeOf(typeof(Tag));
			dwRecordLen -= (uint)Marshal.SizeOf(typeof(Tag));

			// With HAS_COLOR set, the color index takes two bytes at offset 12, so the text starts
			// at 14. Without it, the text starts at 12 and BorderColor uses palette entry 0.
			if ((tag.Flags & FlagEnum.HAS_COLOR) != 0) {
				ushort result = ObtaNixNative.GetCDRecordWord(lpvRecord, dwOffset, out wColor);
				ObtaNixException.ThrowExceptionIfError(result);
				dwOffset += (uint)Marshal.SizeOf(typeof(ushort));
				dwRecordLen -= (uint)Marshal.SizeOf(typeof(ushort));
			} else {
				this.wColor = 0;
			}

			if ((tag.Flags & FlagEnum.ISFORMULA) != 0) {
				// The formula call gets only the offset, not the remaining length dwRecordLen.
				ushort result = ObtaNixNative.GetCDRecordFormula(lpvRecord, dwOffset, out sText);
				ObtaNixException.ThrowExceptionIfError(result);
			} else {
				ushort result = ObtaNixNative.GetCDRecordString(lpvRecord, dwOffset, dwRecordLen, out sText);
				ObtaNixException.ThrowExceptionIfError(result);
				// Each NUL in the decoded string becomes a CRLF pair; formula text is left as
				// read.
				sText = sText.Replace("\0", "\r\n");
			}
		}
		public BorderEnum Border {
			get {
				// Bits 28 to 30 of the flags hold the border style. Example: flags 0x24000000 give
				// (0x20000000 >> 28) = 2, which is SINGLE, with HAS_COLOR also set.
				return (BorderEnum)(((uint)tag.Flags & 0x70000000) >> 28);
			}
		}

		public Color BorderColor {
			get {
				return ColorPallet[wColor];
			}
		}

		public FlagEnum Flags {
			get { return tag.Flags; }
		}

		public Color FontColor {
			get {
				// The font color comes from a palette index that the native helper extracts from
				// the font ID, independent of wColor.
				byte color = ObtaNixNative.GetFontColor(tag.FontID);
				return ColorPallet[color];
			}
		}

		public FontInfo FontInfo {
			// A new FontInfo is built on every read.
			get { return new FontInfo(Item.Document, this.tag.FontID); }
		}

		public String Text {
			get { return sText; }
		}
	}
}
