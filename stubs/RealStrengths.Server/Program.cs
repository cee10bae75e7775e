// Stand-in for the REALStrengths API server, its sign-in service, PDF renderer and mailer.
// Data lives in memory, seeded from seed.json. It also hosts the built client, so one start runs
// the whole program: the app on 127.0.0.1:5080, the sign-in stand-in on 127.0.0.1:5081.
using System.Net.Mail;
using System.Text.Json;
using Jalbetia.Auth.Models;
using RealStrengths.Client.Services;
using RealStrengths.Models;
using RealStrengths.Models.AccountModels;
using RealStrengths.Models.QuestionnaireModels;
using RealStrengths.Models.ResultsModels;
using RealStrengths.Models.SendEmailModels;

const string AuthCookie = "rs_auth";
const string SignInPort = "5081";

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.WebHost.UseUrls("http://127.0.0.1:5080", "http://127.0.0.1:" + SignInPort);
var app = builder.Build();

var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), JsonSerializerOptions.Web);
var users = seed.members;
var questionnaires = new List<Questionnaire>();
var pdfs = new Dictionary<Guid, string>();
var gate = new object();

foreach (var member in users.Where(u => u.profile != null))
{
	member.profile.UserGuid = member.userGuid;
}
foreach (var member in users.Where(u => u.assignedQuestionnaire != null))
{
	NewQuestionnaire(member.userGuid, member.FullName, member.assignedQuestionnaire.Value);
}

Questionnaire NewQuestionnaire(Guid userGuid, string name, Guid profileGuid)
{
	var id = questionnaires.Count + 1;
	var questionnaire = new Questionnaire
	{
		Id = id,
		ProfileGuid = profileGuid,
		UserGuid = userGuid,
		NameOnProfile = name,
		Scenarios = seed.scenarios.Select(s => new ScenarioModel { profileScenarioID = s.id, profileDefID = 1, userProfileID = id, scenarioText = s.text }).ToList()
	};
	questionnaires.Add(questionnaire);
	return questionnaire;
}

User SignedIn(HttpContext context) =>
	Guid.TryParse(context.Request.Cookies[AuthCookie], out var guid) ? users.Find(u => u.userGuid == guid && !u.isTrial) : null;

User Member(string email) => users.Find(u => !u.isTrial && string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase));

Questionnaire Latest(Guid userGuid) => questionnaires.LastOrDefault(q => q.UserGuid == userGuid);

Questionnaire ByProfile(Guid profileGuid) => questionnaires.Find(q => q.ProfileGuid == profileGuid);

static bool IsEmail(string email) =>
	MailAddress.TryCreate(email, out var address) && address.Address == email && address.Host.Contains('.');

void SignIn(HttpContext context, User user) =>
	context.Response.Cookies.Append(AuthCookie, user.userGuid.ToString(), new CookieOptions { Path = "/", HttpOnly = true, SameSite = SameSiteMode.Lax });

// Start-up: who the visitor is, from the sign-in cookie or the trial cookies.
app.MapGet("api/user/init", (HttpContext context) =>
{
	lock (gate)
	{
		var model = new UserStateInitModel { requestQueryString = context.Request.QueryString.Value };
		var member = SignedIn(context);
		if (member != null)
		{
			var latest = Latest(member.userGuid);
			model.isAuthenticated = true;
			model.userInfo = member.Info;
			model.userInitInfo = new UserInitInfoModel
			{
				hasAssessment = latest?.Completed == true,
				hasProfile = member.profile != null,
				userProfileGuid = member.profile?.UserProfileGuid ?? latest?.ProfileGuid,
				hasStartedQuestionnaire = latest?.Started == true,
				hasCompletedQuestionnaire = latest?.Completed == true,
				userMessages = member.messages
			};
		}
		else if (Guid.TryParse(context.Request.Cookies[CookieService.TrialUserProfileGuidCookie], out var trialProfileGuid) && ByProfile(trialProfileGuid) is Questionnaire trial)
		{
			model.isAnonymousTrialUser = true;
			model.userInitInfo = new UserInitInfoModel
			{
				userProfileGuid = trial.ProfileGuid,
				hasStartedQuestionnaire = trial.Started,
				hasCompletedQuestionnaire = trial.Completed,
				isTrialUser = true
			};
		}
		return model;
	}
});

