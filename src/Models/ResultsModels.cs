/*
 * Shapes for showing results. AssessmentViewModel lists attributes with their category, text,
 * image and PDF address. ProfileViewModel groups a person's attributes into primary, style and
 * natural lists, plus their truths. UploadPdfToBlobStorageRequest sends a page's HTML with a
 * profile type and guid. No property has validation.
 */
namespace RealStrengths.Models.ResultsModels;

public class AssessmentViewModel
{
	public Guid? userProfileGuid { get; set; }
	public string nameOnProfile { get; set; }
	public List<UserAssessmentAttributeModel> attributes { get; set; }
}

public class UserAssessmentAttributeModel
{
	public string attributeCategoryName { get; set; }
	public string attributeName { get; set; }
	public string attributeDescription { get; set; }
	public string attributeImage { get; set; }
	public string attributePDF { get; set; }
}

public class ProfileViewModel
{
	public Guid UserGuid { get; set; }
	public Guid UserProfileGuid { get; set; }
	public int ProfileTypeId { get; set; }
	public string FullName { get; set; }
	public string SalesforceId { get; set; }
	public List<ProfileAttributeModel> PrimaryAttributes { get; set; }
	public List<ProfileAttributeModel> StyleAttributes { get; set; }
	public List<ProfileAttributeModel> NaturalAttributes { get; set; }
	public List<UserTruthModel> UserTruths { get; set; }
}

public class ProfileAttributeModel
{
	public string strFamilyName { get; set; }
	public string strAttributeName { get; set; }
	public string audioUrl { get; set; }
	public string pdfUrl { get; set; }
}

public class UserTruthModel
{
	public string Description { get; set; }
}

public class UploadPdfToBlobStorageRequest
{
	public ProfileTypeName profileType { get; set; }
	/// <summary>
	/// A string here, unlike the Guid-typed fields above, so binding does not check that it is a
	/// guid.
	/// </summary>
	public string userProfileGuid { get; set; }
	public string html { get; set; }
}
