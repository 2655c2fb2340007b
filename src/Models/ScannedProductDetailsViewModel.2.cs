/*
 * Carries one scanned product's result to the view: codes, unit and conversion data, prices,
 * description and image. It also holds the caller's location and whether it was within range, plus
 * an error flag and message.
 */
namespace SmartPriceChecker.Models
{
    public class ScannedProductDetailsViewModel
    {
        public string Code { get; set; }
        public string Uom { get; set; }
        public string IsBaseUom { get; set; }
        public string BaseUom { get; set; }
        public string Operator { get; set; }
        /// <summary>
        /// Nullable rate and prices let a missing value differ from zero.
        /// </summary>
        public decimal? ConversionRate { get; set; }
        public decimal? UomPrice { get; set; }
        public string BarCode { get; set; }
        public decimal? Posprice { get; set; }
        public string Description { get; set; }
        public byte[] ImageDisplay { get; set; }
        public bool IsError { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string LocationId { get; set; }
        public bool IsLocationWithinRange { get; set; }
        public string ErrorMsg { get; set; }
    }
}
