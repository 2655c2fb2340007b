/*
 * Stores kiosk display settings in AcPriceCheckerSettings and carousel images in
 * AcPriceCheckerCarouselImage through the read-write DbContext. GetAsync makes sure a row exists:
 * it loads a setting by id with its images and inserts defaults when none is found. Update and
 * Reset rewrite fields of an existing row and throw if its id is missing. CreateCarousel swaps the
 * image list through DeleteCarouselImage. Each writing method calls SaveChangesAsync itself, and
 * only CreateCarousel groups its delete and insert in one transaction.
 */
using Microsoft.EntityFrameworkCore;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;
using Microsoft.Extensions.Configuration;

namespace SmartPriceChecker.Repository
{

    /// <summary>
    /// Kiosk settings are kept as a single row. Creation reads back the new row, and carousel images
    /// are always attached to setting 1.
    /// </summary>
    public class SettingsRepository : ISettingsRepository
    {
        /// <summary>
        /// Every method shares this context, so the delete saved inside DeleteCarouselImage and the
        /// inserts in CreateCarousel both run under CreateCarousel's transaction.
        /// </summary>
        private readonly DM_DbContextForRW _dbContextForRW;
        private readonly IConfiguration _configuration;


        public SettingsRepository(
            DM_DbContextForRW dbContextForRW, IConfiguration configuration)
        {
            _dbContextForRW = dbContextForRW;
            _configuration = configuration;
        }

        /// <summary>
        /// Replaces every carousel image of setting 1 with the model's list. An empty list leaves
        /// the carousel empty. The deletion is saved before the new rows are added, in the same
        /// transaction, so a failure while adding leaves the old images. Always returns 1.
        /// </summary>
        public async Task<int> CreateCarousel(SettingsViewModel model)
        {
            // The using declaration disposes the transaction when the method exits; if an
            // exception skips CommitAsync, disposal rolls back both the delete and the inserts.
            using var transaction = await _dbContextForRW.Database.BeginTransactionAsync();
            var settingsData = new List<AcPriceCheckerCarouselImage>();
            // Loads every image row of any setting only to test whether the table is empty; the
            // delete then runs whenever any row exists, even if none belong to setting 1.
            settingsData = await _dbContextForRW.AcPriceCheckerCarouselImage.ToListAsync();
            if(settingsData.Count() != 0){
                await DeleteCarouselImage(1);
            }

            var carouselImageData = new List<AcPriceCheckerCarouselImage>();
            // model.CarouselImages must not be null; only Name and URL are copied from each entry,
            // so incoming Id values are not carried over.
            foreach (var item in model.CarouselImages)
            {
                var settingsImage = new AcPriceCheckerCarouselImage
                {
                    Name = item.Name,
                    URL = item.URL,
                    SettingId = 1
                };
                carouselImageData.Add(settingsImage);
            }
            foreach(var item in carouselImageData){
                await _dbContextForRW.AcPriceCheckerCarouselImage.AddAsync(item);
            }
            await _dbContextForRW.SaveChangesAsync();
            await transaction.CommitAsync();
            return 1;

        }

        /// <summary>
        /// Projects inside the query, so only the mapped columns and images are read. It returns
        /// null when no row has the id, and unlike GetAsync it neither creates a row nor fills Id.
        /// </summary>
        public async Task<SettingsViewModel> GetSetingsById(int id)
        {

            var result = await _dbContextForRW.AcPriceCheckerSettings
                .Where(x => x.Id == id)
                .Select(setting => new SettingsViewModel
                {
                    ThemeName = setting.ThemeName,
                    LogoFilePath = setting.LogoFilePath,
                    VideoFilePath = setting.VideoFilePath,
                    PlaybackVideoIdleTimeout = setting.PlaybackVideoIdleTimeout,
                    IsPlaybackVideoActive = setting.IsPlaybackVideoActive,
                    IsPopUpModalImageActive = setting.IsPopUpModalImageActive,
                    PopModalFontSize = setting.PopModalFontSize,
                    PopModalPriceFontSize = setting.PopModalPriceFontSize,
                    PopUpModalIdleTimeout = setting.PopUpModalIdleTimeout,
                    CarouselImages = setting.carouselImage.Select(g => new CarouselImageViewModel
                    {
                        Id = g.Id,
                        Name = g.Name,
                        URL = g.URL
                    }).ToList()
                })
                .FirstOrDefaultAsync();

            return result;
        }


