using Jalbetia.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using RealStrengths.Client;
using RealStrengths.Client.Services;
using RealStrengths.Models;
using System.Net.Http.Json;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");
Program.AddServices(builder.Services, new Uri(builder.HostEnvironment.BaseAddress), builder.Configuration["JalbetiaAuthUri"]);

var host = builder.Build();

// The server tells who the visitor is from its cookies; the page's query string is handed on to
// the default route.
var query = new Uri(host.Services.GetRequiredService<NavigationManager>().Uri).Query;
var initModel = await host.Services.GetRequiredService<HttpClient>().GetFromJsonAsync<UserStateInitModel>("api/user/init" + query);
host.Services.GetRequiredService<UserState>().Init(initModel);

await host.RunAsync();

public partial class Program
{
	/// <summary>
	/// Everything the pages inject. In WebAssembly there is one user per app, so each service is
	/// a single instance.
	/// </summary>
	public static void AddServices(IServiceCollection services, Uri baseAddress, string jalbetiaAuthUri)
	{
		services.AddSingleton(new HttpClient { BaseAddress = baseAddress });
		services.AddSingleton(new AppState { JalbetiaAuthUri = jalbetiaAuthUri });
		services.AddSingleton<UserState>();
		services.AddSingleton<ResultsState>();
		services.AddSingleton<MessageService>();
		services.AddSingleton<CookieService>();
		services.AddSingleton<QuestionnaireService>();
		services.AddSingleton<ResultsService>();
		services.AddSingleton<SendEmailsService>();
		services.AddSingleton<AccountService>();
		services.AddSingleton<AttributeService>();
	}
}

// ProfilePage imports this namespace; none of the client's classes live in it.
namespace RealStrengths.Client.Components { }
