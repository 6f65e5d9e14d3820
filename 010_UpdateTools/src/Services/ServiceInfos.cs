/*
 * Pairs a service name with an owner string in two public, mutable fields set by the constructor.
 */
namespace upgrade_db
{
    public class ServiceInfos
    {
        public string ServiceName;

        public string Owner;

        public ServiceInfos(string ServiceName, string Owner)
        {
            this.ServiceName = ServiceName;
            this.Owner = Owner;
        }
    }
}
