using System;
using System.Runtime.InteropServices;

using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;

namespace MOSSConverter.MiviVio.CDRecords
{
	/* The PAB_BLOCK is specified in a composite data stream as defined in Chap 12.
	 * This corresponds to the PABDEFINITION_Extended structure, but is packed so that
	 * reading the item value does not need to realign the values
	 */
	[StructLayout( LayoutKind.Sequential, Pack=1 )]
	struct PabDefinitionTag
    {
		public WSIG Header;                         // TYPE and length of substructure information
	    public ushort PABID;						// PABID
	    public CDPabDefinition.JustifyEnum JustifyMode;	// Justification code - Also see FontPabFlags for BIDI_RTLREADING flag
		public ushort LineSpacing;					// Twenties of a point (1 - 240)
		public ushort ParagraphSpacingBefore;       // Spacing before paragraph
		public ushort ParagraphSpacingAfter;        // Spacing after paragraph
		public ushort LeftMargin;					// Twenties of a point (offset or lower limit)
		public ushort RightMargin;					// Twenties of a point (offset or lower limit)
	    public ushort FirstLineLeftMargin;			// Twenties of a point (offset or lower limit) (-1 = not specified)
		public ushort Tabs;							// The number of occupied tab stops (0 - 20)	
		// CRPT array of Tabs Short (in Twentieths or 1% for % Tabs) [HIDETABS if not specified]

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public short[] Tab;
		public CDPabDefinition.FlagEnum Flags;		// PabFlags - Text displayed when flag set
		public uint TabTypes;						// TF_XXXX type codes for each tab defined.
		public CDPabDefinition.Flag2Enum Flags2;	// Second set of PabFlags
	}

	/// <summary>
    /// Converter-Specific record describing a Paragraph Attribute bundle.
	/// </summary>
    public class CDPabDefinition : CDRecord
    {
        PabDefinitionTag tag;
        internal CDPabDefinition(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            // Pack=1 matches the unaligned stream layout. The Tab array always takes 20 slots
            // whatever Tabs says, so Flags, TabTypes and Flags2 sit at fixed offsets.
            tag = (PabDefinitionTag)Marshal.PtrToStructure(lpvRecord, typeof(PabDefinitionTag));
        }

        public ushort PabId            // identifies Paragraph Attribute Bundle
        {
            get { return tag.PABID; }
        }

        public FlagEnum Flags
        {
            get { return tag.Flags; }
        }

        public Flag2Enum Flags2
        {
            get { return tag.Flags2; }
        }

        public JustifyEnum Justify
        {
            get { return tag.JustifyMode; }
        }

        // Twenties (divide by 20) for point measures
        // 1% (divide by 100) for tabs when percent flag set
        // Half Line (divide by 2) for spacing and line spacing
        public double LeftMargin
        {
            get
            {
                // Stored in twentieths of a point. Example: 720 gives 36.0 points. The offset,
                // percent and default flags in Flags2 are not applied here.
                double dLeftMargin = tag.LeftMargin / 20.0;
                return dLeftMargin;
            }
        }

        public double RightMargin
        {
            get
            {
                double dRightMargin = tag.RightMargin / 20.0;
                return dRightMargin;
            }
        }

        public double TopMargin
        {
            get
            {
                // Paragraph spacing is stored in half-line units. Example: 3 gives 1.5 lines.
                double dTopMargin = tag.ParagraphSpacingBefore / 2.0;
                return dTopMargin;
            }
        }

        public double BottomMargin
        {
            get
            {
                double dBottomMargin = tag.ParagraphSpacingAfter / 2.0;
                return dBottomMargin;
            }
        }

        public double LineSpacing   // line spacing
        {
            get
            {
                // Uses the same half-line unit as paragraph spacing. Example: 2 gives 1.0 line.
                double dLineSpacing = tag.LineSpacing / 2.0;
                return dLineSpacing;
            }
        }

        [Flags]
        public enum FlagEnum : ushort
        {
            PAGINATE_BEFORE = 0x0001,
            KEEP_WITH_NEXT = 0x0002,
            KEEP_TOGETHER = 0x0004,
            PROPAGATE = 0x0008,
            HIDE_RO = 0x0010,
            HIDE_RW = 0x0020,
            HIDE_PR = 0x0040,
            DISPLAY_RM = 0x0080,
            HIDE_UNLINK = 0x0100,
            HIDE_CO = 0x0200,
            BULLET = 0x0400,
            HIDE_IF = 0x0800,
            NUMBEREDLIST = 0x1000,
            HIDE_PV = 0x2000,
            HIDE_PVE = 0x4000,
            HIDE_NOTES = 0x8000
        };

        [Flags]
        public enum Flag2Enum : ushort
        {
            HIDE_WEB = 0x0001,
            CHECKEDLIST = 0x0002,
            LM_OFFSET = 0x0004,            // Left Margin Offset
            LM_PERCENT = 0x0008,           // Left Margin Percent
            FLLM_OFFSET = 0x0010,          // First-Line Left Margin Offset
            FLLM_PERCENT = 0x0020,         // First-Line Left Margin Percent
            RM_OFFSET = 0x0040,            // Right Margin Offset
            RM_PERCENT = 0x0080,           // Right Margin Percent
            LM_DEFAULT = 0x0100,           // Left Margin = 720 twips or .50 inches
            FLLM_DEFAULT = 0x0200,         // First-Line Left Margin default
            RM_DEFAULT = 0x0400,           // Default to the right indent = 1 inch.           
            CIRCLELIST = 0x0800,
            SQUARELIST = 0x1000,
            UNCHECKEDLIST = 0x2000,
            BIDI_RTLREADING = 0x4000,
            MORE_FLAGS = 0x8000,
        };

        public enum JustifyEnum : ushort
        {
            LEFT = 0,
            RIGHT = 1,
            BLOCK = 2,
            CENTER = 3,
            NONE = 4,
        };
    }
}
