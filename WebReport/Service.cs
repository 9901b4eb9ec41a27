/// <summary>
/// Reports the service as up by returning a ServiceStatus whose Status is always true.
/// </summary>
public class Service : IService
{

    public ServiceStatus GetServiceStatus()
    {
        return new ServiceStatus() { Status = true };
    }
}
