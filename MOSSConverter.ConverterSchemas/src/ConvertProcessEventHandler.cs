/*
 * Declares the callback signatures that a conversion process uses to report starting, progress by
 * category and by detail, completion and abort; each one passes the reporting IConvertProcess as
 * sender.
 */
using System;
using System.Xml.Schema;

namespace MOSSConverter.ConverterSchemas
{
    /// <summary>
    /// ConvertProcessEventHandler allows consumers to be notified of conversion status
    /// </summary>
    public class ConvertProcessEventHandler
    {
        public delegate void Start(IConvertProcess sender);
        /// <summary>
        /// The current and maximum counts let a listener work out a share done; for example, 3 of
        /// 12 gives 25 percent.
        /// </summary>
        public delegate void ProgressCategory(IConvertProcess sender, Int32 iCurrent, Int32 iMax, String sCategory);
        public delegate void ProgressDetail(IConvertProcess sender, Int32 iCurrent, Int32 iMax, String sDetail);
        public delegate void Complete(IConvertProcess sender);
        public delegate void Abort(IConvertProcess sender);
    }
}