// Questionnaire: a new trial user for a visitor, the given user for a signed-in one.
app.MapPost("api/questionnaire/createPublicQuestionnaire", (PublicQuestionnaireRequestModel request) =>
{
	lock (gate)
	{
		var userGuid = request.userGuid ?? Guid.NewGuid();
		if (request.userGuid == null)
		{
			var names = (request.nameOnProfile ?? "").Split(' ', 2);
			users.Add(new User { userGuid = userGuid, email = request.email, firstName = names[0], lastName = names.ElementAtOrDefault(1), isTrial = true });
		}
		var questionnaire = NewQuestionnaire(userGuid, request.nameOnProfile, Guid.NewGuid());
		return new PublicQuestionnaireResponseModel { userGuid = userGuid, userProfileGuid = questionnaire.ProfileGuid };
	}
});

app.MapGet("api/questionnaire/scenarios/{userProfileGuid:guid}", (Guid userProfileGuid) =>
{
	lock (gate)
	{
		var questionnaire = ByProfile(userProfileGuid);
		return questionnaire == null ? Results.NotFound() : Results.Ok(new GetScenariosResponseModel
		{
			questionnaireStarted = questionnaire.Started,
			currentScenarioId = questionnaire.CurrentScenarioId,
			scenarios = questionnaire.Scenarios
		});
	}
});

app.MapPost("api/questionnaire/scenarioAnswer", (PostScenarioAnswerModel answer) =>
{
	lock (gate)
	{
		var questionnaire = questionnaires.Find(q => q.Id == answer.userProfileID);
		var index = questionnaire?.Scenarios.FindIndex(s => s.profileScenarioID == answer.profileScenarioID) ?? -1;
		if (index < 0)
		{
			return Results.NotFound();
		}
		var scenario = questionnaire.Scenarios[index];
		scenario.userAnswerLeftScore = answer.userAnswerLeftScore;
		scenario.userAnswerRightScore = answer.userAnswerRightScore;
		questionnaire.Started = true;
		questionnaire.CurrentScenarioId = questionnaire.Scenarios[Math.Min(index + 1, questionnaire.Scenarios.Count - 1)].profileScenarioID;
		questionnaire.Completed |= answer.isLastAnswer;
		return Results.Ok();
	}
});

// The recording that recorder.js uploads, kept with the profile.
app.MapPost("api/questionnaire/videoRecording", async (HttpRequest request) =>
{
	var form = await request.ReadFormAsync();
	var file = form.Files["recording"];
	lock (gate)
	{
		var questionnaire = Guid.TryParse(form["userProfileGuid"], out var profileGuid) ? ByProfile(profileGuid) : null;
		if (file == null || questionnaire == null || questionnaire.UserGuid.ToString() != form["userGuid"])
		{
			return Results.BadRequest();
		}
		using var content = new MemoryStream();
		file.CopyTo(content);
		questionnaire.Recording = content.ToArray();
		questionnaire.VideoStatus = $"recorded {file.ContentType}";
		app.Logger.LogInformation("Recording stored for profile {Profile}: {Bytes} bytes of {Type}", profileGuid, questionnaire.Recording.Length, file.ContentType);
		return Results.Ok();
	}
});

app.MapPost("api/questionnaire/videoRecordingSkipped", (PostVideoRecordingSkipModel request) =>
	SetVideoStatus(request.userProfileGuid, "skipped"));

app.MapPost("api/questionnaire/videoRecordingError", (PostVideoRecordingErrorModel request) =>
	SetVideoStatus(request.userProfileGuid, "error: " + request.errorMessage));

