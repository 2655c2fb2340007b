/*
 * Serves the three price-checker pages and the JSON price lookup they post to. The pages take a
 * location id and a mode from the query string and pass them through ViewBag into their scripts;
 * the kiosk page also gets the settings row with id 1. ScannedProductDetails walks the shop tables
 * in a fixed order: store, barcode, company stock, store stock, then image. It stops at the first
 * failed check with a message in ErrorMsg. Every reply, refused or not, is the same view model
 * sent as JSON with a success status.
 */
using System.Diagnostics;
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;
using SmartPriceChecker.Repository;

namespace SmartPriceChecker.Controllers
{
    public class HomeController : Controller
    {
        private readonly DM_DbContext _dbContext;
        private readonly ISettingsRepository _settingsRepository;

        public HomeController(DM_DbContext dbContext, ISettingsRepository settingsRepository)
        {
            _dbContext = dbContext;
            _settingsRepository = settingsRepository;
        }

        /// <summary>
        /// The kiosk page of one store, set up by the settings screens.
        /// </summary>
        public async Task<IActionResult> Index(string locationId, string priceCheckerMode)
        {
            ViewBag.locationId = locationId;
            ViewBag.priceCheckerMode = priceCheckerMode;
            // Always settings id 1; GetAsync creates a row with defaults when none exists.
            return View(await _settingsRepository.GetAsync(1));
        }

        public IActionResult QR(string locationId, string priceCheckerMode)
        {
            ViewBag.locationId = locationId;
            ViewBag.priceCheckerMode = priceCheckerMode;
            return View();
        }

        public IActionResult Stock(string barCode, string locationId, string priceCheckerMode)
        {
            ViewBag.barCode = barCode;
            ViewBag.locationId = locationId;
            ViewBag.priceCheckerMode = priceCheckerMode;
            return View();
        }

        /// <summary>
        /// Price lookup posted by the kiosk, QR and Stock pages. The position may come as
        /// "undefined" and with a trailing space; it counts only where the store controls distance.
        /// </summary>
        [HttpPost("/{barcode}/{locationId}/{priceCheckerMode}/{latitude}/{longitude}")]
        public async Task<IActionResult> ScannedProductDetails(string barcode, string locationId, string priceCheckerMode, string latitude, string longitude)
        {
            var result = new ScannedProductDetailsViewModel { BarCode = barcode, PriceCheckerMode = priceCheckerMode };

            var store = await _dbContext.AcPriceCheckerStore.FirstOrDefaultAsync(x => x.AcLocationId == locationId);
            // A missing row and any IsActive other than "Y" both refuse, so a store must exist and
            // be switched on.
            if (store == null || store.IsActive != "Y")
            {
                return Refuse("The price checker is not available at this store.");
            }

            if (store.IsEnableDistanceControl == "Y")
            {
                // NumberStyles.Float admits trailing white space, so "101.6870 " parses while
                // "undefined" fails and refuses. The invariant culture keeps the dot as the
                // decimal separator whatever the server's culture.
                if (!double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double lat) ||
                    !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                {
                    return Refuse("Please allow this page to use your location.");
                }
                // DistanceLimit is compared directly with the metres DistanceInMetres returns.
                if (DistanceInMetres(lat, lon, (double)store.Poslatitude, (double)store.Poslongitude) > (double)store.DistanceLimit)
                {
                    return Refuse("You are too far from the store to check prices.");
                }
            }

            var stockBarcode = await _dbContext.AcStockBarcode
                .FirstOrDefaultAsync(x => x.Barcode == barcode && x.AcCompanyId == store.AcCompanyId);
            if (stockBarcode == null)
            {
                return Refuse("The product is not in the system!");
            }

            // The stock id and unit of measure from the barcode row pick the company's stock row,
            // so one barcode leads to one stock unit.
            var stock = await _dbContext.AcStockCompany
                .FirstOrDefaultAsync(x => x.AcCompanyId == store.AcCompanyId && x.AcStockId == stockBarcode.AcStockId && x.AcStockUomid == stockBarcode.AcStockUomid);
            if (stock == null || stock.StockIsActive != "Y")
            {
                return Refuse("The product is not active.");
            }

            var stockLocation = await _dbContext.AcStockLocation
                .FirstOrDefaultAsync(x => x.AcCompanyId == store.AcCompanyId && x.AcLocationId == locationId && x.AcStockId == stockBarcode.AcStockId && x.AcStockUomid == stockBarcode.AcStockUomid);
            if (stockLocation == null || stockLocation.StockIsActiveAtPos != "Y")
            {
                return Refuse("The product is not sold at this store.");
            }

            // The image is matched on company and stock only, not on unit, and a missing image is
            // not a refusal.
            var image = await _dbContext.AcStockPosimage
                .FirstOrDefaultAsync(x => x.AcCompanyId == store.AcCompanyId && x.AcStockId == stockBarcode.AcStockId);

            result.Description = stock.StockDescription1;
            result.Posprice = stockLocation.StockPosPrice;
            // Image bytes go out as a base64 string; with no image the field stays null.
            result.ImageDisplay = image == null ? null : Convert.ToBase64String(image.ImageDisplay);
            // ASP.NET Core writes the properties in camelCase, as the tests read them
            // (description, posprice, errorMsg).
            return Json(result);

            // Refusals keep BarCode and PriceCheckerMode from the request but leave Description,
            // Posprice and ImageDisplay unset.
            IActionResult Refuse(string message)
            {
                result.ErrorMsg = message;
                return Json(result);
            }
        }

        /// <summary>
        /// Great-circle distance between two positions in degrees.
        /// </summary>
        private static double DistanceInMetres(double lat1, double lon1, double lat2, double lon2)
        {
            const double EarthRadius = 6371000;
            double dLat = (lat2 - lat1) * Math.PI / 180, dLon = (lon2 - lon1) * Math.PI / 180;
            // Haversine formula on a sphere of 6371 km. For one degree of latitude and no change
            // in longitude: dLat ≈ 0.017453, a ≈ 7.615e-5, and the result is about 111,195 m.
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadius * Math.Asin(Math.Sqrt(a));
        }

        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Uses the current Activity's id when one is running, and otherwise the request's
            // trace identifier.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
