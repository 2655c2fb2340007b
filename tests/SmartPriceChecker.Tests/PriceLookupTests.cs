/*
 * Posts barcode lookups to the price route and reads the JSON reply. Covers a found product with
 * and without an image, and every refusal branch. The tests rely on shop rows the fixture
 * provides: stores L001 and L002 and products under company C001. Refusals still return a success
 * status, so each case checks errorMsg rather than the status.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;

namespace SmartPriceChecker.Tests
{
    public class PriceLookupTests : IClassFixture<PriceCheckerApp>
    {
        private readonly PriceCheckerApp _app;

        public PriceLookupTests(PriceCheckerApp app)
        {
            _app = app;
        }

        private async Task<JsonElement> LookUp(string path)
        {
            // The lookup takes everything from the route, so the post has no body.
            var response = await _app.CreateClient().PostAsync(path, null);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        [Fact]
        public async Task FindsTheProductsDescriptionPriceAndImage()
        {
            // As the QR page posts it before the browser gives a position.
            var product = await LookUp("/9555000000011/L001/Kiosk/undefined/undefined%20");

            Assert.Equal("Mineral Water 500ml", product.GetProperty("description").GetString());
            // Posprice comes from the store's own stock row, not from the company row.
            Assert.Equal(1.20m, product.GetProperty("posprice").GetDecimal());
            Assert.Equal("9555000000011", product.GetProperty("barCode").GetString());
            Assert.Equal("Kiosk", product.GetProperty("priceCheckerMode").GetString());
            Assert.False(product.GetProperty("hasPromo").GetBoolean());
            Assert.Equal(JsonValueKind.Null, product.GetProperty("errorMsg").ValueKind);
            byte[] image = Convert.FromBase64String(product.GetProperty("imageDisplay").GetString()!);
            // Comparing the first four bytes with the seeded image checks the base64 round trip.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, image[..4]);
        }

        [Fact]
        public async Task InsideTheDistanceLimitAProductWithoutImageIsFound()
        {
            // The trailing space still parses, and this position is within L002's limit. L001
            // accepted "undefined" above only because its distance control is not "Y".
            var product = await LookUp("/9555000000028/L002/Mobile/3.1395/101.6870%20");

            Assert.Equal("Instant Noodles Curry", product.GetProperty("description").GetString());
            Assert.Equal(4.60m, product.GetProperty("posprice").GetDecimal());
            Assert.Equal(JsonValueKind.Null, product.GetProperty("imageDisplay").ValueKind);
            Assert.Equal(JsonValueKind.Null, product.GetProperty("errorMsg").ValueKind);
        }

        /// <summary>
        /// One case per refusal in order: no store row for L009, inactive store L003, a position
        /// too far from L002, no position at L002, an unknown barcode, and an inactive product at
        /// L001.
        /// </summary>
        [Theory]
        [InlineData("/9555000000011/L009/Kiosk/0/0", "not available at this store")]
        [InlineData("/9555000000011/L003/Kiosk/0/0", "not available at this store")]
        [InlineData("/9555000000011/L002/Mobile/3.2/101.7", "too far from the store")]
        [InlineData("/9555000000011/L002/Mobile/undefined/undefined%20", "use your location")]
        [InlineData("/1234567890123/L001/Kiosk/0/0", "not in the system")]
        [InlineData("/9555000000035/L001/Kiosk/0/0", "not active")]
        public async Task RefusesWithAMessage(string path, string message)
        {
            using (var scope = _app.Services.CreateScope())
            {
                // An inactive store at L003.
                var shop = scope.ServiceProvider.GetRequiredService<DM_DbContext>();
                // Theory cases share the fixture's database, so the row is added only once.
                if (shop.AcPriceCheckerStore.Find("PC003") == null)
                {
                    shop.AcPriceCheckerStore.Add(new AcPriceCheckerStore { AcPriceCheckerStoreId = "PC003", AcCompanyId = "C001", AcLocationId = "L003", IsActive = "N" });
                    shop.SaveChanges();
                }
            }

            var refusal = await LookUp(path);

            Assert.Contains(message, refusal.GetProperty("errorMsg").GetString());
            // Refuse returns before Description is filled in.
            Assert.Equal(JsonValueKind.Null, refusal.GetProperty("description").ValueKind);
        }
    }
}
