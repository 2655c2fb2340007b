/*
 * Declares storage for the settings record and its carousel images; SettingsController always
 * passes id 1 and reads through GetAsync before partial updates.
 */
using SmartPriceChecker.Models;
using System.Threading.Tasks;

namespace SmartPriceChecker.Repository
{
    public interface ISettingsRepository
    {
        Task<int> CreateCarousel(SettingsViewModel model);
        Task<SettingsViewModel> Update(SettingsViewModel model);
        Task<SettingsViewModel> Reset(SettingsViewModel model);
        Task<SettingsViewModel> GetSetingsById(int id);
        Task<SettingsViewModel> GetAsync(int id);
        Task DeleteCarouselImage(int id);
    }
}
