/*
 * Relay command that sends the list of product packs to create.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class CreateProductPacksCommand : Command
    {
        public List<ProductPack> Packs;
    }
}
