/*
 * A terminal as the data stores return it: GetTerminalsAsync filters on TerminalStatus and
 * GetCustomerTerminalAsync looks one up by ID.
 */
namespace IXLANO.GALTAZO.Shipper.Globals.Models
{
    public enum TerminalStatus
    {
        Active,
        Inactive
    }

    public class Terminal
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public string CountryCode { get; set; }
        public string RemoteIdentifier { get; set; }
        public TerminalStatus TerminalStatus { get; set; }
    }
}
