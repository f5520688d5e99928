using System;
using System.Runtime.InteropServices;

using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.MiviVio.Items;

namespace MOSSConverter.MiviVio.CDRecords
{
	/*
	 * Structure returned by CDRecords for field elements and field element replacements.
	 */
	[StructLayout( LayoutKind.Sequential, Pack=1 )]
	struct FieldTag
	{
		public WSIG Header;             // Signature and Length			
	    public ItemFieldFlags Flags;   	// Flags
        public ItemType DataType;        // Field data type
	    public ushort ListDelim;   		// List delimiter
        public NFMT NumberFormat;        // Number format
        public TFMT TimeFormat;          // Time format
	    public uint FontID;			    // Field element font ID
	    public ushort DVLength;    		// Length of default value formula (0 if none)
	    public ushort ITLength;    		// Length of input translation formula (0 if none)
	    public ushort TabOrder;    		// Reserved for future use
	    public ushort IVLength;    		// Length of input validation formula (0 if none)
	    public ushort NameLength;  		// Length of the field name
	    public ushort DescLength;  		// Length of the desription of the field
	    public ushort TextValueLength;	// Length of text list constant values (0 if none)
	                                   	// Also indicates if list of values beyond 500 limit
	                                    //     defined by keyword.formula property
		// Keywords defined by objects in list order (if any) follow
		// Each defined with a "length" word.  Sequence of (length,text) pairs

		// DefaultValueFormula (if any) follows, as specified by DVLength
	}

	/// <summary>
    /// Converter-Specific record describing a field element (field replacement).
	/// </summary>
    public class CDField : CDRecord
    {
        FieldTag tag;
		string sDefaultValueFormula;			// Default value formula
		string sInputTranslationFormula;		// Input translation formula
		string sInputValidationFormula;			// Input validation formula
		string sName;							// Field name
		string sDescription;					// Field description
		string[] sKeywords;						// Keywords for a keyword field element
		string sKeywordFormula;					// Keyword list formula if more than 500 keywords.
												//   Only present if 500 keywords defined
		internal CDField(Item item, IntPtr lpvRecord, CDRecordType wRecordType, uint dwRecordLen)
            : base(item, lpvRecord, wRecordType, dwRecordLen)
        {
            // The fixed header is copied out first; all variable-length parts are read at offsets
            // counted from its packed size.
            tag = (FieldTag)Marshal.PtrToStructure(lpvRecord, typeof(FieldTag));

            // skip over fixed fields
            uint dwOffset = (uint)Marshal.SizeOf(typeof(FieldTag));

            // The order of these reads must match the record layout: default value, input
            // translation, input validation, name, description, then keywords. Each length moves
            // the offset, so reordering them or skipping one misreads everything after it.
            if (tag.DVLength > 0)
            {
                ushort wRet = ObtaNixNative.GetCDRecordFormula(lpvRecord, dwOffset, out sDefaultValueFormula);
                ObtaNixException.ThrowExceptionIfError(wRet);
                dwOffset += tag.DVLength;
            }
            else
            {
                // A zero length means the part is absent and nothing is consumed, so the offset
                // stays where it is.
                sDefaultValueFormula = string.Empty;
            }

            if (tag.ITLength > 0)
            {
                ushort wRet = ObtaNixNative.GetCDRecordFormula(lpvRecord, dwOffset, out sInputTranslationFormula);
                ObtaNixException.ThrowExceptionIfError(wRet);
                dwOffset += tag.ITLength;
            }
            else
            {
                sInputTranslationFormula = string.Empty;
            }

            if (tag.IVLength > 0)
            {
                ushort wRet = ObtaNixNative.GetCDRecordFormula(lpvRecord, dwOffset, out sInputValidationFormula);
                ObtaNixException.ThrowExceptionIfError(wRet);
                dwOffset += tag.IVLength;
            }
            else
            {
                sInputValidationFormula = string.Empty;
            }

            // Name and description are read by byte length, not as formulas, so their length words
            // decide how far the offset moves.
            if (tag.NameLength > 0)
            {
                ushort wRet = ObtaNixNative.GetCDRecordString(lpvRecord, dwOffset, tag.NameLength, out sName);
                ObtaNixException.ThrowExceptionIfError(wRet);
                dwOffset += tag.NameLength;
            }
            else
            {
                sName = string.Empty;
            }

            if (tag.DescLength > 0)
            {
                ushort wRet = ObtaNixNative.GetCDRecordString(lpvRecord, dwOffset, tag.DescLength, out sDescription);
                ObtaNixException.ThrowExceptionIfError(wRet);
                dwOffset += tag.DescLength;
            }
            else
            {
                sDescription = string.Empty;
            }

            // Keywords are parsed only when the list-keywords flag is set; otherwise any text
            // value bytes are ignored and both keyword members get empty values, never null.
            if ((tag.TextValueLength > 0) && ((tag.Flags & ItemFieldFlags.Keywords) != 0))
            {
                // extract keywords
                ushort wKeywords;

                // The first word is the keyword count; zero means the list is given by a formula
                // instead of literal values.
                ushort wRet = ObtaNixNative.GetCDRecordWord(lpvRecord, dwOffset, out wKeywords);
                ObtaNixException.ThrowExceptionIfError(wRet);
                dwOffset += sizeof(ushort);

                if (wKeywords > 0)
                {
                    // keywords follow as <ushort>,<string> pairs
                    uint dwStringOffset = dwOffset + (sizeof(ushort) * (uint)wKeywords);

                    sKeywords = new string[wKeywords];
                    for (int i = 0; i < sKeywords.Length; i++)
                    {
                        ushort wLength;
                        wRet = ObtaNixNative.GetCDRecordWord(lpvRecord, dwOffset, out wLength);
                        ObtaNixException.ThrowExceptionIfError(wRet);
                        dwOffset += sizeof(ushort);

                        string s;
                        wRet = ObtaNixNative.GetCDRecordString(lpvRecord, dwStringOffset, wLength, out s);
                        ObtaNixException.ThrowExceptionIfError(wRet);
                        dwStringOffset += wLength;

                        sKeywords[i] = s;
                    }

                    // Literal keywords and a keyword formula exclude each other, so the formula is
                    // empty here.
                    sKeywordFormula = string.Empty;
                }
                else
                {
                    // empty array
                    sKeywords = new string[0];

                    // keyword formula follows immediately
                    wRet = ObtaNixNative.GetCDRecordFormula(lpvRecord, dwOffset, out sKeywordFormula);
                    ObtaNixException.ThrowExceptionIfError(wRet);
                }
            }
            else
            {
                sKeywords = new string[0];
                sKeywordFormula = string.Empty;
            }
        }

        // header
        public ItemFieldFlags Flags
        {
            get { return tag.Flags; }
        }

        public ItemType DataType
        {
            get { return tag.DataType; }
        }

        public string DefaultValueFormula
        {
            get { return sDefaultValueFormula; }
        }

        public string InputTranslationFormula
        {
            get { return sInputTranslationFormula; }
        }

        public string InputValidationFormula
        {
            get { return sInputValidationFormula; }
        }

        public string Name
        {
            get { return sName; }
        }

        public string Description
        {
            get { return sDescription; }
        }

        public string[] Keywords
        {
            get { return sKeywords; }
        }

        public string KeywordFormula
        {
            get { return sKeywordFormula; }
        }

		internal NFMT NumberFormat
		{
			get
			{
				return tag.NumberFormat;
			}
		}

		internal TFMT TimeFormat
		{
			get
			{
				return tag.TimeFormat;
			}
		}
    }
}
