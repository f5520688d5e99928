/*
 * Declares the contract a conversion run implements: five events report start, abort, completion
 * and progress, DoProcess runs the work with a LogWriter, and AbortProcess is the call to stop it.
 */
namespace MOSSConverter.ConverterSchemas {
    
    
    public interface IConvertProcess {
        
        event ConvertProcessEventHandler.Start Start;
        
        event ConvertProcessEventHandler.Abort Abort;
        
        event ConvertProcessEventHandler.Complete Complete;
        
        event ConvertProcessEventHandler.ProgressCategory ProgressCategory;
        
        event ConvertProcessEventHandler.ProgressDetail ProgressDetail;
        
        void DoProcess(LogWriter logger);
        
        void AbortProcess();
    }
}
