namespace Broker.BrokerTypes
{
    public class JsonResult
    {
    }
}
