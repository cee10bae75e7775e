using Jalbetia.Auth.Models;

namespace RealStrengths.Models;

/// <summary>
/// A notice the user has dismissed; messageIdType 1 is the Leadership welcome notice.
/// </summary>
public class UserMessageModel
{
	public Guid userGuid { get; set; }
	public int messageIdType { get; set; }
	public DateTime createDate { get; set; }
}

/// <summary>
/// What the server knows of the visitor at start-up; UserState.Init turns it into the default route.
/// </summary>
public class UserStateInitModel
{
	public bool isAuthenticated { get; set; }
	public bool isAnonymousTrialUser { get; set; }
	public string requestQueryString { get; set; }
	public UserInfo userInfo { get; set; }
	public UserInitInfoModel userInitInfo { get; set; }
}

public class UserInitInfoModel
{
	public bool hasAssessment { get; set; }
	public bool hasProfile { get; set; }
	public bool hasStartedQuestionnaire { get; set; }
	public bool hasCompletedQuestionnaire { get; set; }
	public bool isTrialUser { get; set; }
	public Guid? userProfileGuid { get; set; }
	public List<UserMessageModel> userMessages { get; set; }
}

public enum ProfileTypeName
{
	Assessment,
	profile
}
