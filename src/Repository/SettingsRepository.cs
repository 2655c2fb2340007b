/*
 * Manages the price-checker settings rows and their carousel images through one EF Core context.
 * Reads map a settings row into a SettingsViewModel. Update is a partial overwrite in which empty
 * strings and zero timeouts keep stored values, and Reset clears fields chosen by a "_reset"
 * marker. GetAsync inserts a default row when the id is missing. CreateCarousel replaces every
 * image of setting 1 inside a transaction opened on the shared context.
 */
using Microsoft.EntityFrameworkCore;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;

namespace SmartPriceChecker.Repository
{
    public class SettingsRepository : ISettingsRepository
    {

        /// <summary>
        /// A single shared context, so saves made by DeleteCarouselImage take part in a transaction
        /// that CreateCarousel opened on its Database.
        /// </summary>
        private readonly DM_DbContextForRW _dbContextForRW;
        private readonly IConfiguration _configuration;
        public SettingsRepository(DM_DbContextForRW dbContextForRW,  IConfiguration configuration)
        {
            _dbContextForRW = dbContextForRW;
            _configuration = configuration;
        }

        /// <summary>
        /// Replaces the whole carousel of setting 1. Existing rows are deleted and saved first,
        /// then the new rows are added and saved in a second call, both in one transaction. An
        /// empty CarouselImages list leaves the carousel empty. Always returns 1.
        /// </summary>
        public async Task<int> CreateCarousel(SettingsViewModel model)
        {
            using var transaction = await _dbContextForRW.Database.BeginTransactionAsync();
            // Every carousel row is loaded only to test whether any exist. Rows of any setting
            // count, though the delete below removes only those of setting 1.
            List<AcPriceCheckerCarouselImage> carouselRow = await _dbContextForRW.AcPriceCheckerCarouselImage.ToListAsync();
            if (carouselRow.Count > 0)
            {
                // DeleteCarouselImage saves on its own, but the removal is committed only with the
                // new images below.
                await DeleteCarouselImage(1);

            }
            var acPriceCheckerCarouselImage = new List<AcPriceCheckerCarouselImage>();
            // CarouselImages must not be null, or the foreach throws. Incoming Ids are not copied
            // to the new rows.
            foreach (var m in model.CarouselImages)
            {
                var acPriceCheckerImage = new AcPriceCheckerCarouselImage
                {
                    Name = m.Name,
                    URL = m.URL,
                    SettingId=1
                };
                acPriceCheckerCarouselImage.Add(acPriceCheckerImage);
            }
            foreach(AcPriceCheckerCarouselImage a in acPriceCheckerCarouselImage)
            {
                await _dbContextForRW.AcPriceCheckerCarouselImage.AddAsync(a);
            }
            // If anything throws before the commit, disposing the uncommitted transaction rolls
            // back both the deletion and the inserts.
            await _dbContextForRW.SaveChangesAsync();
            await transaction.CommitAsync();
            return 1;
        }
        public async Task<SettingsViewModel> GetSetingsById(int id)
        {
            // The query is projected, so the carousel needs no Include. It yields null when no row
            // has this id and never creates one. Id is not set on the result.
            var setting = await _dbContextForRW.AcPriceCheckerSettings.Where(x => x.Id == id)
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
                        URL = g.URL,

                    }).ToList()

                }).FirstOrDefaultAsync();
            return setting;
        }
        public async Task<SettingsViewModel> Update(SettingsViewModel model)
        {
            // The lookup uses model.Id, although the message below always names id 1.
            var setting = await _dbContextForRW.AcPriceCheckerSettings.FirstOrDefaultAsync(x => x.Id == model.Id);
            if (setting == null)
            {
                throw new InvalidOperationException("Setting table id 1 is not found!!!");
            }

            // A null or empty string keeps the stored value. For example, ThemeName "" keeps the
            // old theme, while "dark" replaces it. So Update cannot clear a field; Reset does
            // that.
            setting.LogoFilePath = string.IsNullOrEmpty(model.LogoFilePath) ? setting.LogoFilePath : model.LogoFilePath;
            setting.ThemeName = string.IsNullOrEmpty(model.ThemeName) ? setting.ThemeName : model.ThemeName;
            setting.VideoFilePath = string.IsNullOrEmpty(model.VideoFilePath) ? setting.VideoFilePath : model.VideoFilePath;
            // A zero timeout means keep, so Update can never store 0.
            setting.PlaybackVideoIdleTimeout = (model.PlaybackVideoIdleTimeout == 0) ? setting.PlaybackVideoIdleTimeout : model.PlaybackVideoIdleTimeout;
            // Both booleans are always overwritten, with no keep rule.
            setting.IsPlaybackVideoActive = model.IsPlaybackVideoActive;
            setting.IsPopUpModalImageActive = model.IsPopUpModalImageActive;
            setting.PopModalFontSize = string.IsNullOrEmpty(model.PopModalFontSize) ? setting.PopModalFontSize : model.PopModalFontSize;
            setting.PopModalPriceFontSize = string.IsNullOrEmpty(model.PopModalPriceFontSize) ? setting.PopModalPriceFontSize : model.PopModalPriceFontSize;
            setting.PopUpModalIdleTimeout = model.PopUpModalIdleTimeout == 0 ? setting.PopUpModalIdleTimeout : model.PopUpModalIdleTimeout;


            // Update marks the whole entity modified, so every column is written, not only the
            // changed ones.
            _dbContextForRW.AcPriceCheckerSettings.Update(setting);
            await _dbContextForRW.SaveChangesAsync();
            // The input model is returned, so fields sent empty come back empty rather than with
            // their stored values.
            return model;
        }
        public async Task<SettingsViewModel> Reset(SettingsViewModel model)
        {
            var setting = await _dbContextForRW.AcPriceCheckerSettings.FirstOrDefaultAsync(x => x.Id == model.Id);
            if (setting == null)
            {
                throw new InvalidOperationException("Setting table id 1 is not found!!!");
            }

            // Only a field equal to "_reset" is cleared. Null or other values leave the stored
            // value alone.
            setting.LogoFilePath = (model.LogoFilePath == "_reset") ? null : setting.LogoFilePath;
            setting.ThemeName = (model.ThemeName == "_reset") ? null : setting.ThemeName;
            setting.VideoFilePath = (model.VideoFilePath == "_reset") ? null : setting.VideoFilePath;
            // Resetting VideoFilePath also resets its group. For example, a model whose only
            // marker is VideoFilePath "_reset" gives VideoFilePath null, PlaybackVideoIdleTimeout
            // 4 and IsPlaybackVideoActive true, with every other column unchanged.
            setting.PlaybackVideoIdleTimeout = (model.VideoFilePath == "_reset") ? 4 : setting.PlaybackVideoIdleTimeout;
            setting.IsPlaybackVideoActive = (model.VideoFilePath == "_reset") ? true : setting.IsPlaybackVideoActive;
                            
            setting.PopModalFontSize = (model.PopModalFontSize == "_reset") ? "30" : setting.PopModalFontSize;
            // The price font size resets on either its own marker or the PopModalFontSize marker,
            // which also resets the popup timeout to 4 and turns the popup image on.
            setting.PopModalPriceFontSize = (model.PopModalFontSize == "_reset" || model.PopModalPriceFontSize == "_reset") ? "30" : setting.PopModalPriceFontSize;
            setting.PopUpModalIdleTimeout = (model.PopModalFontSize == "_reset") ? 4 : setting.PopUpModalIdleTimeout;
            setting.IsPopUpModalImageActive = (model.PopModalFontSize == "_reset") ? true : setting.IsPopUpModalImageActive;

            _dbContextForRW.AcPriceCheckerSettings.Update(setting);
            await _dbContextForRW.SaveChangesAsync();
            return model;
        }
        public async Task<SettingsViewModel> GetAsync(int id)
        {
            // Only 0 is rejected; negative ids pass through to the lookup.
            if (id == 0)
            {
                throw new ArgumentException("id");
            }
            // The carousel is included because this mapping runs in memory after the query, unlike
            // the projection in GetSetingsById.
            var setting = await _dbContextForRW.AcPriceCheckerSettings.Include(x=>x.carouselImage)
                .FirstOrDefaultAsync(x => x.Id == id);
            SettingsViewModel model = new SettingsViewModel();
            if (setting != null)
            {
                model = new SettingsViewModel
                {
                    Id = setting.Id,
                    LogoFilePath = setting.LogoFilePath,
                    ThemeName = setting.ThemeName,
                    VideoFilePath = setting.VideoFilePath,
                    PlaybackVideoIdleTimeout = setting.PlaybackVideoIdleTimeout,
                    IsPlaybackVideoActive = setting.IsPlaybackVideoActive,
                    IsPopUpModalImageActive = setting.IsPopUpModalImageActive,
                    PopModalFontSize = setting.PopModalFontSize,
                    PopModalPriceFontSize =setting.PopModalPriceFontSize,

                    PopUpModalIdleTimeout = setting.PopUpModalIdleTimeout,
                    CarouselImages = setting.carouselImage.Select(g => new CarouselImageViewModel
                    {
                        Id = g.Id,
                        Name = g.Name,
                        URL = g.URL,

                    }).ToList()
                };
            }
            else
            {
                // The new default row takes a database-assigned id, not the requested one, so a
                // caller may get back a different Id.
                model = await CreateSettingsDataAndReturnModel(model);
            }

              return model;
        }
        public async Task<SettingsViewModel> CreateSettingsDataAndReturnModel(SettingsViewModel vm)
        {
            // Defaults differ from Reset: the video idle timeout starts at 0 here, while Reset
            // sets 4.
            var objAcPriceCheckerSettings = new AcPriceCheckerSettings
            {
                ThemeName = null,
                LogoFilePath = null,
                VideoFilePath = null,
                PlaybackVideoIdleTimeout =0,
                IsPlaybackVideoActive =true,
                IsPopUpModalImageActive =true,
                PopModalFontSize ="30",
                PopModalPriceFontSize="30",
                PopUpModalIdleTimeout=4
            };
            await _dbContextForRW.AcPriceCheckerSettings.AddAsync(objAcPriceCheckerSettings);
            await _dbContextForRW.SaveChangesAsync();
            // Reads back the new row after saving. The returned model has no CarouselImages set.
            var acPriceCheckerSettings = await _dbContextForRW.AcPriceCheckerSettings.Include(x => x.carouselImage)
                .FirstOrDefaultAsync(x => x.Id == objAcPriceCheckerSettings.Id);

            vm = new SettingsViewModel
            {
                Id = acPriceCheckerSettings.Id,
                LogoFilePath = acPriceCheckerSettings.LogoFilePath,
                ThemeName = acPriceCheckerSettings.ThemeName,
                VideoFilePath = acPriceCheckerSettings.VideoFilePath,
                PlaybackVideoIdleTimeout = acPriceCheckerSettings.PlaybackVideoIdleTimeout,
                IsPlaybackVideoActive = acPriceCheckerSettings.IsPlaybackVideoActive,
                PopModalFontSize = acPriceCheckerSettings.PopModalFontSize,
                PopModalPriceFontSize = acPriceCheckerSettings.PopModalPriceFontSize,
                IsPopUpModalImageActive = acPriceCheckerSettings.IsPopUpModalImageActive,
                PopUpModalIdleTimeout = acPriceCheckerSettings.PopUpModalIdleTimeout,

            };
            return vm;
        }
        /// <summary>
        /// Every carousel row is loaded and then filtered in memory by SettingId. Matches are
        /// removed and saved in one call. With no matches, the save has nothing to write.
        /// </summary>
        public async Task DeleteCarouselImage(int settingId)
        {
            List<AcPriceCheckerCarouselImage> carouselRow = await _dbContextForRW.AcPriceCheckerCarouselImage.ToListAsync();
            foreach (var row in carouselRow)
            {
                if (row.SettingId == settingId)
                {
                    _dbContextForRW.Remove(row);
                   
                }              

            }
            await _dbContextForRW.SaveChangesAsync();
        }


    }
}
