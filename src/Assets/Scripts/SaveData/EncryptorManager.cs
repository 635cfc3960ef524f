/*
 * Serializes an object to XML with a serializer built for its runtime type, then returns what
 * EncryptionService.Base64Encrypt makes of that text.
 */
using System.IO;
using System.Xml.Serialization;

public class EncryptorManager
{
    private static EncryptorManager instance;

    public static EncryptorManager getInstance()
    {
        if (instance == null)
        {
            instance = new EncryptorManager();
        }

        return instance;
    }

    public string encryptObject(object obj)
    {
        using (var writer = new StringWriter())
        {
            // obj must be non-null, because GetType is called on it before anything else.
            new XmlSerializer(obj.GetType()).Serialize(writer, obj);
            return EncryptionService.Base64Encrypt(writer.ToString());
        }
    }
}
