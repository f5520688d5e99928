/*
 * Parses a view format value into a list of per-column descriptions when the item is constructed.
 * Initialize walks the value with a running byte offset: a table header, one fixed column record
 * per column, then each column's variable-length strings, then a second table header and a second
 * column record per column, and finally an optional third table header. GetStructure locks the
 * value block for each struct it marshals. Columns returns the parsed list.
 */
using System;
using System.Collections.Generic;

using MOSSConverter.ConverterSchemas;
using MOSSConverter.MiviVio.Native;
using System.Runtime.InteropServices;

namespace MOSSConverter.MiviVio.Items
{
    public class ViewFormatItem : Item
    {
        private List<ViewFormatItemColumn> lstColumn;
        private VIEW_TABLE_FORMAT vtf1;
        private VIEW_TABLE_FORMAT2 vtf2;
        private VIEW_TABLE_FORMAT3 vtf3;

        internal ViewFormatItem(MOSSConverter.MiviVio.Documents.Document doc, MOSSConverter.ConverterSchemas.ItemType wDataType, BLOCKID bidItem)
            : base(doc, wDataType, bidItem)
        {
            Initialize();
        }

        protected override object GetValue()
        {
            return null;
        }

        protected override object[] GetValues()
        {
            return GetValueValues();
        }

        protected virtual object GetStructure(UInt32 dwTagOffset, Type typ)
        {
            // Lock and unlock are paired per struct; the finally block releases the block even
            // when marshalling throws.
            IntPtr lpData = ObtaNixNative.LockItemValueBlock(bidValue, dwTagOffset);
            try
            {
                return Marshal.PtrToStructure(lpData, typ);
            }
            finally
            {
                ObtaNixNative.UnlockItemValueBlock(bidValue);
            }
        }

        protected virtual void Initialize()
        {
            UInt32 offset = 0;

            vtf1 = (VIEW_TABLE_FORMAT)GetStructure(offset, typeof(VIEW_TABLE_FORMAT));
            offset += (UInt32)Marshal.SizeOf(typeof(VIEW_TABLE_FORMAT));

            lstColumn = new List<ViewFormatItemColumn>(vtf1.Columns);
            // The variable-length strings start after all fixed column records, so with 3 columns
            // they begin at sizeof(VIEW_TABLE_FORMAT) + 3 * sizeof(VIEW_COLUMN_FORMAT). From here
            // two cursors run: offset through the fixed records and offsetString through the
            // strings.
            UInt32 offsetString = offset + (UInt32)(Marshal.SizeOf(typeof(VIEW_COLUMN_FORMAT)) * vtf1.Columns);

            for (int iColumn = 0; iColumn < vtf1.Columns; iColumn++)
            {
                ViewFormatItemColumn column = new ViewFormatItemColumn();
                lstColumn.Add(column);

                VIEW_COLUMN_FORMAT vcf1 = (VIEW_COLUMN_FORMAT)GetStructure(offset, typeof(VIEW_COLUMN_FORMAT));
                offset += (UInt32)Marshal.SizeOf(typeof(VIEW_COLUMN_FORMAT));

                column.Format1 = vcf1;

                // One column's strings sit in the order item name, title, formula, constant value,
                // each present only when its size is nonzero; a column with ItemNameSize 4 and
                // TitleSize 6 moves offsetString 10 bytes before its formula.
                if (vcf1.ItemNameSize > 0)
                {
                    UInt16 wError = ObtaNixNative.GetItemOffsetString(bidValue, offsetString, vcf1.ItemNameSize, out column.ItemName);
                    ObtaNixException.ThrowExceptionIfError(wError);
                    offsetString += vcf1.ItemNameSize;
                }

                if (vcf1.TitleSize > 0)
                {
                    UInt16 wError = ObtaNixNative.GetItemOffsetString(bidValue, offsetString, vcf1.TitleSize, out column.Title);
                    ObtaNixException.ThrowExceptionIfError(wError);
                    offsetString += vcf1.TitleSize;
                }

                if (vcf1.FormulaSize > 0)
                {
                    // The formula reader takes no length, so the cursor is advanced by FormulaSize
                    // afterwards.
                    UInt16 wError = ObtaNixNative.GetItemOffsetFormula(bidValue, offsetString, out column.Formula);
                    ObtaNixException.ThrowExceptionIfError(wError);
                    offsetString += vcf1.FormulaSize;
                }

                // The constant value is not read, but its bytes are still passed over so the next
                // column's strings line up.
                offsetString += vcf1.ConstantValueSize;
            }

            // The second table header follows directly after the last column's strings.
            offset = offsetString;

            vtf2 = (VIEW_TABLE_FORMAT2)GetStructure(offset, typeof(VIEW_TABLE_FORMAT2));
            offset += (UInt32)Marshal.SizeOf(typeof(VIEW_TABLE_FORMAT2));

            for (int iColumn = 0; iColumn < vtf1.Columns; iColumn++)
            {
                ViewFormatItemColumn column = lstColumn[iColumn];
                VIEW_COLUMN_FORMAT2 vcf2 = (VIEW_COLUMN_FORMAT2)GetStructure(offset, typeof(VIEW_COLUMN_FORMAT2));
                offset += (UInt32)Marshal.SizeOf(typeof(VIEW_COLUMN_FORMAT2));

                column.Format2 = vcf2;
            }

            // The third table header is read only when the value is long enough to hold it;
            // otherwise a default struct is used.
            if (dwValueLen - 2 >= offset + Marshal.SizeOf(typeof(VIEW_TABLE_FORMAT3)))
            {
                vtf3 = (VIEW_TABLE_FORMAT3)GetStructure(offset, typeof(VIEW_TABLE_FORMAT3));
            }
            else
            {
                vtf3 = new VIEW_TABLE_FORMAT3();
            }
            offset += (UInt32)Marshal.SizeOf(typeof(VIEW_TABLE_FORMAT3));
        }

        public virtual IList<ViewFormatItemColumn> Columns
        {
            get
            {
                return lstColumn;
            }
        }
    }
}
