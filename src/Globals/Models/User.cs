/*
 * The user that IDataStore.Authenticate returns after a successful login.
 */
namespace IXLANO.GALTAZO.Shipper.Globals.Models
{
    public class User
    {
        public string FullName { get; set; }
        public string CompanyName { get; set; }
    }
}
