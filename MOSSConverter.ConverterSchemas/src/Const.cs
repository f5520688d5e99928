/*
 * Declares the 16-bit codes for item flags, field flags, field types and document types; the three
 * FlagsAttribute enums combine with bitwise OR, while ItemFieldType holds one value at a time.
 */
namespace MOSSConverter.ConverterSchemas {
    using System;
    
    
    /// <summary>
    /// None is 0, so a value with no bits set formats as None; bits 8, 16, 128 and 2048 have no
    /// member.
    /// </summary>
    [System.FlagsAttribute()]
    public enum ItemFlag : ushort {
        
        None = 0,
        
        Sign = 1,
        
        Seal = 2,
        
        Summary = 4,
        
        ReadWriters = 32,
        
        Names = 64,
        
        PlaceHolder = 256,
        
        Protected = 512,
        
        Readers = 1024,
        
        Unchanged = 4096,
    }
    
    [System.FlagsAttribute()]
    public enum ItemFieldFlags : ushort {
        
        ReadWriters = 1,
        
        Editable = 2,
        
        Names = 4,
        
        StoreDv = 8,
        
        Readers = 16,
        
        Section = 32,
        
        Spare3 = 64,
        
        V3fab = 128,
        
        Computed = 256,
        
        Keywords = 512,
        
        Protected = 1024,
        
        Reference = 2048,
        
        Sign = 4096,
        
        Seal = 8192,
        
        /// <summary>
        /// The four Keywords_UI members form a two-bit field in the top bits rather than
        /// independent flags: mask with 49152 and compare, because Allow_New (49152) also contains
        /// CheckBox (16384) and RadioButton (32768), and HasFlag on the zero Standard value is true
        /// for any input.
        /// </summary>
        Keywords_UI_Standard = 0,
        
        Keywords_UI_CheckBox = 16384,
        
        Keywords_UI_RadioButton = 32768,
        
        Keywords_UI_Allow_New = 49152,
    }
    
    public enum ItemFieldType : ushort {
        
        Error = 0,
        
        Number = 1,
        
        Time = 2,
        
        RichText = 3,
        
        Authors = 4,
        
        Readers = 5,
        
        Names = 6,
        
        Keywords = 7,
        
        Text = 8,
        
        Section = 9,
        
        Password = 10,
        
        Formula = 11,
        
        TimeZone = 12,
        
        ColorCtl = 18,
    }
    
    [System.FlagsAttribute()]
    public enum DocumentType : ushort {
        
        Document = 1,
        
        Info = 2,
        
        Form = 4,
        
        View = 8,
        
        Icon = 16,
        
        Design = 32,
        
        Acl = 64,
        
        HelpIndex = 128,
        
        Help = 256,
        
        Filter = 512,
        
        Field = 1024,
        
        ReplFormula = 2048,
        
        Private = 4096,
        
        Default = 32768,
    }
}
