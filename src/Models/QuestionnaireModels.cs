/*
 * Request and response shapes for the questionnaire: starting one, which returns a user and a
 * profile guid, reading its scenarios with the saved scores, and posting one answer at a time.
 * They also cover reporting a skipped or failed video recording. IntroFormModel is the only class
 * here with validation attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace RealStrengths.Models.QuestionnaireModels;

public class GetScenariosResponseModel
{
	public bool questionnaireStarted { get; set; }
	public int? currentScenarioId { get; set; }
	public List<ScenarioModel> scenarios { get; set; }
}

public class ScenarioModel
{
	public int profileScenarioID { get; set; }
	public int profileDefID { get; set; }
	public int userProfileID { get; set; }
	public string scenarioText { get; set; }
	/// <summary>
	/// Both scores are nullable, so a scenario can carry no score on either side.
	/// </summary>
	public int? userAnswerLeftScore { get; set; }
	public int? userAnswerRightScore { get; set; }
}

public class PostScenarioAnswerModel
{
	/// <summary>
	/// Every id here is nullable, so a body that leaves one out still binds and gives null rather
	/// than 0.
	/// </summary>
	public int? profileScenarioID { get; set; }
	public int? profileDefID { get; set; }
	public int? userProfileID { get; set; }
	public int? userAnswerLeftScore { get; set; }
	public int? userAnswerRightScore { get; set; }
	/// <summary>
	/// A plain bool, so a body that leaves it out means false.
	/// </summary>
	public bool isLastAnswer { get; set; }
}

public class PublicQuestionnaireRequestModel
{
	public string jalbetiaID { get; set; }
	public string email { get; set; }
	public string nameOnProfile { get; set; }
	public int profileTypeId { get; set; }
	public string sfid { get; set; }
	public Guid? userGuid { get; set; }
}

public class PublicQuestionnaireResponseModel
{
	public Guid? userGuid { get; set; }
	public Guid? userProfileGuid { get; set; }
}

public class PostVideoRecordingSkipModel
{
	public Guid userGuid { get; set; }
	public Guid userProfileGuid { get; set; }
}

public class PostVideoRecordingErrorModel
{
	public Guid userGuid { get; set; }
	public Guid userProfileGuid { get; set; }
	public string errorMessage { get; set; }
}

/// <summary>
/// The intro form that creates a free assessment.
/// </summary>
public class IntroFormModel
{
	[Required(ErrorMessage = "First name is required.")]
	public string FirstName { get; set; }

	[Required(ErrorMessage = "Last name is required.")]
	public string LastName { get; set; }

	[Required(ErrorMessage = "Email is required."), EmailAddress(ErrorMessage = "Please enter a valid email.")]
	public string Email { get; set; }

	[Required(ErrorMessage = "Country is required.")]
	public string Country { get; set; }

	/// <summary>
	/// No validation attribute, so an unticked box passes.
	/// </summary>
	public bool AgreeToPromo { get; set; }
}