IResult SetVideoStatus(Guid profileGuid, string status)
{
	lock (gate)
	{
		var questionnaire = ByProfile(profileGuid);
		if (questionnaire == null)
		{
			return Results.NotFound();
		}
		questionnaire.VideoStatus = status;
		app.Logger.LogInformation("Recording for profile {Profile}: {Status}", profileGuid, status);
		return Results.Ok();
	}
}

// Accounts.
app.MapPost("api/account/verify", (AccountVerifyRequest request) =>
{
	lock (gate)
	{
		var member = Member(request.email);
		return new AccountVerifyResponse
		{
			isJalbetiaMember = member != null,
			isRealStrengthsUser = member != null && (member.profile != null || Latest(member.userGuid)?.Completed == true)
		};
	}
});

app.MapGet("api/account/userInfo/{userGuid:guid}", (Guid userGuid) =>
{
	lock (gate)
	{
		var user = users.Find(u => u.userGuid == userGuid);
		return user == null ? Results.NotFound() : Results.Ok(new UserInfoResponse { email = user.email, firstName = user.firstName, lastName = user.lastName });
	}
});

// A new member takes the trial's guid, so the trial's assessment stays theirs.
app.MapPost("api/account/create", (AccountModel request, HttpContext context) =>
{
	lock (gate)
	{
		var trial = users.Find(u => u.userGuid == request.tempGuid && u.isTrial);
		if (!IsEmail(request.email) || Member(request.email) != null || trial == null)
		{
			return Results.BadRequest();
		}
		trial.isTrial = false;
		trial.email = request.email;
		trial.firstName = request.firstName;
		trial.lastName = request.lastName;
		trial.membershipLevel = "Basic";
		SignIn(context, trial);
		return Results.Ok();
	}
});

// The sign-in stand-in: signs in the member with that email and returns to returnUrl.
app.MapGet("login", (string email, string returnUrl, HttpContext context) =>
{
	lock (gate)
	{
		var member = Member(email);
		if (member == null)
		{
			return Results.Content("<p>No account has that email.</p>", "text/html", statusCode: 401);
		}
		SignIn(context, member);
		return Results.Redirect(returnUrl);
	}
}).RequireHost("*:" + SignInPort);

// Back from sign-in: the trial's assessment joins the signed-in member and the trial cookies go.
app.MapGet("existing-account/{trialUserGuid:guid?}", (Guid? trialUserGuid, HttpContext context) =>
{
	lock (gate)
	{
		var member = SignedIn(context);
		if (member != null && trialUserGuid is Guid trialGuid && users.Find(u => u.userGuid == trialGuid && u.isTrial) is User trial)
		{
			questionnaires.Where(q => q.UserGuid == trialGuid).ToList().ForEach(q => q.UserGuid = member.userGuid);
			users.Remove(trial);
		}
		context.Response.Cookies.Delete(CookieService.TrialUserGuidCookie);
		context.Response.Cookies.Delete(CookieService.TrialUserProfileGuidCookie);
		return Results.Redirect("/");
	}
});

// Results: one strength a category, the stronger side of its pair by the stored answers.
app.MapGet("api/results/assessment/{userProfileGuid:guid}", (Guid userProfileGuid) =>
{
	lock (gate)
	{
		var questionnaire = ByProfile(userProfileGuid);
		if (questionnaire?.Completed != true)
		{
			return Results.NotFound();
		}
		var scores = seed.attributes.Keys.ToDictionary(name => name, name => 0);
		foreach (var scenario in questionnaire.Scenarios)
		{
			var attribute = seed.scenarios.Find(s => s.id == scenario.profileScenarioID).attribute;
			scores[attribute] += scenario.userAnswerRightScore ?? 0;
			scores[Opposite(attribute)] += scenario.userAnswerLeftScore ?? 0;
		}
		var strongest = seed.attributes.GroupBy(a => a.Value.category)
			.Select(pair => pair.OrderByDescending(a => scores[a.Key]).First());
		return Results.Ok(new AssessmentViewModel
		{
			userProfileGuid = questionnaire.ProfileGuid,
			nameOnProfile = questionnaire.NameOnProfile,
			attributes = strongest.Select(a => new UserAssessmentAttributeModel
			{
				attributeCategoryName = a.Value.category,
				attributeName = a.Key,
				attributeDescription = a.Value.description,
				attributeImage = "images/placeholder.png",
				attributePDF = $"/media/{a.Key.ToLower()}.pdf"
			}).ToList()
		});
	}
});

