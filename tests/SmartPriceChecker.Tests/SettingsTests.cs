/*
 * Exercises the settings screens end to end and the settings repository directly. The HTTP tests
 * sign in, post a form or files, and follow the redirect to check the screen. They then read the
 * kiosk page and the stored row to see that the change took effect and that its reset restores the
 * defaults. All tests share one fixture and its settings row with id 1, so each sets the values it
 * asserts on. The repository tests call Update, Reset and GetAsync in one scope to pin down which
 * values each call keeps.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using SmartPriceChecker.Models;
using SmartPriceChecker.Repository;
using static SmartPriceChecker.Tests.PriceCheckerApp;

namespace SmartPriceChecker.Tests
{
    public class SettingsTests : IClassFixture<PriceCheckerApp>
    {
        private const string Kiosk = "/Home/Index?locationId=L001&priceCheckerMode=Kiosk";
        /// <summary>
        /// Every upload sends these same bytes, so served files can be compared with this array.
        /// </summary>
        private static readonly byte[] Upload = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
        private readonly PriceCheckerApp _app;

        public SettingsTests(PriceCheckerApp app)
        {
            _app = app;
        }

        /// <summary>
        /// Each name in fileNames adds one copy of Upload under the same form field, so several
        /// files post as one list; the named fields go in as text parts.
        /// </summary>
        private static Task<HttpResponseMessage> PostFiles(HttpClient browser, string path, string fileField, string[] fileNames, params (string Name, string Value)[] fields)
        {
            var form = new MultipartFormDataContent();
            foreach (string fileName in fileNames)
            {
                form.Add(new ByteArrayContent(Upload), fileField, fileName);
            }
            foreach (var (name, value) in fields)
            {
                form.Add(new StringContent(value), name);
            }
            return browser.PostAsync(path, form);
        }

        /// <summary>
        /// Follows the action's redirect, as the browser does, and checks that the screen says it saved.
        /// </summary>
        private static async Task<string> Saved(HttpClient browser, Task<HttpResponseMessage> posting)
        {
            var response = await posting;
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            string page = await browser.GetStringAsync(response.Headers.Location);
            Assert.Contains("Saved.", page);
            return page;
        }

        /// <summary>
        /// A new scope gets a repository with a fresh context, so it reads what the requests saved
        /// rather than anything cached.
        /// </summary>
        private async Task<SettingsViewModel> Stored()
        {
            using var scope = _app.Services.CreateScope();
            return await scope.ServiceProvider.GetRequiredService<ISettingsRepository>().GetAsync(1);
        }

        [Fact]
        public async Task HomeLinksEveryScreenAndEachOpens()
        {
            var browser = await _app.SignedInBrowser();

            string home = await browser.GetStringAsync("/Settings/Home");

            // Each screen must be linked from the home page and must open for the signed-in user.
            foreach (string screen in new[] { "UpdateLogo", "UpdateTheme", "UpdateCarouselImages", "UpdatePlaybackVideo", "UpdatePopUpModal", "SmartUpdater" })
            {
                Assert.Contains($"href=\"/Settings/{screen}\"", home);
                Assert.Equal(HttpStatusCode.OK, (await browser.GetAsync("/Settings/" + screen)).StatusCode);
            }
        }

        [Fact]
        public async Task LogoIsUploadedServedShownInTheNavbarAndReset()
        {
            var browser = await _app.SignedInBrowser();

            string page = await Saved(browser, PostFiles(browser, "/Settings/LogoUpload", "file", new[] { "Logo.PNG" }));

            // The stored name is an id of hex digits and hyphens with the extension lowercased:
            // "Logo.PNG" comes back as a path ending in ".png".
            string logo = Regex.Match(page, @"/upload/images/[0-9a-f-]+\.png").Value;
            Assert.NotEmpty(logo);
            Assert.Equal(Upload, await browser.GetByteArrayAsync(logo));
            // The kiosk's navbar shows the uploaded logo.
            Assert.Contains($"<img src=\"{logo}\"", await browser.GetStringAsync(Kiosk));

            Assert.DoesNotContain(logo, await browser.GetStringAsync("/Settings/ResetLogo"));
            // Reset clears the stored path to null, and the kiosk then no longer shows the logo.
            Assert.Null((await Stored()).LogoFilePath);
            Assert.DoesNotContain(logo, await browser.GetStringAsync(Kiosk));
        }

        [Fact]
        public async Task DarkThemeDarkensEveryPageUntilReset()
        {
            var browser = await _app.SignedInBrowser();
            // Another test sets the theme to Dark on the shared row, so it is reset first.
            await browser.GetAsync("/Settings/ResetTheme");

            string page = await Saved(browser, Post(browser, "/Settings/SetTheme", ("ThemeName", "Dark")));

            Assert.Contains("<option value=\"Dark\" selected=\"selected\">", page);
            Assert.Contains("data-bs-theme=\"dark\"", await browser.GetStringAsync(Kiosk));
            // The theme applies beyond the kiosk, here to the QR page too.
            Assert.Contains("data-bs-theme=\"dark\"", await browser.GetStringAsync("/Home/QR?locationId=L001&priceCheckerMode=Mobile"));

            Assert.Contains("<option value=\"Default\" selected=\"selected\">", await browser.GetStringAsync("/Settings/ResetTheme"));
            Assert.Null((await Stored()).ThemeName);
            // Reset stores null, which pages render as the light theme and the screen shows as
            // Default.
            Assert.Contains("data-bs-theme=\"light\"", await browser.GetStringAsync(Kiosk));
        }

        [Fact]
        public async Task CarouselImagesReplaceTheOldOnesShowOnTheKioskAndReset()
        {
            var browser = await _app.SignedInBrowser();
            // An earlier upload whose result is not checked; it must be gone after the next one.
            await PostFiles(browser, "/Settings/AddCarouselImage", "CarouselFiles", new[] { "old.png" });

            string page = await Saved(browser, PostFiles(browser, "/Settings/AddCarouselImage", "CarouselFiles", new[] { "first.png", "second.png" }));

            var images = Regex.Matches(page, @"/upload/carousel/[0-9a-f-]+_\w+\.png").Select(m => m.Value).ToList();
            // Only the two new images remain, in upload order, each named id_originalname.
            // Splitting on '_' works because these names hold no underscore.
            Assert.Equal(new[] { "first.png", "second.png" }, images.Select(i => i.Split('_')[1]));
            Assert.Equal(Upload, await browser.GetByteArrayAsync(images[0]));
            string kiosk = await browser.GetStringAsync(Kiosk);
            Assert.Equal(2, Regex.Matches(kiosk, "class=\"carousel-item").Count);
            Assert.All(images, image => Assert.Contains($"src=\"{image}\"", kiosk));

            Assert.DoesNotContain("/upload/carousel/", await browser.GetStringAsync("/Settings/ResetCarouselImage"));
            Assert.DoesNotContain("carousel-item", await browser.GetStringAsync(Kiosk));
        }

        [Fact]
        public async Task PlaybackVideoIsStoredPlayedOnTheKioskAndReset()
        {
            var browser = await _app.SignedInBrowser();

            string page = await Saved(browser, PostFiles(browser, "/Settings/PlaybackVideoUpdate", "file", new[] { "clip.mp4" },
                ("PlaybackVideoIdleTimeout", "9"), ("IsPlaybackVideoActive", "true")));

            string video = Regex.Match(page, @"/upload/video/[0-9a-f-]+\.mp4").Value;
            Assert.NotEmpty(video);
            Assert.Contains("value=\"9\"", page);
            // The checked attribute may come before or after the name attribute.
            Assert.Matches("checked=\"checked\"[^>]*name=\"IsPlaybackVideoActive\"|name=\"IsPlaybackVideoActive\"[^>]*checked=\"checked\"", page);
            string kiosk = await browser.GetStringAsync(Kiosk);
            Assert.Contains($"<video id=\"idleVideo\" src=\"{video}\"", kiosk);
            // The idle timeout is stored in seconds and multiplied to milliseconds in the kiosk
            // script.
            Assert.Contains("9 * 1000", kiosk);

            // A post without a file keeps the stored video path; turning the flag off only stops
            // the kiosk from playing it.
            await Saved(browser, Post(browser, "/Settings/PlaybackVideoUpdate", ("PlaybackVideoIdleTimeout", "9"), ("IsPlaybackVideoActive", "false")));
            Assert.DoesNotContain("<video id=\"idleVideo\"", await browser.GetStringAsync(Kiosk));
            Assert.Equal(video, (await Stored()).VideoFilePath);

            string reset = await browser.GetStringAsync("/Settings/ResetPlaybackVideo");
            Assert.Contains("value=\"4\"", reset);
            Assert.DoesNotContain(video, reset);
            var stored = await Stored();
            // Defaults after reset: no video, a 4-second timeout, and the flag on.
            Assert.Equal((null, 4, true), (stored.VideoFilePath, stored.PlaybackVideoIdleTimeout, stored.IsPlaybackVideoActive));
        }

        [Fact]
        public async Task PopUpIsStoredStylesTheKioskAndReset()
        {
            var browser = await _app.SignedInBrowser();

            string page = await Saved(browser, Post(browser, "/Settings/PopUpModalUpdate",
                ("PopModalFontSize", "40"), ("PopModalPriceFontSize", "50"), ("PopUpModalIdleTimeout", "7"), ("IsPopUpModalImageActive", "false")));

            Assert.Contains("value=\"40\"", page);
            Assert.Contains("value=\"50\"", page);
            Assert.Contains("value=\"7\"", page);
            string kiosk = await browser.GetStringAsync(Kiosk);
            Assert.Contains("font-size: 40px", kiosk);
            Assert.Contains("font-size: 50px", kiosk);
            Assert.Contains("7 * 1000", kiosk);
            Assert.Contains("const showImage = false", kiosk);

            // The pop-up reset brings both font sizes back to 30.
            Assert.Contains("value=\"30\"", await browser.GetStringAsync("/Settings/ResetPopUpModal"));
            var stored = await Stored();
            Assert.Equal(("30", "30", 4, true), (stored.PopModalFontSize, stored.PopModalPriceFontSize, stored.PopUpModalIdleTimeout, stored.IsPopUpModalImageActive));
        }

        [Fact]
        public async Task UploadsThatAreNeitherImagesNorVideosAreRefused()
        {
            var browser = await _app.SignedInBrowser();
            var before = await Stored();

            foreach (var (path, field) in new[] { ("/Settings/LogoUpload", "file"), ("/Settings/PlaybackVideoUpdate", "file"), ("/Settings/AddCarouselImage", "CarouselFiles") })
            {
                // A text file is refused, yet the action still redirects; the screen then lacks
                // the saved message.
                var response = await PostFiles(browser, path, field, new[] { "notes.txt" });
                Assert.DoesNotContain("Saved.", await browser.GetStringAsync(response.Headers.Location));
            }

            var stored = await Stored();
            // Refused uploads leave the stored paths as they were.
            Assert.Equal((before.LogoFilePath, before.VideoFilePath), (stored.LogoFilePath, stored.VideoFilePath));
            Assert.DoesNotContain(stored.CarouselImages, image => image.URL.EndsWith(".txt"));
        }

        [Fact]
        public async Task SavingOneScreenLeavesTheOtherScreensFlagAsItWas()
        {
            var browser = await _app.SignedInBrowser();
            await Post(browser, "/Settings/PopUpModalUpdate", ("IsPopUpModalImageActive", "true"));
            await Post(browser, "/Settings/PlaybackVideoUpdate", ("IsPlaybackVideoActive", "true"));

            // Each screen posts only its own flag, so these saves must carry the other screen's
            // flag over. A bare repository Update would write false for it, as the next test
            // shows.
            await Post(browser, "/Settings/PopUpModalUpdate", ("PopModalFontSize", "31"), ("IsPopUpModalImageActive", "true"));
            await PostFiles(browser, "/Settings/LogoUpload", "file", new[] { "logo.png" });
            await Post(browser, "/Settings/SetTheme", ("ThemeName", "Dark"));
            await Post(browser, "/Settings/PlaybackVideoUpdate", ("IsPlaybackVideoActive", "true"));

            var stored = await Stored();
            Assert.True(stored.IsPlaybackVideoActive);
            Assert.True(stored.IsPopUpModalImageActive);
        }

        /// <summary>
        /// The repository, with every setting changed from its default and both flags set as given.
        /// </summary>
        private static async Task<ISettingsRepository> RepositoryWithEverythingChanged(IServiceScope scope, bool flags)
        {
            var repository = scope.ServiceProvider.GetRequiredService<ISettingsRepository>();
            // Every string is non-blank and every timeout non-zero, so the next Update's blanks
            // and zeros can be told apart from these values.
            await repository.Update(new SettingsViewModel { Id = 1, ThemeName = "Dark", LogoFilePath = "/a.png", VideoFilePath = "/a.mp4", PlaybackVideoIdleTimeout = 8, PopModalFontSize = "41", PopModalPriceFontSize = "42", PopUpModalIdleTimeout = 6, IsPlaybackVideoActive = flags, IsPopUpModalImageActive = flags });
            return repository;
        }

        [Fact]
        public async Task UpdateKeepsBlankStringsAndZeroTimeoutsButAlwaysWritesTheFlags()
        {
            using var scope = _app.Services.CreateScope();
            var repository = await RepositoryWithEverythingChanged(scope, flags: true);

            // Unset ints bind as 0 and unset bools as false. Blank strings and zeros leave the
            // stored values (PlaybackVideoIdleTimeout stays 8), but the two false flags are
            // written.
            await repository.Update(new SettingsViewModel { Id = 1, ThemeName = "", PopModalFontSize = "" });

            var stored = await repository.GetAsync(1);
            Assert.Equal(("Dark", "/a.png", "/a.mp4", 8), (stored.ThemeName, stored.LogoFilePath, stored.VideoFilePath, stored.PlaybackVideoIdleTimeout));
            Assert.Equal(("41", "42", 6), (stored.PopModalFontSize, stored.PopModalPriceFontSize, stored.PopUpModalIdleTimeout));
            Assert.False(stored.IsPlaybackVideoActive);
            Assert.False(stored.IsPopUpModalImageActive);
        }

        [Fact]
        public async Task GetAsyncOfAnIdWithoutARowReturnsTheRowItCreates()
        {
            using var scope = _app.Services.CreateScope();
            // Makes sure row 1 exists before it is changed.
            await scope.ServiceProvider.GetRequiredService<ISettingsRepository>().GetAsync(1);
            var repository = await RepositoryWithEverythingChanged(scope, flags: true);

            var created = await repository.GetAsync(999);

            // The new row gets an id of its own, shown only not to be 1, and holds defaults rather
            // than row 1's values.
            Assert.NotEqual(1, created.Id);
            Assert.Equal((null, "30"), (created.ThemeName, created.PopModalFontSize));
        }

        [Fact]
        public async Task ResetRestoresOnlyTheGroupsMarked()
        {
            using var scope = _app.Services.CreateScope();
            var repository = await RepositoryWithEverythingChanged(scope, flags: false);

            // A "_reset" in PopModalPriceFontSize resets only that size to 30. ThemeName "Default"
            // is no reset mark here, so the theme stays Dark.
            await repository.Reset(new SettingsViewModel { Id = 1, PopModalPriceFontSize = "_reset", ThemeName = "Default" });
            var stored = await repository.GetAsync(1);
            Assert.Equal(("Dark", "/a.png", "/a.mp4", "41", "30", 6), (stored.ThemeName, stored.LogoFilePath, stored.VideoFilePath, stored.PopModalFontSize, stored.PopModalPriceFontSize, stored.PopUpModalIdleTimeout));

            // A "_reset" in VideoFilePath resets the whole video group, and one in
            // PopModalFontSize resets the whole pop-up group, both font sizes included; theme and
            // logo stay.
            await repository.Reset(new SettingsViewModel { Id = 1, VideoFilePath = "_reset", PopModalFontSize = "_reset" });
            stored = await repository.GetAsync(1);
            Assert.Equal(("Dark", "/a.png"), (stored.ThemeName, stored.LogoFilePath));
            Assert.Equal((null, 4, true), (stored.VideoFilePath, stored.PlaybackVideoIdleTimeout, stored.IsPlaybackVideoActive));
            Assert.Equal(("30", "30", 4, true), (stored.PopModalFontSize, stored.PopModalPriceFontSize, stored.PopUpModalIdleTimeout, stored.IsPopUpModalImageActive));
        }

        [Fact]
        public async Task CheckUpdatesStartsTheUpdaterAndRendersItsView()
        {
            var browser = await _app.SignedInBrowser();

            string page = await browser.GetStringAsync("/Settings/CheckUpdates");

            // The page must report the start and link back to itself.
            Assert.Contains("The updater has been started.", page);
            Assert.Contains("href=\"/Settings/CheckUpdates\"", page);
        }
    }
}
