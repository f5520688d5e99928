/*
 * Declares record type codes and byte-exact managed mirrors of native structures for marshaling.
 * Every struct uses sequential layout with Pack=1, so fields sit back to back with no alignment
 * padding, and Marshal.SizeOf gives the exact byte count. The record classes rely on that count to
 * find where variable data begins. Enum fields take the width of their underlying type, which is
 * why several enums here are declared as ushort.
 */
using System;
using System.Runtime.InteropServices;

using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Native {
	/// <summary>
	/// 6 bytes. With default packing, the trailing UInt16 would be padded out to 8.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct BLOCKID {
		public UInt32 pool;
		public UInt16 block;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct BSIG {
		public byte Signature;
		public byte Length;
	}
	/// <summary>
	/// Codes are stored in 16 bits and listed out of numeric order, mixing values below 256 with
	/// values at or above 0xFF00, such as CD_BAR at 0xFFAC.
	/// </summary>
	public enum CDRecordType : ushort {
		/// <summary>
		/// INVALID takes 0, the value of an uninitialized record type.
		/// </summary>
		INVALID,
		CD_EMBEDDEDCONTACTLIST = 65368,
		CD_IGNORE = 89,
		CD_TABLECELL_HREF2 = 65370,
		CD_HREFBORDER = 65371,
		CD_TABLEDATAEXTENSION = 65372,
		CD_EMBEDDEDCALCTL = 65373,
		CD_ACTIONEXT = 65374,
		CD_EVENT_LANGUAGE_ENTRY = 65375,
		CD_FILESEGMENT = 96,
		CD_FILEHEADER = 97,
		CD_DATAFLAGS = 98,
		CD_BACKGROUNDPROPERTIES = 99,
		CD_EMBEDEXTRA_INFO = 65380,
		CD_CLIENT_BLOBPART = 65381,
		CD_CLIENT_EVENT = 65382,
		CD_BORDERINFO_HS = 65383,
		CD_LARGE_PARAGRAPH = 65384,
		CD_EXT_EMBEDDEDSCHED = 65385,
		CD_BOXSIZE = 106,
		CD_POSITIONING = 107,
		CD_LAYER = 108,
		CD_DECSFIELD = 65389,
		CD_SPAN_END = 110,
		CD_SPAN_BEGIN = 111,
		CD_TEXTPROPERTIESTABLE = 65392,
		CD_HREF2 = 65393,
		CD_BACKGROUNDCOLOR = 114,
		CD_INLINE = 65395,
		CD_V6HOTSPOTBEGIN_CONTINUATION = 65396,
		CD_TARGET_DBLCLK = 65397,
		CD_CAPTION = 65398,
		CD_LINKCOLORS = 65399,
		CD_TABLECELL_HREF = 65400,
		CD_ACTIONBAREXT = 65401,
		CD_IDNAME = 65402,
		CD_TABLECELL_IDNAME = 65403,
		CD_IMAGESEGMENT = 124,
		CD_IMAGEHEADER = 125,
		CD_V5HOTSPOTBEGIN = 65406,
		CD_V5HOTSPOTEND = 127,
		CD_TEXTPROPERTY = 65408,
		CD_PARAGRAPH = 129,
		CD_PABDEFINITION = 65410,
		CD_PABREFERENCE = 131,
		CD_TEXT = 65413,
		CD_HEADER = 65422,
		CD_LINKEXPORT2 = 65426,
		CD_BITMAPHEADER = 149,
		CD_BITMAPSEGMENT = 150,
		CD_COLORTABLE = 151,
		CD_GRAPHIC = 153,
		CD_PMMETASEG = 154,
		CD_WINMETASEG = 155,
		CD_MACMETASEG = 156,
		CD_CGMMETA = 157,
		CD_PMMETAHEADER = 158,
		CD_WINMETAHEADER = 159,
		CD_MACMETAHEADER = 160,
		CD_TABLEBEGIN = 163,
		CD_TABLECELL = 164,
		CD_TABLEEND = 165,
		CD_STYLENAME = 166,
		CD_STORAGELINK = 65476,
		CD_TRANSPARENTTABLE = 197,
		CD_HORIZONTALRULE = 65481,
		CD_ALTTEXT = 65482,
		CD_ANCHOR = 65483,
		CD_HTMLBEGIN = 65484,
		CD_HTMLEND = 65485,
		CD_HTMLFORMULA = 65486,
		CD_NESTEDTABLEBEGIN = 207,
		CD_NESTEDTABLECELL = 208,
		CD_NESTEDTABLEEND = 209,
		CD_COLOR = 210,
		CD_TABLECELL_COLOR = 211,
		CD_BLOBPART = 65500,
		CD_BEGIN = 221,
		CD_END = 222,
		CD_VERTICALALIGN = 223,
		CD_FLOATPOSITION = 224,
		CD_TIMERINFO = 225,
		CD_TABLEROWHEIGHT = 226,
		CD_TABLELABEL = 65507,
		CD_BIDI_TEXT = 65508,
		CD_BIDI_TEXTEFFECT = 65509,
		CD_REGIONBEGIN = 65510,
		CD_REGIONEND = 65511,
		CD_TRANSITION = 65512,
		CD_FIELDHINT = 65513,
		CD_PLACEHOLDER = 65514,
		CD_EMBEDDEDOUTLINE = 65516,
		CD_EMBEDDEDVIEW = 65517,
		CD_CELLBACKGROUNDDATA = 65518,
		CD_FRAMESETHEADER = 65519,
		CD_FRAMESET = 65520,
		CD_FRAME = 65521,
		CD_TARGET = 65522,
		CD_MAPELEMENT = 65524,
		CD_AREAELEMENT = 65525,
		CD_HREF = 65526,
		CD_EMBEDDEDCTL = 65527,
		CD_HTML_ALTTEXT = 65528,
		CD_EVENT = 65529,
		CD_PRETABLEBEGIN = 65531,
		CD_BORDERINFO = 65532,
		CD_EMBEDDEDSCHEDCTL = 65533,
		CD_EXT2_FIELD = 65534,
		CD_EMBEDDEDEDITCTL = 65535,
		CD_DOCUMENT_PRE_26 = 128,
		CD_FIELD_PRE_36 = 65412,
		CD_FIELD = 65418,
		CD_DOCUMENT = 134,
		CD_METAFILE = 65415,
		CD_BITMAP = 65416,
		CD_FONTTABLE = 65419,
		CD_LINK = 140,
		CD_LINKEXPORT = 141,
		CD_KEYWORD = 65423,
		CD_LINK2 = 65425,
		CD_CGM = 65427,
		CD_TIFF = 148,
		CD_PATTERNTABLE = 152,
		CD_DDEBEGIN = 65441,
		CD_DDEEND = 65442,
		CD_OLEBEGIN = 65447,
		CD_OLEEND = 65448,
		CD_HOTSPOTBEGIN = 65449,
		CD_HOTSPOTEND = 170,
		CD_BUTTON = 65451,
		CD_BAR = 65452,
		CD_V4HOTSPOTBEGIN = 65453,
		CD_V4HOTSPOTEND = 174,
		CD_EXT_FIELD = 65456,
		CD_LSOBJECT = 65457,
		CD_HTMLHEADER = 65458,
		CD_HTMLSEGMENT = 65459,
		CD_LAYOUT = 183,
		CD_LAYOUTTEXT = 184,
		CD_LAYOUTEND = 185,
		CD_LAYOUTFIELD = 186,
		CD_PABHIDE = 65467,
		CD_PABFORMREF = 188,
		CD_ACTIONBAR = 189,
		CD_ACTION = 65470,
		CD_DOCAUTOLAUNCH = 65471,
		CD_LAYOUTGRAPHIC = 192,
		CD_OLEOBJINFO = 65473,
		CD_LAYOUTBUTTON = 194,
		CD_TEXTEFFECT = 65475
		}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct COLLECTIONPOSITION {
		public UInt16	Level;
		public byte		MinLevel;
		public byte		MaxLevel;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
		public UInt32[] Tumbler;
		/// <summary>
		/// Reset zeroes Level and gives Tumbler a fresh 32-slot array matching SizeConst. MinLevel
		/// and MaxLevel keep their values.
		/// </summary>
		public void Reset() {
			Level = 0;
			Tumbler = new uint[32];
			Tumbler[0] = 0;
		}
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct COLOR_VALUE {
		public UInt16 Flags;
		public byte Component1;
		public byte Component2;
		public byte Component3;
		public byte Component4;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct CROPRECT {
		public UInt16 left;
		public UInt16 top;
		public UInt16 right;
		public UInt16 bottom;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct FILEOBJECT {
		[MarshalAs(UnmanagedType.Struct)]
		public OBJECT_DESCRIPTOR Header;
		public UInt16 FileNameLength;
		public ObjectHostType HostType;
		public UInt16 CompressionType;
		public UInt16 FileAttributes;
		public UInt16 Flags;
		public UInt32 FileSize;
		[MarshalAs(UnmanagedType.Struct)]
		public TIMEDATE FileCreated;
		[MarshalAs(UnmanagedType.Struct)]
		public TIMEDATE FileModified;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct LSIG {
		public UInt16 Signature;
		public UInt32 Length;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct NFMT {
		public byte Digits;
		public NumberFormatType Format;
		public NumberAttribute Attributes;
		public byte Unused;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct OBJECT_DESCRIPTOR {
		public ObjectType ObjectType;
		public UInt32 RRV;
	}
	/// <summary>
	/// The values step by 0x100, so each one differs from the next only in its high byte.
	/// </summary>
	public enum ObjectHostType : ushort {
			MsDos = 0x000,
			Ole = 0x100,
			Mac = 0x200,
			Unknown = 0x300,
			Hpfs = 0x400,
			OleLib = 0x500,
			ByteArrayExt = 0x600,
			ByteArrayPage = 0x700,
			CdStorage = 0x800,
			Stream = 0x900,
			Link = 0xa00,
		}
	public enum ObjectType : ushort {
		File = 0,
		FilterLeftToDo = 3,
		AssistRunData = 8,
		Unknown = 0xffff
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct RECTSIZE {
		public UInt16 width;
		public UInt16 height;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct TFMT {
		public byte Date;
		public byte Time;
		public byte Zone;
		public DateTimeOverAllFormatType Structure;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct TIMEDATE {
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
		public uint[] Innards;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct UNID {
		public UInt32 FileInnards1;
		public UInt32 FileInnards2;
		public UInt32 NoteInnards1;
		public UInt32 NoteInnards2;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct VIEW_COLUMN_FORMAT {
		public UInt16 Signature;
		public ViewColumnFormatFlags1 Flags1;
		public UInt16 ItemNameSize;
		public UInt16 TitleSize;
		public UInt16 FormulaSize;
		public UInt16 ConstantValueSize;
		public UInt16 DisplayWidth;
		public UInt32 FontID;
		public UInt16 Flags2;
		public NFMT NumberFormat;
		public TFMT TimeFormat;
		public ViewColumnFormatDataType FormatDataType;
		public UInt16 ListSep;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct VIEW_COLUMN_FORMAT2 {
		public UInt16 Signature;
		public UInt32 HeaderFontID;
		public UNID ResortToViewUNID;
		public UInt16 wSecondResortColumnIndex;
		public UInt16 Flags3;
		public UInt16 wHideWhenFormulaSize;
		public UInt16 wTwistieResourceSize;
		public UInt16 wCustomOrder;
		public UInt16 wCustomHiddenFlags;
		public COLOR_VALUE ColumnColor;
		public COLOR_VALUE HeaderFontColor;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct VIEW_FORMAT_HEADER {
		public byte Version;
		public byte ViewStyle;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct VIEW_TABLE_FORMAT {
		public VIEW_FORMAT_HEADER Header;
		public UInt16 Columns;
		public UInt16 ItemSequenceNumber;
		public UInt16 Flags;
		public UInt16 Flags2;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct VIEW_TABLE_FORMAT2 {
		public UInt16 Length;
		public UInt16 BackgroundColor;
		public UInt16 V2BorderColor;
		public UInt32 TitleFont;
		public UInt32 UnreadFont;
		public UInt32 TotalsFont;
		public UInt16 AutoUpdateSeconds;
		public UInt16 AlternateBackgroundColor;
		public UInt16 wSig;
		public byte LineCount;
		public byte Spacing;
		public UInt16 BackgroundColorExt;
		public byte HeaderLineCount;
		public byte Flags1;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
		public UInt16[] Spare;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct VIEW_TABLE_FORMAT3 {
		private UInt16 Length;
		private UInt32 Flags;
		private COLOR_VALUE BackgroundColor;
		private COLOR_VALUE AlternateBackgroundColor;
		private COLOR_VALUE GridColorValue;
		private UInt16 wViewMarginTop;
		private UInt16 wViewMarginLeft;
		private UInt16 wViewMarginRight;
		private UInt16 wViewMarginBottom;
		private COLOR_VALUE MarginBackgroundColor;
		private COLOR_VALUE HeaderBackgroundColor;
		private UInt16 wViewMarginTopUnder;
		private COLOR_VALUE UnreadColor;
		private COLOR_VALUE TotalsColor;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
		private UInt32[] dwReserved;
	}
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct WSIG {
		public UInt16 Signature;
		public UInt16 Length;
	}
}
