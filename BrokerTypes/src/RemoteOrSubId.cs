namespace Broker.BrokerTypes
{
    /// <summary>An order or return id on the platform, by its string sub id; equal when the sub ids are.</summary>
    public class RemoteOrSubId
    {
        public string sub_id { get; set; }

        public RemoteOrSubId(string sub_id)
        {
            this.sub_id = sub_id;
        }

        public override bool Equals(object obj)
        {
            return obj is RemoteOrSubId other && sub_id == other.sub_id;
        }

        public override int GetHashCode()
        {
            return (sub_id ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return sub_id;
        }
    }
}
