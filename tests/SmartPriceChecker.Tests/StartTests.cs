using System.Diagnostics;
using System.Net;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using SmartPriceChecker.Data;

namespace SmartPriceChecker.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task FreshDatabaseIsUpgradedOnYesThenServesAndTheNextStartAsksNothing()
        {
            string folder;
            using (var first = new PriceCheckerApp())
            {
                var response = await first.NewBrowser().GetAsync("/Settings/Home");

                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.Contains("/Account/Login", response.Headers.Location!.ToString());
                using var scope = first.Services.CreateScope();
                var database = scope.ServiceProvider.GetRequiredService<DM_DbContextForRW>();
                Assert.Equal("2023.1", await database.Database.SqlQuery<string>($"SELECT SystemVersion AS Value FROM AcSystemPriceChecker").SingleAsync());
                Assert.Empty(database.AcPriceCheckerSettings);
                Assert.Empty(database.AcPriceCheckerCarouselImage);
                Assert.Empty(database.Users);
                folder = first.Folder;
            }

            using var second = new PriceCheckerApp { Folder = folder };
            var again = await second.NewBrowser().GetAsync("/Settings/Home");

            Assert.Equal(HttpStatusCode.Redirect, again.StatusCode);
            Assert.Equal("Y", second.Input.ReadLine());
        }

        [Fact]
        public async Task AnsweringNoOnAnOlderDatabaseRefusesAndExits()
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "SmartPriceChecker.dll"))
            {
                WorkingDirectory = Directory.CreateTempSubdirectory("pricechecker-").FullName,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using var program = Process.Start(start)!;
            await program.StandardInput.WriteLineAsync("N");
            string output = await program.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromSeconds(60));

            Assert.True(program.WaitForExit(10000));
            Assert.Contains("Do you want to run the update script? (Y/N)", output);
            Assert.Contains("Unable to login to database that is not match with the application version.", output);
            Assert.Contains("Database version: 2021.3 Build 0000", output);
            Assert.DoesNotContain("Now listening", output);
        }
    }
}
