/*
 * Declares one WCF REST operation, answered on HTTP GET of GetServiceStatus with a JSON body.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

[ServiceContract]
public interface IService
{
    [OperationContract]
    [WebGet(UriTemplate = "GetServiceStatus", ResponseFormat = WebMessageFormat.Json)]
    ServiceStatus GetServiceStatus();
}
