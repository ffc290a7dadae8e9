using System;

namespace Broker.BrokerTypes
{
    /// <summary>A progress report passed to BrokerProxy.OnProgres.</summary>
    public class Progress : EventArgs
    {
    }
}
