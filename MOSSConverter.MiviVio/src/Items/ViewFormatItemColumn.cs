/*
 * Wraps one view column's native format records together with its item name, title and formula,
 * all held in internal fields. The column's sort order, categorize flag, data type, number format
 * and time format are all read from the first format record. Nothing is computed at construction;
 * each property reads the record when called.
 */
namespace MOSSConverter.MiviVio.Items
{
    public class ViewFormatItemColumn
    {
        internal Native.VIEW_COLUMN_FORMAT Format1;
        internal Native.VIEW_COLUMN_FORMAT2 Format2;
        internal string ItemName;
        internal string Title;
        internal string Formula;

        internal ViewFormatItemColumn()
        {
            //nop
        }

        internal ConverterSchemas.ViewColumnFormatFlags1 Flags1
        {
            get { return this.Format1.Flags1; }
        }
        /// <summary>
        /// Sort order comes from two flags. Without Sort the result is None, whatever
        /// SortDescending says; with Sort it is Descending when SortDescending is set and Ascending
        /// otherwise.
        /// </summary>
        internal ConverterSchemas.ViewColumnFormatSortOrder SortOrder
        {
            get
            {
                ConverterSchemas.ViewColumnFormatSortOrder result;
                if ((this.Format1.Flags1 & ConverterSchemas.ViewColumnFormatFlags1.Sort) == 0)
                {
                    result = ConverterSchemas.ViewColumnFormatSortOrder.None;
                }
                else if ((this.Format1.Flags1 & ConverterSchemas.ViewColumnFormatFlags1.SortDescending) == 0)
                {
                    result = ConverterSchemas.ViewColumnFormatSortOrder.Ascending;
                }
                else
                {
                    result = ConverterSchemas.ViewColumnFormatSortOrder.Descending;
                }
                return result;
            }
        }
        /// <summary>
        /// True when the SortCategorize flag is set; the Sort flag is not consulted.
        /// </summary>
        internal virtual bool IsSortCategorize
        {
            get { return ((this.Format1.Flags1 & ConverterSchemas.ViewColumnFormatFlags1.SortCategorize) != 0); }
        }

        internal ConverterSchemas.ViewColumnFormatDataType DataType
        {
            get { return this.Format1.FormatDataType; }
        }
        internal Native.NFMT NumberFormat
        {
            get
            {
                return this.Format1.NumberFormat;
            }
        }
        internal Native.TFMT TimeFormat
        {
            get
            {
                return this.Format1.TimeFormat;
            }
        }
    }
}
