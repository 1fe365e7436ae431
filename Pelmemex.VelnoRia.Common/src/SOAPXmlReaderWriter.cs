/*
 * Saves and restores whole object graphs as SOAP-formatted XML files with SoapFormatter, one
 * object per file, and shows serialization errors in a message box.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Summary description for SOAPXmlReaderWriter
    /// </summary>
    public class SOAPXmlReaderWriter
    {
        public static object ReadXmlFile(object objReturned, string strFileName)
        {
            // Opened before the try, so a missing or locked file throws to the caller instead of
            // showing a message.
            Stream fileStreamHeader = new FileStream(strFileName, FileMode.Open);
            SoapFormatter soapFormatter = new SoapFormatter();
            try
            {
                return soapFormatter.Deserialize(fileStreamHeader);
            }
            catch (SerializationException ex)
            {
                // Only SerializationException is handled. Other exceptions propagate after the
                // finally block closes the stream.
                MessageBox.Show("Error to retrieve " + strFileName + " \nException: " + ex.Message);
            }
            finally
            {
                fileStreamHeader.Close();
            }
            // Reached only after a handled error, so null means the file could not be
            // deserialized.
            return null;
        }
        public static bool WriteXmlFile(object objSaved, string strFileName)
        {
            // FileMode.Create truncates an existing file, so a failed write leaves it empty or
            // partial.
            Stream FileStream = new FileStream(strFileName, FileMode.Create);
            SoapFormatter soapFormatter = new SoapFormatter();
            try
            {
                soapFormatter.Serialize(FileStream, objSaved);
            }
            catch (SerializationException ex)
            {
                // The finally block still closes the stream after this return.
                MessageBox.Show("Error to Write " + strFileName + " \nException: " + ex.Message);
                return false;
            }
            finally
            {
                FileStream.Close();
            }
            return true;
        }
    }
}
