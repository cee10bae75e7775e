/*
 * Checks which default route UserState.Init picks from authentication, trial status and init info,
 * that the request query string is carried onto that route, and that the index page redirects
 * there.
 */
using RealStrengths.Models;

namespace RealStrengths.Client.Tests;

public class StartTests : ClientTest
{
	[Theory]
	[InlineData(false, false, false, false, true, "/intro?ref=mail")]
	[InlineData(false, true, false, false, true, "/questionnaire?ref=mail")]
	[InlineData(false, true, true, false, true, "/account?ref=mail")]
	[InlineData(true, false, true, false, true, "/results/assessment?ref=mail")]
	[InlineData(true, false, false, false, true, "/questionnaire?ref=mail")]
	[InlineData(true, false, false, true, true, "/results/profile?ref=mail")]
	[InlineData(true, false, false, false, false, "/intro?ref=mail")]
	public void Init_picks_the_default_route_for_each_visitor(bool signedIn, bool trial, bool completed, bool profile, bool hasProfileGuid, string route)
	{
		// requestQueryString is appended to whichever route is chosen.
		UserState.Init(new UserStateInitModel
		{
			isAuthenticated = signedIn,
			isAnonymousTrialUser = trial,
			requestQueryString = "?ref=mail",
			userInitInfo = new UserInitInfoModel { hasCompletedQuestionnaire = completed, hasProfile = profile, userProfileGuid = hasProfileGuid ? ProfileGuid : null }
		});

		// Rows show that an unfinished trial resumes the questionnaire and a completed trial goes
		// to account. A member with a profile goes to profile results, and a member without a
		// profile guid starts at intro.
		Assert.Equal(route, UserState.defaultRoute);
		Assert.Equal(signedIn, UserState.authenticated);
		Assert.Equal(trial, UserState.isTrialUser);
	}

	[Fact]
	public void Init_sends_a_trial_without_init_info_to_the_questionnaire()
	{
		UserState.Init(new UserStateInitModel { isAnonymousTrialUser = true });

		// Without init info a trial still goes to the questionnaire, and with no query string
		// nothing is appended.
		Assert.Equal("/questionnaire", UserState.defaultRoute);
	}

	[Fact]
	public void Start_redirects_to_the_default_route()
	{
		UserState.Init(new UserStateInitModel());

		Render<Pages.Index>();

		Assert.Equal("/intro", Path);
	}
}
