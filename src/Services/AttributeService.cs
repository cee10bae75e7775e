using RealStrengths.Shared;
using System.Net.Http.Json;

namespace RealStrengths.Client.Services;

public class AttributeService
{
	private readonly HttpClient Http;
	private Dictionary<string, AttributeData> Attributes;

	public AttributeService(HttpClient httpClient)
	{
		Http = httpClient;
	}

	/// <summary>
	/// The data file is read once. Names match whatever their case; an unknown name gives null.
	/// </summary>
	public async Task<AttributeData> GetAttributeData(string name)
	{
		Attributes ??= new Dictionary<string, AttributeData>(
			await Http.GetFromJsonAsync<Dictionary<string, AttributeData>>("data/attributes.json"), StringComparer.OrdinalIgnoreCase);

		return name != null && Attributes.TryGetValue(name, out var data) ? data : null;
	}
}
