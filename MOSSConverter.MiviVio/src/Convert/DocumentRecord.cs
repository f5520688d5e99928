/*
 * Tracks one document's number and last-modified time. A DocumentNo of -1 marks a design document
 * and a Modified of DateTime.MinValue marks a new one, so the defaults describe a new, non-design
 * record.
 */
using System;

namespace MOSSConverter.MiviVio.Convert
{
    public class DocumentRecord
    {
        public const int DESIGN_DOCUMENT_NO = -1;

        public int DocumentNo = 0;

        public DateTime Modified = DateTime.MinValue;

        public bool IsDesign
        {
            get
            {
                return DocumentNo == DESIGN_DOCUMENT_NO;
            }
        }

        public bool IsNew
        {
            get
            {
                return Modified == DateTime.MinValue;
            }
        }
    }
}
