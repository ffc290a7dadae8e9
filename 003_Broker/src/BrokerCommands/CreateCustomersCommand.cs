/*
 * Relay command creating customers; the email-password flag, the overwrite flag and the NIP meta
 * field name are sent beside the list under data.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class CreateCustomersCommand : Command
    {
        public string meta_field_nip;
        public bool send_password_via_email;
        public bool overwrite;
        public List<Customer> Customers;
    }
}
