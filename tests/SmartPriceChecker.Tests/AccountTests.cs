/*
 * Drives the account pages over HTTP through the shared PriceCheckerApp fixture, so each test uses
 * its own email to avoid clashing with users made by the others. Each test keeps one browser whose
 * cookie carries the sign-in between requests. Redirects are read from Location headers rather
 * than followed. Success shows as a redirect, failure as a page with its error text.
 */
using System.Net;
using static SmartPriceChecker.Tests.PriceCheckerApp;

namespace SmartPriceChecker.Tests
{
    public class AccountTests : IClassFixture<PriceCheckerApp>
    {
        private readonly PriceCheckerApp _app;

        public AccountTests(PriceCheckerApp app)
        {
            _app = app;
        }

        [Fact]
        public async Task SignUpThenLogInReachesTheSettingsGreetedByFirstName()
        {
            var browser = _app.NewBrowser();

            var signedUp = await SignUp(browser, "ada@shop.test", "Secret#1", "Secret#1");
            // Sign-up redirects to the log-in page instead of signing in.
            Assert.Equal("/Account/Login", signedUp.Headers.Location!.ToString());
            var loggedIn = await LogIn(browser, "ada@shop.test", "Secret#1");

            Assert.Equal("/Settings/Home", loggedIn.Headers.Location!.ToString());
            string page = await browser.GetStringAsync("/Settings/Home");
            Assert.Contains("Hello, Ada", page);
            Assert.Contains("Log out", page);
        }

        [Fact]
        public async Task RefusesAnUnconfirmedPasswordAndAWrongPassword()
        {
            var browser = _app.NewBrowser();

            var unconfirmed = await SignUp(browser, "grace@shop.test", "Secret#1", "Secret#2");
            Assert.Equal(HttpStatusCode.OK, unconfirmed.StatusCode);
            Assert.Contains("The passwords do not match", await unconfirmed.Content.ReadAsStringAsync());
            // The unconfirmed sign-up made no account, so logging in with it fails.
            var neverMade = await LogIn(browser, "grace@shop.test", "Secret#1");
            Assert.Contains("Invalid email or password", await neverMade.Content.ReadAsStringAsync());

            await SignUp(browser, "grace@shop.test", "Secret#1", "Secret#1");
            var wrong = await LogIn(browser, "grace@shop.test", "Secret#9");

            Assert.Equal(HttpStatusCode.OK, wrong.StatusCode);
            Assert.Contains("Invalid email or password", await wrong.Content.ReadAsStringAsync());
            var settings = await browser.GetAsync("/Settings/Home");
            // The log-in path is absolute and is followed by a ReturnUrl query, hence StartsWith.
            Assert.StartsWith("http://localhost/Account/Login", settings.Headers.Location!.ToString());
        }

        [Fact]
        public async Task ChangePasswordMakesTheOldOneFailAndTheNewOneWork()
        {
            var browser = _app.NewBrowser();
            await SignUp(browser, "alan@shop.test", "Secret#1", "Secret#1");
            await LogIn(browser, "alan@shop.test", "Secret#1");

            var changed = await Post(browser, "/Account/ChangePassword", ("CurrentPassword", "Secret#1"), ("NewPassword", "Better#2"), ("ConfirmNewPassword", "Better#2"));

            Assert.Contains("Your password has been changed.", await changed.Content.ReadAsStringAsync());
            // A fresh browser carries no cookie, so each log-in is judged alone; a 200 means the
            // form came back with an error.
            var old = await LogIn(_app.NewBrowser(), "alan@shop.test", "Secret#1");
            Assert.Equal(HttpStatusCode.OK, old.StatusCode);
            var renewed = await LogIn(_app.NewBrowser(), "alan@shop.test", "Better#2");
            // Only a successful log-in redirects.
            Assert.Equal(HttpStatusCode.Redirect, renewed.StatusCode);
        }

        [Fact]
        public async Task LogOutSendsTheSettingsBackToTheLogInPage()
        {
            var browser = _app.NewBrowser();
            await SignUp(browser, "edsger@shop.test", "Secret#1", "Secret#1");
            await LogIn(browser, "edsger@shop.test", "Secret#1");
            // Shows the browser is signed in before logging out, so the later redirect comes from
            // the log-out.
            Assert.Equal(HttpStatusCode.OK, (await browser.GetAsync("/Account/ChangePassword")).StatusCode);

            await browser.GetAsync("/Account/Logout");

            var settings = await browser.GetAsync("/Settings/Home");
            Assert.Equal(HttpStatusCode.Redirect, settings.StatusCode);
            Assert.StartsWith("http://localhost/Account/Login", settings.Headers.Location!.ToString());
        }
    }
}
