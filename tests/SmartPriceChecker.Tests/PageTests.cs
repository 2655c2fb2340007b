/*
 * Renders each page through the fixture's client and checks that it uses the shared layout and
 * carries the values from its query string. Also checks that the script, style and sound files the
 * pages load are served as static files.
 */
namespace SmartPriceChecker.Tests
{
    public class PageTests : IClassFixture<PriceCheckerApp>
    {
        private readonly PriceCheckerApp _app;

        public PageTests(PriceCheckerApp app)
        {
            _app = app;
        }

        [Theory]
        [InlineData("/Home/Index?locationId=L001&priceCheckerMode=Kiosk", "const locationId = \"L001\"", "const priceCheckerMode = \"Kiosk\"", "id=\"barcode\"", "font-size: 30px")]
        [InlineData("/Home/QR?locationId=L001&priceCheckerMode=Mobile", "'/' + barcode + '/L001/Mobile/'", "<style>", "/js/html5-qrcode.min.js", "/lib/jquery/dist/jquery.min.js")]
        [InlineData("/Home/Stock?barCode=9555000000011&locationId=L002&priceCheckerMode=Mobile", "url: '/9555000000011/L002/Mobile/'", "/lib/jquery/dist/jquery.min.js")]
        [InlineData("/Home/Error", "An error occurred while processing your request.", "Request ID")]
        public async Task RendersInTheLayoutWithItsValues(string path, params string[] expected)
        {
            string page = await _app.CreateClient().GetStringAsync(path);

            // The navbar and the bootstrap and sweetalert2 scripts come from the layout, so every
            // page must have them.
            Assert.Contains("id=\"navbar\"", page);
            Assert.Contains("/lib/bootstrap/dist/js/bootstrap.bundle.min.js", page);
            Assert.Contains("/lib/sweetalert2/dist/sweetalert2.all.min.js", page);
            Assert.All(expected, text => Assert.Contains(text, page));
        }

        [Theory]
        [InlineData("/lib/jquery/dist/jquery.min.js")]
        [InlineData("/js/html5-qrcode.min.js")]
        [InlineData("/sound/beep.wav")]
        [InlineData("/lib/bootstrap/dist/css/bootstrap.min.css")]
        [InlineData("/lib/bootstrap/dist/js/bootstrap.bundle.min.js")]
        [InlineData("/lib/sweetalert2/dist/sweetalert2.all.min.js")]
        public async Task ServesTheFilesThePagesLoad(string path)
        {
            var response = await _app.CreateClient().GetAsync(path);

            // Any non-success status, such as 404 for a missing file, throws and fails the case.
            response.EnsureSuccessStatusCode();
        }
    }
}
