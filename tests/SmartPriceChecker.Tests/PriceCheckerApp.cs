using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Hosting;

// The working folder and the console are the process's own, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartPriceChecker.Tests
{
    /// <summary>
    /// The program started by its own Program, in a working folder of its own (where the SQL Server
    /// stand-in keeps its database), with Y typed on the console for the upgrade it offers.
    /// </summary>
    public class PriceCheckerApp : WebApplicationFactory<Program>
    {
        public string Folder { get; init; } = Directory.CreateTempSubdirectory("pricechecker-").FullName;

        public StringReader Input { get; } = new StringReader("Y\n");

        protected override IHost CreateHost(IHostBuilder builder)
        {
            // The factory finds the program's content root through this file, in the working folder.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "MvcTestingAppManifest.json"), Path.Combine(Folder, "MvcTestingAppManifest.json"), true);
            Directory.SetCurrentDirectory(Folder);
            Console.SetIn(Input);
            return base.CreateHost(builder);
        }

        public HttpClient NewBrowser() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        public static Task<HttpResponseMessage> Post(HttpClient browser, string path, params (string Name, string Value)[] fields)
            => browser.PostAsync(path, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Name, f.Value))));

        public static Task<HttpResponseMessage> SignUp(HttpClient browser, string email, string password, string confirmPassword)
            => Post(browser, "/Account/SignUp", ("FirstName", "Ada"), ("LastName", "Lovelace"), ("Email", email), ("Password", password), ("ConfirmPassword", confirmPassword));

        public static Task<HttpResponseMessage> LogIn(HttpClient browser, string email, string password)
            => Post(browser, "/Account/Login?returnUrl=%2FSettings%2FHome", ("Email", email), ("Password", password));

        public async Task<HttpClient> SignedInBrowser()
        {
            var browser = NewBrowser();
            string email = Guid.NewGuid().ToString("N") + "@shop.test";
            await SignUp(browser, email, "Secret#1", "Secret#1");
            await LogIn(browser, email, "Secret#1");
            return browser;
        }
    }
}
