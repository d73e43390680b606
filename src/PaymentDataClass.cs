/*
 * Keeps payment entries as string pairs and stores the whole object as UTF-8 XML at one fixed
 * path. Save overwrites that file. Load deserializes it and, on any failure, returns a fresh empty
 * instance that it saves at once, so the file exists afterwards.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class PaymentDataClass
{
    public SerializableDictionary<string, string> paymentDataList = new SerializableDictionary<string, string>();
    /// <summary>
    /// Writes compact output with no indentation but with an XML declaration.
    /// </summary>
    private readonly XmlWriterSettings xmlWriterSettings = new XmlWriterSettings {
        Indent = false,
        OmitXmlDeclaration = false,
        Encoding = Encoding.UTF8,
    };

    public PaymentDataClass()
    {
    }

    /// <summary>
    ///     課金情報を保存する。
    /// </summary>
    public void Save()
    {
        // XML シリアライズ
        var xs = new XmlSerializer(typeof(PaymentDataClass));
        using (FileStream fs = new FileStream(Calc.MemoryPaymentDataSavePath, FileMode.Create)) {
            using (XmlWriter writer = XmlWriter.Create(fs, xmlWriterSettings)) {
                xs.Serialize(writer, this);
            }
        }
        Debug.Log("config save ok path=" + Calc.MemoryPaymentDataSavePath);
    }

    /// <summary>
    ///     課金情報の読み込みを行う。
    /// </summary>
    public static PaymentDataClass Load()
    {
        PaymentDataClass result = null;

        try {
            var serializer = new XmlSerializer(typeof(PaymentDataClass));
            // Rejects DTDs and disables external resource resolution while reading the saved file.
            var readerSettings = new XmlReaderSettings {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
            };
            using (FileStream fs = new FileStream(Calc.MemoryPaymentDataSavePath, FileMode.Open)) {
                using (XmlReader reader = XmlReader.Create(fs, readerSettings)) {
                    result = (PaymentDataClass)serializer.Deserialize(reader);
                }
            }
        } catch {
            result = null;
        }
        if (result == null) {
            result = new PaymentDataClass();
            // This Save sits outside the try, so a write failure here propagates out of Load.
            result.Save();
        }

        return result;
    }
}
