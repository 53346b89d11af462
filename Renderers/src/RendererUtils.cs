/*
 * Helpers for renderers: turning a binary-serialized report back into a ReportOutput, and encoding
 * a string as UTF-8 bytes.
 */
using System.IO;
using System.Text;
using GALDEVIOCommon.Objects;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Xml.Xsl;
using GALDEVIOInternal;

namespace Renderers
{
    public class RendererUtils
    {
        public static ReportOutput DeserializeReportObject(object serializedOutput)
        {
            BinaryFormatter binFormat = new BinaryFormatter();
            // The argument must be a MemoryStream or the cast throws. Reading starts at the
            // stream's current position, and a graph that is not a ReportOutput yields null.
            return binFormat.Deserialize((MemoryStream)serializedOutput) as ReportOutput;
        }

        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }

    }
}
