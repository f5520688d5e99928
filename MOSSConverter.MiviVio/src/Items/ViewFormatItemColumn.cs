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
        internal ConverterSchemas.ViewColumnFormatSortOrder SortOrder
        {
            get
            {
                ConverterSchemas.ViewColumnFormatSortOrder result;
                if (((int)(this.Format1.Flags1) & 0x0001) == 0)
                {
                    result = ConverterSchemas.ViewColumnFormatSortOrder.None;
                }
                else if (((int)(this.Format1.Flags1) & 0x0004) == 0)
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
        internal virtual bool IsSortCategorize
        {
            get { return (((int)(this.Format1.Flags1) & 0x0002) != 0); }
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
