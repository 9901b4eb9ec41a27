/*
 * Carries the sign-in record sent to and received from the CRM service, and turns it into UTF-8
 * JSON text and back with DataContractJsonSerializer. The two helpers keep no state and build a
 * fresh serializer on each call.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

public static class CRMDataContract
{
    /// <summary>
    /// Each JSON key comes from the Name argument of its DataMember, not from the property name.
    /// Renaming a property therefore leaves its key on the wire unchanged.
    /// </summary>
    [DataContract]
    public class objCRMLogin
    {
        [DataMember(Name = "CRMCategoryID")]
        public int CRMCategoryID { get; set; }

        [DataMember(Name = "LoginTypeId")]
        public int LoginTypeId { get; set; }

        [DataMember(Name = "FromCustomerId")]
        public long FromCustomerId { get; set; }

        [DataMember(Name = "LoginId")]
        public long LoginId { get; set; }

        [DataMember(Name = "Password")]
        public string Password { get; set; }

        [DataMember(Name = "SystemIP")]
        public string SystemIP { get; set; }

        [DataMember(Name = "SystemName")]
        public string SystemName { get; set; }

        /// <summary>
        /// Error and Message are read from the reply. A request can leave them at false and null.
        /// </summary>
        [DataMember(Name = "Error")]
        public bool Error { get; set; }

        [DataMember(Name = "Message")]
        public string Message { get; set; }
    }

    public static string objCRMLogin_To_JSON(objCRMLogin value)
    {
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(objCRMLogin));
        using (MemoryStream ms = new MemoryStream())
        {
            serializer.WriteObject(ms, value);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }

    public static objCRMLogin json_To_objCRMLogin(string json)
    {
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(objCRMLogin));
        using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
        {
            // Keys missing from the JSON leave their properties at default values. Malformed JSON
            // makes ReadObject throw. A null json throws already in Encoding.GetBytes.
            return (objCRMLogin)serializer.ReadObject(ms);
        }
    }
}
