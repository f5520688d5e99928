/*
 * Reads and writes XML for converter schemas, either from resources embedded in this assembly or
 * from files on disk. Each resource name is built as this class's namespace, a dot, and the given
 * file name. DataSet helpers read and write data with XmlReadMode.IgnoreSchema and
 * XmlWriteMode.IgnoreSchema, so a schema has to be loaded into the DataSet first, for example with
 * LoadSchemaFromResource.
 */
using System.Xml;
using System.Xml.Schema;
using System.IO;
using System.Data;
using System.Reflection;

namespace MOSSConverter.ConverterSchemas
{
    public class XmlAccessor
    {
		private static readonly Assembly asm = Assembly.GetExecutingAssembly();

		public static XmlDocument LoadXMLFromResource(string strFileName)
		{
			// For example, "Schema.xsd" resolves to "MOSSConverter.ConverterSchemas.Schema.xsd".
			using (Stream objResourceStream = asm.GetManifestResourceStream(typeof(XmlAccessor).Namespace + "." + strFileName))
			{
				XmlDocument objDocument = new XmlDocument();
				objDocument.Load(objResourceStream);

				return objDocument;
			}
		}
		public static Stream LoadXMLStreamFromResource(string strFileName)
		{
			// The stream is returned open, so the caller owns it and must dispose it.
			return asm.GetManifestResourceStream(typeof(XmlAccessor).Namespace + "." + strFileName);
		}
        public static XmlSchema GetSchemaFromResource(string strFileName)
        {
			using (Stream objResourceStream = asm.GetManifestResourceStream(typeof(XmlAccessor).Namespace + "." + strFileName))
			{
				return XmlSchema.Read(objResourceStream, null);
			}
        }
		public static void LoadSchemaFromResource(DataSet dsData, string strFileName)
		{
			using (Stream objResourceStream = asm.GetManifestResourceStream(typeof(XmlAccessor).Namespace + "." + strFileName))
			{
				dsData.ReadXmlSchema(objResourceStream);
			}
		}
		public static void LoadFromResource(DataSet dsData, string strFileName)
		{
			using (Stream objResourceStream = asm.GetManifestResourceStream(typeof(XmlAccessor).Namespace + "." + strFileName))
			{
				// IgnoreSchema reads the data against the DataSet's current schema and drops any
				// schema written inline in the XML.
				dsData.ReadXml(objResourceStream,XmlReadMode.IgnoreSchema);
			}
		}
		public static void LoadFromFile(DataSet dsData, string strFileName)
		{
			using(Stream objStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
			{
				dsData.ReadXml(objStream,XmlReadMode.IgnoreSchema);
			}
		}
		public static void SaveToFile(DataSet dsData, string strFileName)
		{
			dsData.WriteXml(strFileName, XmlWriteMode.IgnoreSchema);
		}
    }
}
