/*
 * Keeps one process-wide convert-entry dataset that is read from and written to an XML file path
 * the caller supplies. The constructor, Load and ReLoad each replace the shared dataset with a
 * fresh one filled from that file. Save writes it back only when it holds pending changes, so it
 * needs a prior load.
 */
namespace MOSSConverter.ConverterSchemas
{
    public class OSSConvertEntryDataStore
    {
        const string ENTRY_DATASET_SCHEMA_FILENAME = @"ConvertEntryDataSet.xsd";
        const string ENTRY_DATASET_DATA_FILENAME = @"ConvertEntryDataSet.xml";

        /// <summary>
        /// Shared by all instances; each load swaps in a new object, so references taken earlier
        /// from ConvertEntryDataSet keep the old data.
        /// </summary>
        private static OSSConvertEntryDataSet _DsConvertEntry;

        public static OSSConvertEntryDataSet ConvertEntryDataSet
        {
            get { return _DsConvertEntry; }
        }

        private static void LoadConvertEntryDataSet(string strProfileFullName)
        {
            // Created before reading, so callers still get a dataset when reading fails, because
            // the exception is swallowed unreported.
            _DsConvertEntry = new OSSConvertEntryDataSet();
            try
            {
                XmlAccessor.LoadFromFile(_DsConvertEntry, strProfileFullName);
            }
            catch
            {

            }
        }

        private static void SaveConvertEntryDataSet(string strProfileFullName)
        {
            // Without pending changes nothing is written, so an unchanged table never touches the
            // file. AcceptChanges runs after the write, so if SaveToFile throws, the edits stay
            // pending and a later Save writes them.
            if (_DsConvertEntry.HasChanges())
            {
                XmlAccessor.SaveToFile(_DsConvertEntry, strProfileFullName);
                _DsConvertEntry.AcceptChanges();
            }
        }


        /// <summary>
        /// Building any instance reloads the shared dataset, discarding unsaved edits.
        /// </summary>
        public OSSConvertEntryDataStore(string strProfileFullName)
        {
            LoadConvertEntryDataSet(strProfileFullName);
        }

        public static void Load(string strProfileFullName)
        {
            LoadConvertEntryDataSet(strProfileFullName);
        }
        public static void ReLoad(string strProfileFullName)
        {
            LoadConvertEntryDataSet(strProfileFullName);
        }
        public static void Save(string strProfileFullName)
        {
            SaveConvertEntryDataSet(strProfileFullName);
        }
    }
}