string Opposite(string attribute) =>
	seed.attributes.First(a => a.Key != attribute && a.Value.category == seed.attributes[attribute].category).Key;

app.MapGet("api/results/profile/{id:guid}", (Guid id) =>
{
	lock (gate)
	{
		var member = users.Find(u => u.profile != null && (u.userGuid == id || u.profile.UserProfileGuid == id));
		return member == null ? Results.NotFound() : Results.Ok(member.profile);
	}
});

app.MapPost("api/user/dismissUserMessage", (UserMessageModel message) =>
{
	lock (gate)
	{
		var user = users.Find(u => u.userGuid == message.userGuid);
		if (user == null)
		{
			return Results.NotFound();
		}
		user.messages.Add(message);
		return Results.Ok(message);
	}
});

// The PDF renderer is not rebuilt: the posted HTML is kept and served at the returned address.
app.MapPost("api/results/assessment/pdf", (UploadPdfToBlobStorageRequest request) =>
{
	var id = Guid.NewGuid();
	lock (gate)
	{
		pdfs[id] = request.html;
	}
	return $"/api/results/pdf/{id}";
});

app.MapGet("api/results/pdf/{id:guid}", (Guid id) =>
{
	lock (gate)
	{
		return pdfs.TryGetValue(id, out var html) ? Results.Content(html, "text/html") : Results.NotFound();
	}
});

// The mailer stand-in records each mail in the log and refuses a malformed address.
app.MapPost("api/sendEmail/{kind}", (string kind, SendEmailClientRequestModel mail) =>
{
	if (!IsEmail(mail.Email))
	{
		return Results.BadRequest();
	}
	app.Logger.LogInformation("Mail ({Kind}) to {Email}, {FirstName}: {Link} from {Sender}", kind, mail.Email, mail.FirstName, mail.Link, mail.EmailMessage);
	return Results.Ok();
});

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.MapFallbackToFile("index.html");

app.Run();

class Seed
{
	public Dictionary<string, SeedAttribute> attributes { get; set; }
	public List<SeedScenario> scenarios { get; set; }
	public List<User> members { get; set; }
}

class SeedAttribute
{
	public string category { get; set; }
	public string description { get; set; }
}

class SeedScenario
{
	public int id { get; set; }
	public string attribute { get; set; }
	public string text { get; set; }
}

class User
{
	public Guid userGuid { get; set; }
	public string email { get; set; }
	public string firstName { get; set; }
	public string lastName { get; set; }
	public string membershipLevel { get; set; }
	public bool isTrial { get; set; }
	public ProfileViewModel profile { get; set; }
	public Guid? assignedQuestionnaire { get; set; }
	public List<UserMessageModel> messages { get; set; } = new();

	public string FullName => $"{firstName} {lastName}";

	public UserInfo Info => new() { UserGuid = userGuid, EmailAddress = email, FullName = FullName, MembershipLevel = membershipLevel };
}

class Questionnaire
{
	public int Id { get; set; }
	public Guid ProfileGuid { get; set; }
	public Guid UserGuid { get; set; }
	public string NameOnProfile { get; set; }
	public bool Started { get; set; }
	public bool Completed { get; set; }
	public int? CurrentScenarioId { get; set; }
	public List<ScenarioModel> Scenarios { get; set; }
	public string VideoStatus { get; set; }
	public byte[] Recording { get; set; }
}