        /// <summary>
        /// Applies a partial edit to the row whose id matches model.Id, then marks the whole entity
        /// modified and saves it.
        /// </summary>
        public async Task<SettingsViewModel> Update(SettingsViewModel model)
        {
            var result = await _dbContextForRW.AcPriceCheckerSettings.FirstOrDefaultAsync(x => x.Id == model.Id);

            // Check if the result is null
            if (result == null)
            {
                throw new InvalidOperationException("Setting table id 1 is not found!!!");
            }

            // Text fields are overwritten only when the model's value is non-empty, so null or ""
            // keeps the stored value; Reset below is what clears logo, theme and video.
            result.LogoFilePath = string.IsNullOrEmpty(model.LogoFilePath) ? result.LogoFilePath : model.LogoFilePath;
            result.ThemeName = string.IsNullOrEmpty(model.ThemeName) ? result.ThemeName : model.ThemeName;
            result.VideoFilePath = string.IsNullOrEmpty(model.VideoFilePath) ? result.VideoFilePath : model.VideoFilePath;
            // Timeouts keep the stored value when the model sends 0: with 30 stored, a model value
            // of 0 leaves 30 and a model value of 10 stores 10.
            result.PlaybackVideoIdleTimeout = model.PlaybackVideoIdleTimeout != 0 ? model.PlaybackVideoIdleTimeout : result.PlaybackVideoIdleTimeout;
            // Both flags are always copied from the model, unlike the fields around them, so a
            // caller must send their current values to keep them.
            result.IsPlaybackVideoActive = model.IsPlaybackVideoActive;
            result.IsPopUpModalImageActive = model.IsPopUpModalImageActive;
            result.PopModalFontSize = string.IsNullOrEmpty(model.PopModalFontSize) ? result.PopModalFontSize : model.PopModalFontSize;
            result.PopModalPriceFontSize = string.IsNullOrEmpty(model.PopModalPriceFontSize) ? result.PopModalPriceFontSize : model.PopModalPriceFontSize;
            result.PopUpModalIdleTimeout = model.PopUpModalIdleTimeout != 0 ? model.PopUpModalIdleTimeout : result.PopUpModalIdleTimeout;

            _dbContextForRW.AcPriceCheckerSettings.Update(result);
            await _dbContextForRW.SaveChangesAsync();

            // Returns the incoming model, not the saved row, so values kept from the database are
            // not reflected in what the caller gets back.
            return model;
        }

        /// <summary>
        /// Each field sent as the marker "_reset" goes back to its default, and any other value
        /// leaves the stored field as it is. Logo and theme become null. VideoFilePath "_reset"
        /// also zeroes the playback timeout. PopModalFontSize "_reset" restores 40, 60 and 4, while
        /// PopModalPriceFontSize "_reset" restores only 60. The two flags are never changed.
        /// </summary>
        public async Task<SettingsViewModel> Reset(SettingsViewModel model)
        {
            var result = await _dbContextForRW.AcPriceCheckerSettings.FirstOrDefaultAsync(x => x.Id == model.Id);
            if (result == null)
            {
                throw new InvalidOperationException("Setting table id 1 is not found!!!");
            }
            result!.LogoFilePath = model.LogoFilePath == "_reset" ? null : result.LogoFilePath;
            result!.ThemeName = model.ThemeName == "_reset" ? null : result.ThemeName;
            if (model.VideoFilePath == "_reset")
            {
                result!.VideoFilePath = null;
                result!.PlaybackVideoIdleTimeout = 0;
            }
            else
            {
                result!.VideoFilePath = result.VideoFilePath;
                result!.PlaybackVideoIdleTimeout = result.PlaybackVideoIdleTimeout;
            }
            result!.IsPlaybackVideoActive = result.IsPlaybackVideoActive;
            result!.IsPopUpModalImageActive = result.IsPopUpModalImageActive;
            if (model.PopModalFontSize == "_reset")
            {
                result!.PopModalFontSize = "40";
                result!.PopModalPriceFontSize = "60";
                result!.PopUpModalIdleTimeout = 4;
            }
            else
            {
                result!.PopModalFontSize = result.PopModalFontSize;
                result!.PopModalPriceFontSize = result.PopModalPriceFontSize;
                result!.PopUpModalIdleTimeout = result.PopUpModalIdleTimeout;
            }

            // These run after the block above: with PopModalFontSize "_reset" they set the same 40
            // and 60 again, and a model with only PopModalPriceFontSize "_reset" changes just the
            // price font to 60.
            result!.PopModalFontSize = model.PopModalFontSize == "_reset" ? "40" : result.PopModalFontSize;
            result!.PopModalPriceFontSize = model.PopModalPriceFontSize == "_reset" ? "60" : result.PopModalPriceFontSize;


            _dbContextForRW.AcPriceCheckerSettings.Update(result);
            await _dbContextForRW.SaveChangesAsync();

            return model;
        }

