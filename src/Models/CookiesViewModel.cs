/*
 * Carries a single logo file path for the view.
 */
namespace SmartPriceChecker.Models
{
    public class CookiesViewModel
    {
        public string logoFilePath { get; set; }
    }
}
