/*
 * Holds the signed-in or trial visitor's session flags and picks the route the root page redirects
 * to. Init copies flags from a UserStateInitModel and then derives defaultRoute from them. It
 * therefore has to run before anything reads defaultRoute, which stays empty until then.
 */
using Jalbetia.Auth.Models;
using RealStrengths.Models;

namespace RealStrengths.Client.Services;

public class UserState
{
	public bool authenticated { get; set; }
	public bool hasAssessment { get; set; }
	public bool hasProfile { get; set; }
	public bool hasStartedQuestionnaire { get; set; }
	public bool hasCompletedQuestionnaire { get; set; }
	public bool isTrialUser { get; set; }
	public UserInfo user { get; set; }
	public Guid? userProfileGuid { get; set; }
	public List<UserMessageModel> userMessageList { get; set; }

	public string defaultRoute { get; set; } = "";

	#region Default Route Helpers

	/// <summary>
	/// Checks run in priority order: an existing profile wins, a missing profile Guid sends to
	/// /intro, a completed questionnaire goes to the assessment results, and anything else goes to
	/// the questionnaire. For example, a Guid with no profile, an unfinished questionnaire and a
	/// query of "?x=1" gives "/questionnaire?x=1".
	/// </summary>
	private string GetDefaultRouteForAuthenticatedUsers(Guid? paramUserProfileGuid, bool paramHasProfile, bool paramHasCompletedQuestionnaire, string requestQueryString)
	{
		string route;

		if (paramHasProfile == true)
		{
			route = "/results/profile";
		}
		else if (!paramUserProfileGuid.HasValue)
		{
			route = "/intro";
		}
		else if (paramHasCompletedQuestionnaire)
		{
			route = "/results/assessment";
		}
		else
		{
			route = "/questionnaire";
		}

		// The query string is appended as is, so it must already carry its leading question mark.
		if (!string.IsNullOrEmpty(requestQueryString))
		{
			route += requestQueryString;
		}

		return route;
	}

	private string GetDefaultRouteForTrialUsers(bool paramHasCompletedQuestionnaire, string requestQueryString)
	{
		string route;
		if (paramHasCompletedQuestionnaire == true)
		{
			route = "/account";
		}
		else
		{
			route = "/questionnaire";
		}

		if (!string.IsNullOrEmpty(requestQueryString))
		{
			route += requestQueryString;
		}

		return route;
	}

	#endregion


	public void Init(UserStateInitModel initArgs)
	{
		if (initArgs.isAnonymousTrialUser == true) { isTrialUser = true; }


		if (initArgs.isAuthenticated == true)
		{
			authenticated = true;

			if (initArgs.userInitInfo != null)
			{
				// These two flags are only ever raised here and never cleared, so a second call to
				// Init cannot reset them.
				if (initArgs.userInitInfo.hasAssessment) { hasAssessment = true; }
				if (initArgs.userInitInfo.hasProfile) { hasProfile = true; }
				userProfileGuid = initArgs.userInitInfo.userProfileGuid;

				hasStartedQuestionnaire = initArgs.userInitInfo.hasStartedQuestionnaire;
				hasCompletedQuestionnaire = initArgs.userInitInfo.hasCompletedQuestionnaire;
				// For authenticated users, the server's value replaces the anonymous-trial flag
				// set earlier in Init.
				isTrialUser = initArgs.userInitInfo.isTrialUser;

				userMessageList = initArgs.userInitInfo.userMessages;
			}

			if (initArgs.userInfo != null)
			{
				user = initArgs.userInfo;
			}

			// On a fresh instance with no userInitInfo, the Guid is null and there is no profile,
			// so the route comes out as /intro.
			defaultRoute = GetDefaultRouteForAuthenticatedUsers(userProfileGuid, hasProfile, hasCompletedQuestionnaire, initArgs.requestQueryString);

		}
		else if (initArgs.isAnonymousTrialUser)
		{
			userProfileGuid = initArgs.userInitInfo?.userProfileGuid;
			defaultRoute = GetDefaultRouteForTrialUsers(initArgs.userInitInfo?.hasCompletedQuestionnaire == true, initArgs.requestQueryString);
			hasStartedQuestionnaire = initArgs.userInitInfo?.hasStartedQuestionnaire == true;
			hasCompletedQuestionnaire = initArgs.userInitInfo?.hasCompletedQuestionnaire == true;
		}
		else
		{
			// A null query string concatenates as empty, so anonymous visitors land on plain
			// /intro.
			defaultRoute = "/intro" + initArgs.requestQueryString;
		}
	}
}
