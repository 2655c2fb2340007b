/*
 * Holds one carousel image's name and URL, tied by SettingId and Setting to its owning
 * AcPriceCheckerSettings.
 */
namespace SmartPriceChecker.Data
{
    public class AcPriceCheckerCarouselImage
    {
        public int Id { get; set; }
        public int SettingId { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }

        public AcPriceCheckerSettings Setting { get; set; }
    }
}
