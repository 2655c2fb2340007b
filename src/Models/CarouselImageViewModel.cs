/*
 * Carries an id, a name and a URL for one carousel image.
 */
namespace SmartPriceChecker.Models
{
    public class CarouselImageViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
    }
}
