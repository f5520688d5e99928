/*
 * Holds the option settings in one static data set. Load replaces it with a fresh set and fills
 * that from the file, swallowing any read error, and Save commits pending changes before writing.
 * Callers should read ConvertOptionDataSet again after each Load, because the instance changes.
 */
namespace MOSSConverter.ConverterSchemas
{
    /// <summary>
    /// オプション情報(OptionSetting\SPSConverter.xml)の保持・読込・保存。
    /// OSSConvertEntryDataStore と同じく静的な一つのデータセットを共有する。
    /// </summary>
    public class ConvertOptionDataStore
    {
        private static ConvertOptionDataSet _DsConvertOption = new ConvertOptionDataSet();

        public static ConvertOptionDataSet ConvertOptionDataSet
        {
            get { return _DsConvertOption; }
        }

        public static void Load(string strOptionFullName)
        {
            _DsConvertOption = new ConvertOptionDataSet();
            try
            {
                XmlAccessor.LoadFromFile(_DsConvertOption, strOptionFullName);
            }
            catch
            {

            }
        }
        public static void Save(string strOptionFullName)
        {
            _DsConvertOption.AcceptChanges();
            XmlAccessor.SaveToFile(_DsConvertOption, strOptionFullName);
        }
    }
}
