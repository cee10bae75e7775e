// Stand-in for the maker's sign-in service models: the signed-in user as the client reads it.
namespace Jalbetia.Auth.Models;

public class UserInfo
{
	public Guid UserGuid { get; set; }
	public string JalbetiaId { get; set; }
	public string EmailAddress { get; set; }
	public string FullName { get; set; }
	public string SalesforceId { get; set; }
	public string MembershipLevel { get; set; }
}
