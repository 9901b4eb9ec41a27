/*
 * Defines data contracts that serialize under fixed member names: a status flag, and a
 * service-pack result carrying a version, an error flag and an error message.
 */
using System;
using System.Runtime.Serialization;

[DataContract]
public class ServiceStatus
{
    [DataMember(Name = "Status")]
    public bool Status { get; set; }
}

[DataContract]
public class ServicePackApply
{
    [DataMember(Name = "Version")]
    public string Version { get; set; }

    [DataMember(Name = "Error")]
    public bool Error { get; set; }

    [DataMember(Name = "ErrorMessage")]
    public string ErrorMessage { get; set; }
}
