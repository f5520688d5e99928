/*
 * Two 16-bit enums describe access-control entries: a combinable set of bit flags, and a single
 * ordered level from 0 to 6.
 */
namespace MOSSConverter.ConverterSchemas {
    using System;
    
    
    /// <summary>
    /// Each flag is a distinct power of two, so several combine with bitwise OR; 8192 has no member
    /// between ReleaseLockedDoc and AdminReaderAuthor.
    /// </summary>
    [System.FlagsAttribute()]
    public enum AccessControlFlags : ushort {
        
        AuthorNoCreate = 1,
        
        Server = 2,
        
        NoDelete = 4,
        
        CreatePrAgent = 8,
        
        CreatePrFolder = 16,
        
        Person = 32,
        
        Group = 64,
        
        CreateFolder = 128,
        
        CreateLotusScript = 256,
        
        PublicReader = 512,
        
        PublicWriter = 1024,
        
        MonitorsDisallowed = 2048,
        
        ReleaseLockedDoc = 4096,
        
        AdminReaderAuthor = 16384,
        
        AdminServer = 32768,
    }
    
    public enum AccessControlLevel : ushort {
        
        Noaccess = 0,
        
        Depositor = 1,
        
        Reader = 2,
        
        Author = 3,
        
        Editor = 4,
        
        Designer = 5,
        
        Manager = 6,
    }
}
