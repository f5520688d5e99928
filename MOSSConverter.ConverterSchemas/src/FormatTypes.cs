/*
 * Declares the byte, ushort and int enums for number, date-time and view-column formats; casts
 * between them and raw values must match each enum's underlying type.
 */
namespace MOSSConverter.ConverterSchemas {
    using System;
    
    
    /// <summary>
    /// Bits combine, e.g. Punctuated | Percent gives 5; None is 0.
    /// </summary>
    [System.FlagsAttribute()]
    public enum NumberAttribute : byte {
        
        None = 0,
        
        Punctuated = 1,
        
        Parens = 2,
        
        Percent = 4,
        
        Varying = 8,
    }
    
    public enum NumberFormatType : byte {
        
        General = 0,
        
        Fixed = 1,
        
        Scientific = 2,
        
        Currency = 3,
    }
    
    public enum DateTimeOverAllFormatType : byte {
        
        Date = 0,
        
        Time = 1,
        
        DateTime = 2,
        
        CDateTime = 3,
    }
    
    /// <summary>
    /// Every bit of the ushort is assigned, Sort at 1 through AccentInsensitiveSort at 32768, so no
    /// room remains for another flag.
    /// </summary>
    [System.FlagsAttribute()]
    public enum ViewColumnFormatFlags1 : ushort {

        None = 0,

        Sort = 1,
        
        SortCategorize = 2,
        
        SortDescending = 4,
        
        Hidden = 8,
        
        Response = 16,
        
        HideDetail = 32,
        
        Icon = 64,
        
        NoResize = 128,
        
        ResortAscending = 256,
        
        ResortDescending = 512,
        
        Twistie = 1024,
        
        ResortToView = 2048,
        
        SecondResort = 4096,
        
        SecondResortDescending = 8192,
        
        CaseInsensitiveSort = 16384,
        
        AccentInsensitiveSort = 32768,
    }
    
    public enum LinkSettingType : int {
        
        Disabled = 0,
        
        Direct = 1,
        
        Search = 2,
        
        SPS = 3,
    }
    
    /// <summary>
    /// Unlike the flags above, this holds one value; an unset field defaults to None at 0.
    /// </summary>
    public enum ViewColumnFormatSortOrder : int {
        
        None = 0,
        
        Ascending = 1,
        
        Descending = 2,
    }
    
    /// <summary>
    /// Zero is Number, so an uninitialised value reads as Number rather than Text.
    /// </summary>
    public enum ViewColumnFormatDataType : ushort {
        
        Number = 0,
        
        DateTime = 1,
        
        Text = 2,
    }
}
