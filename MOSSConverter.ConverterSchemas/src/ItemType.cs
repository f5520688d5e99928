/*
 * Lists the 16-bit item type codes, one per value and not combinable.
 */
namespace MOSSConverter.ConverterSchemas {
    using System;
    
    
    /// <summary>
    /// Codes fall in two groups: small values 0 to 24, and Text, Number, Time, Formula and UserId
    /// at multiples of 256, whose list or range forms take the next value, e.g. Text 1280, TextList
    /// 1281. Declaration order differs from numeric order, and default(ItemType) is
    /// InvalidOrUnknown.
    /// </summary>
    public enum ItemType : ushort {
        
        Text = 1280,
        
        TextList = 1281,

        RFC822Text = 1282,
        
        Number = 768,
        
        NumberRange = 769,
        
        Time = 1024,
        
        TimeRange = 1025,
        
        Formula = 1536,
        
        Composite = 1,
        
        InvalidOrUnknown = 0,
        
        Collation = 2,
        
        Object = 3,
        
        NoteRefList = 4,
        
        ViewFormat = 5,
        
        Icon = 6,
        
        UserId = 1792,
        
        NoteLinkList = 7,
        
        Signature = 8,
        
        Seal = 9,
        
        SealData = 10,
        
        SealList = 11,
        
        HighLights = 12,
        
        WorkSheetData = 13,
        
        UserData = 14,
        
        Query = 15,
        
        Action = 16,
        
        AssistantInfo = 17,
        
        ViewMapDataSet = 18,
        
        ViewMapLayout = 19,
        
        LSObject = 20,
        
        Html = 21,
        
        SchedList = 22,
        
        CalendarFormat = 23,
        
        MimePart = 24,
    }
}
