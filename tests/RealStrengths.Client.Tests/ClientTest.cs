/*
 * Gives every client test a page host wired like the running app: the app's own service
 * registrations, an HttpClient whose handler is an in-memory FakeServer, loose JS interop and
 * persistent component state. Tests seed UserState through SignIn or StartTrial and register
 * canned replies with Server.On before rendering. They then read sent bodies back with
 * Server.BodyOf and the current location with Path. FakeServer keys both routes and recorded
 * requests as "METHOD path?query" with the leading slash removed, so a route string must match
 * that form exactly or the call gets 404.
 */
using System.Net;
using System.Net.Http.Json;
using Bunit.TestDoubles;
using Jalbetia.Auth.Models;
using Jalbetia.UI.Services;
using Microsoft.Extensions.DependencyInjection;
using RealStrengths.Client.Services;
using RealStrengths.Models;

namespace RealStrengths.Client.Tests;

/// <summary>
/// Pages render with the services Program.cs registers; HTTP goes to a fake server, JS to bUnit's interop.
/// </summary>
public abstract class ClientTest : BunitContext
{
	/// <summary>
	/// Fixed guids so tests can assert them inside request bodies, cookie values and routes.
	/// </summary>
	protected static readonly Guid UserGuid = Guid.Parse("11111111-1111-1111-1111-111111111111");
	protected static readonly Guid ProfileGuid = Guid.Parse("22222222-2222-2222-2222-222222222222");

	protected readonly FakeServer Server = new();

	protected ClientTest()
	{
		Program.AddServices(Services, new Uri("http://localhost/"), "http://127.0.0.1:5081");
		// Registered after AddServices, so GetRequiredService<HttpClient> resolves this client,
		// because the last registration wins.
		Services.AddSingleton(new HttpClient(Server) { BaseAddress = new Uri("http://localhost/") });
		// Loose mode answers JS calls that no test set up with default values instead of throwing,
		// so only calls whose results matter need setups.
		JSInterop.Mode = JSRuntimeMode.Loose;
		AddBunitPersistentComponentState();
	}

	protected UserState UserState => Services.GetRequiredService<UserState>();

	protected MessageService Messages => Services.GetRequiredService<MessageService>();

	protected string Url => Services.GetRequiredService<BunitNavigationManager>().Uri;

	protected string Path => new Uri(Url).PathAndQuery;

	protected void Navigate(string uri) => Services.GetRequiredService<BunitNavigationManager>().NavigateTo(uri);

	/// <summary>
	/// The defaults describe a member who has finished the questionnaire and holds an assessment;
	/// pass info to model any other state.
	/// </summary>
	protected void SignIn(string membershipLevel = "Basic", UserInitInfoModel info = null) => UserState.Init(new UserStateInitModel
	{
		isAuthenticated = true,
		userInfo = new UserInfo { UserGuid = UserGuid, EmailAddress = "member@example.com", FullName = "Mem Ber", MembershipLevel = membershipLevel },
		userInitInfo = info ?? new UserInitInfoModel { userProfileGuid = ProfileGuid, hasAssessment = true, hasStartedQuestionnaire = true, hasCompletedQuestionnaire = true }
	});

	/// <summary>
	/// completed sets both the started and completed flags, so a trial here is either fresh or
	/// done.
	/// </summary>
	protected void StartTrial(bool completed) => UserState.Init(new UserStateInitModel
	{
		isAnonymousTrialUser = true,
		userInitInfo = new UserInitInfoModel { userProfileGuid = ProfileGuid, hasStartedQuestionnaire = completed, hasCompletedQuestionnaire = completed, isTrialUser = true }
	});

	/// <summary>
	/// Makes the cookie read of the trial user guid return UserGuid.
	/// </summary>
	protected void TrialCookie() => JSInterop.Setup<string>("rsCookies.get", CookieService.TrialUserGuidCookie).SetResult(UserGuid.ToString());
}

public class FakeServer : HttpMessageHandler
{
	private readonly Dictionary<string, Func<HttpResponseMessage>> routes = new();

	public List<(string Route, string Body)> Requests { get; } = new();

	public void On(string route, object body, HttpStatusCode status = HttpStatusCode.OK) =>
		routes[route] = () => new HttpResponseMessage(status) { Content = body is string text ? new StringContent(text) : JsonContent.Create(body) };

	/// <summary>
	/// Returns the body of the latest request to route, and throws if none was sent, which fails
	/// the test.
	/// </summary>
	public string BodyOf(string route) => Requests.Last(r => r.Route == route).Body;

	protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
	{
		var route = $"{request.Method} {request.RequestUri.PathAndQuery.TrimStart('/')}";
		Requests.Add((route, request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
		// Unregistered routes answer 404 rather than throwing, so pages see a failed response.
		return routes.TryGetValue(route, out var respond) ? respond() : new HttpResponseMessage(HttpStatusCode.NotFound);
	}
}