        public async Task<SettingsViewModel> GetAsync(int id)
        {
            // Rejects 0 before the lookup runs; any other id, including a negative one, goes to
            // the database and creates a default row if it is not found.
            if (id == 0)
            {
                throw new ArgumentException("id");
            }

            var result = await _dbContextForRW.AcPriceCheckerSettings
            .Include(x => x.carouselImage)
            .FirstOrDefaultAsync(x => x.Id == id);

            var viewModel = new SettingsViewModel();
            if (result != null)
            {
                viewModel = new SettingsViewModel
                {
                    Id = result.Id,
                    LogoFilePath = result.LogoFilePath,
                    ThemeName = result.ThemeName,
                    VideoFilePath = result.VideoFilePath,
                    PlaybackVideoIdleTimeout = result.PlaybackVideoIdleTimeout,
                    IsPlaybackVideoActive = result.IsPlaybackVideoActive,
                    IsPopUpModalImageActive = result.IsPopUpModalImageActive,
                    PopModalFontSize = result.PopModalFontSize,
                    PopModalPriceFontSize = result.PopModalPriceFontSize,
                    PopUpModalIdleTimeout = result.PopUpModalIdleTimeout,
                    CarouselImages = result.carouselImage.Select(g => new CarouselImageViewModel
                    {
                        Id = g.Id,
                        Name = g.Name,
                        URL = g.URL
                    }).ToList()
                };
            }
            else
            {
                // The created row is read back by its own id, and CarouselImages is not set.
                viewModel = await CreateSettingsDataAndReturnModel(viewModel);

            }
            return viewModel;

        }

        /// <summary>
        /// Inserts a default row: no theme, logo or video, playback timeout 0, both flags on, fonts
        /// "40"/"60", and pop-up timeout 4. It then reloads the row by the id the insert gave it.
        /// </summary>
        public async Task<SettingsViewModel> CreateSettingsDataAndReturnModel(SettingsViewModel vm)
        {
            var settingsData = new AcPriceCheckerSettings()
            {
                ThemeName = null,
                LogoFilePath = null,
                VideoFilePath = null,
                PlaybackVideoIdleTimeout = 0,
                IsPlaybackVideoActive = true,
                IsPopUpModalImageActive = true,
                PopModalFontSize = "40",
                PopModalPriceFontSize = "60",
                PopUpModalIdleTimeout = 4

            };
            await _dbContextForRW.AcPriceCheckerSettings.AddAsync(settingsData);
            await _dbContextForRW.SaveChangesAsync();
            var result = await _dbContextForRW.AcPriceCheckerSettings
            .Include(x => x.carouselImage)
            .FirstOrDefaultAsync(x => x.Id == settingsData.Id);

            // The incoming vm is discarded, and a fresh model is built from the reloaded row.
            vm = new SettingsViewModel
            {
                Id = result.Id,
                LogoFilePath = result.LogoFilePath,
                ThemeName = result.ThemeName,
                VideoFilePath = result.VideoFilePath,
                PlaybackVideoIdleTimeout = result.PlaybackVideoIdleTimeout,
                IsPlaybackVideoActive = result.IsPlaybackVideoActive,
                PopModalFontSize = result.PopModalFontSize,
                PopModalPriceFontSize = result.PopModalPriceFontSize,
                IsPopUpModalImageActive = result.IsPopUpModalImageActive,
                PopUpModalIdleTimeout = result.PopUpModalIdleTimeout

            };
            return vm;
        }

        /// <summary>
        /// Loads every image row, marks those whose SettingId matches for removal, and saves once;
        /// with no matches the save writes nothing. The filtering happens in memory, so the whole
        /// table is read on each call.
        /// </summary>
        public async Task DeleteCarouselImage(int settingId)
        {
            var result = new List<AcPriceCheckerCarouselImage>();
             result = await _dbContextForRW.AcPriceCheckerCarouselImage
           .ToListAsync();
            foreach (var item in result)
            {
                if(item.SettingId == settingId){
                      _dbContextForRW.Remove(item);
                }
            }
            await _dbContextForRW.SaveChangesAsync();
        }





    }
}
