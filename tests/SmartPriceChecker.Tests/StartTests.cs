/*
 * Tests the program's start-up in two ways. The first test starts PriceCheckerApp in process on a
 * new folder, then starts it again on the same folder, so the second start sees the database the
 * first one left. The other tests launch the built program as a child process through Run, type an
 * answer on its console and check what it prints. Run stops the child once it listens or exits.
 */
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
            // Kept outside the first using block so the second app can reuse the first app's
            // folder after the first is disposed.
            string folder;
            using (var first = new PriceCheckerApp())
            {
                var response = await first.NewBrowser().GetAsync("/Settings/Home");

                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.Contains("/Account/Login", response.Headers.Location!.ToString());
                using var scope = first.Services.CreateScope();
                var database = scope.ServiceProvider.GetRequiredService<DM_DbContextForRW>();
                // SqlQuery for a scalar type reads a column named Value, which is why the column
                // is aliased.
                Assert.Equal("2023.1", await database.Database.SqlQuery<string>($"SELECT SystemVersion AS Value FROM AcSystemPriceChecker").SingleAsync());
                Assert.Empty(database.AcPriceCheckerSettings);
                Assert.Empty(database.AcPriceCheckerCarouselImage);
                Assert.Empty(database.Users);
                folder = first.Folder;
            }

            using var second = new PriceCheckerApp { Folder = folder };
            var again = await second.NewBrowser().GetAsync("/Settings/Home");

            Assert.Equal(HttpStatusCode.Redirect, again.StatusCode);
            // The second start is expected to leave "Y" unread on its input, meaning it asked
            // nothing.
            Assert.Equal("Y", second.Input.ReadLine());
        }

        /// <summary>
        /// The built program started in a folder of its own, with the answer typed on its console:
        /// its output until it exits, or until it listens, when it is stopped; and whether it exited
        /// by itself. The folder comes first on the PATH, where a stand-in for the shell's opener
        /// says what it was asked to open.
        /// </summary>
        private static async Task<(string Output, bool Exited)> Run(string folder, string answer)
        {
            // This script only echoes "Opened:" and its arguments, so the output shows whether the
            // program tried to open anything.
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"Opened: $*\"\n");
            File.SetUnixFileMode(Path.Combine(folder, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "SmartPriceChecker.dll"))
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // Putting the folder first makes this script win over any system xdg-open.
            start.Environment["PATH"] = folder + Path.PathSeparator + start.Environment["PATH"];
            // Port 0 lets the system pick a free port, so runs don't collide.
            start.Environment["ASPNETCORE_URLS"] = "http://127.0.0.1:0";
            using var program = Process.Start(start)!;
            // Written before any prompt appears; it waits in the input buffer until the program
            // reads it.
            await program.StandardInput.WriteLineAsync(answer);
            string output = "";
            string? line;
            // A null line means output closed because the program ended. A read stalled for 60
            // seconds throws a TimeoutException instead.
            while (!output.Contains("Now listening") && (line = await program.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(60))) != null)
            {
                output += line + "\n";
            }
            // A listening server won't exit, so it gets a zero wait. Otherwise the program gets up
            // to 10 seconds to exit by itself.
            bool exited = program.WaitForExit(output.Contains("Now listening") ? 0 : 10000);
            program.Kill();
            return (output, exited);
        }

        [Fact]
        public async Task AnsweringNoOnAnOlderDatabaseRefusesAndExits()
        {
            // A new empty folder with answer N; the program should report 2021.3, refuse and exit
            // without listening.
            var (output, exited) = await Run(Directory.CreateTempSubdirectory("pricechecker-").FullName, "N");

            Assert.True(exited);
            Assert.Contains("Do you want to run the update script? (Y/N)", output);
            Assert.Contains("Unable to login to database that is not match with the application version.", output);
            Assert.Contains("Database version: 2021.3 Build 0000", output);
            Assert.DoesNotContain("Now listening", output);
            Assert.DoesNotContain("Opened:", output);
            Assert.DoesNotContain("Error", output);
        }

        [Fact]
        public async Task ADatabaseThisProgramHasNeverRunOnIsOfferedTheUpgradeAndStarts()
        {
            string folder = Directory.CreateTempSubdirectory("pricechecker-").FullName;
            // A zero-byte database file; with Y the program is still expected to report 2021.3 and
            // then listen.
            File.WriteAllBytes(Path.Combine(folder, "DynaMod.db"), Array.Empty<byte>());

            var (output, _) = await Run(folder, "Y");

            Assert.Contains("Database version: 2021.3 Build 0000", output);
            Assert.Contains("Now listening", output);
        }
    }
}
