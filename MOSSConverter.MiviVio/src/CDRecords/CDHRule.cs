using System;
using System.Runtime.InteropServices;
using System.Drawing;

using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;

namespace MOSSConverter.MiviVio.CDRecords
{
	/*
	 * Structure returned by CDRecords for horizontal rule elements
	 */
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	struct HRuleTag
	{
		public WSIG Header;							// TYPE and length of substructure information
		public CDHRule.FlagEnum Flags;				// Rule flags
		public ushort Width;						// Rule width (Twips) when FitToWindow Not specified,
													//		percentage (1-100) when FITTOWINDOW specified
		public ushort Height;						// Rule height (Twips)
		public ushort Color;						// Rule color (non-gradient)
		public ushort GradientColor;				// Rule gradient color (if gradient used)
	}

	/// <summary>
    /// Converter-Specific record describing a horizontal rule element.
	/// </summary>
    public class CDHRule : CDRecord
    {
        HRuleTag tag;
        internal CDHRule(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            // Only the fixed header is read; a rule record has no variable-length data.
            tag = (HRuleTag)Marshal.PtrToStructure(lpvRecord, typeof(HRuleTag));
        }

        public FlagEnum Flags
        {
            get { return tag.Flags; }
        }

        public Color Color
        {
            get
            {
                Color c;
                // Without the use-color flag the stored index is ignored and Color.Empty is
                // returned, so callers should treat Empty as "no color".
                if ((tag.Flags & FlagEnum.USECOLOR) != 0)
                {
                    c = ColorPallet[tag.Color];
                }
                else
                {
                    c = Color.Empty;
                }
                return c;
            }
        }

        public Color GradientColor
        {
            get
            {
                Color c;
                if ((tag.Flags & FlagEnum.USEGRADIENT) != 0)
                {
                    c = ColorPallet[tag.GradientColor];
                }
                else
                {
                    c = Color.Empty;
                }
                return c;
            }
        }

        public int Height
        {
            get
            {
                // Twips become pixels at 96 DPI with integer division, so the result truncates.
                // Example: 300 twips give 300*96/1440 = 20, and 14 twips give 0.
                int h = tag.Height;
                // convert from twips to pixels
                h = h * 96 / 1440;
                return h;
            }
        }

        public int Width
        {
            get
            {
                int w = tag.Width;
                // With FITTOWINDOW set, Width is a percentage (1-100) and is returned unchanged,
                // so the unit of the result depends on Flags.
                if ((tag.Flags & FlagEnum.FITTOWINDOW) == 0)
                {
                    // only convert width if it is not percentage
                    // convert from twips to pixels
                    w = w * 96 / 1440;
                }
                return w;
            }
        }
        [Flags]
        public enum FlagEnum : uint
        {
            USECOLOR = 0x00001,
            USEGRADIENT = 0x00002,
            FITTOWINDOW = 0x00004,
            NOSHADOW = 0x00008
        };
    };
}
