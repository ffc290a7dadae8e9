using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Broker.BrokerTypes
{
    /// <summary>A JSON answer's fields by name, left for the caller to read.</summary>
    public class JsonResult : Dictionary<string, JToken>
    {
    }
}
