/*
 * Reads and writes the price checker's display settings and its carousel images through the
 * read-write database context. Settings rows are mapped to SettingsViewModel, and GetAsync inserts
 * a default row when the requested one is absent, so a non-zero id always yields a model. Update
 * applies only the fields the caller filled in, while Reset uses the marker text "_reset" to
 * restore groups of fields to fixed defaults. CreateCarousel replaces the images linked to setting
 * 1 by calling DeleteCarouselImage and then adding the new list inside one transaction.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;

namespace SmartPriceChecker.Repository
{
    public class SettingsRepository : ISettingsRepository
    {
        // For Reader Write DB Connection
        private readonly DM_DbContextForRW _dbContextForRW;
        private readonly IConfiguration _configuration;

        public SettingsRepository(DM_DbContextForRW dbContextForRW, IConfiguration configuration)
        {
            _dbContextForRW = dbContextForRW;
            _configuration = configuration;
        }

        /// <summary>
        /// Replaces the carousel wholesale: every existing image whose SettingId is 1 is removed,
        /// and each image in the model is added with SettingId 1, whatever model.Id is. An empty
        /// CarouselImages list clears the carousel; the method returns 1 whenever it completes, and
        /// exceptions propagate.
        /// </summary>
        public async Task<int> CreateCarousel(SettingsViewModel model)
        {
            // Opened before the delete so that its save and the later inserts commit or roll back
            // together; leaving the method without CommitAsync disposes the transaction
            // uncommitted.
            using var transaction = await _dbContextForRW.Database.BeginTransactionAsync();
            List<AcPriceCheckerCarouselImage> carouselListEntity = new List<AcPriceCheckerCarouselImage>();
            carouselListEntity = await _dbContextForRW.AcPriceCheckerCarouselImage.ToListAsync();

            // Only decides whether to call the delete at all; the count covers images of every
            // setting, while DeleteCarouselImage(1) removes just those of setting 1.
            if(carouselListEntity.Count() != 0)
            {
                await DeleteCarouselImage(1);
            }

            List<AcPriceCheckerCarouselImage> carouselList = new List<AcPriceCheckerCarouselImage>();

            foreach (var file in model.CarouselImages)
            {
                var img = new AcPriceCheckerCarouselImage()
                {
                    Name = file.Name,
                    URL = file.URL,
                    SettingId = 1
                };
                carouselList.Add(img);
            }

            // Images are only tracked here; nothing reaches the database until the
            // SaveChangesAsync below.
            foreach (var img in carouselList)
            {
                await _dbContextForRW.AcPriceCheckerCarouselImage.AddAsync(img);
            }

            // The delete above already saved on its own, but inside the same transaction, so a
            // failure here leaves the old images in place.
            await _dbContextForRW.SaveChangesAsync();
            await transaction.CommitAsync();
            return 1;
        }

        /// <summary>
        /// Projects inside the query so only the listed columns and the images are read; returns
        /// null when no row has the id, and leaves Id unset on the model.
        /// </summary>
        public async Task<SettingsViewModel> GetSetingsById(int id)
        {
            return await _dbContextForRW.AcPriceCheckerSettings
                .Where(x => x.Id == id)
                .Select(setting => new SettingsViewModel()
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
                    CarouselImages = setting.carouselImage.Select(g => new CarouselImageViewModel()
                    {
                        Id = g.Id,
                        Name = g.Name,
                        URL = g.URL,
                    }).ToList()
                })
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Partial update: empty or null strings and zero timeouts keep the stored values, while
        /// both active flags are always overwritten. For example, a model with ThemeName "" and
        /// PlaybackVideoIdleTimeout 0 but IsPlaybackVideoActive false changes only that flag. The
        /// input model is returned as given, not the merged entity.
        /// </summary>
        public async Task<SettingsViewModel> Update(SettingsViewModel model)
        {
            // A missing row throws here, so callers should load the settings through GetAsync
            // first, which creates the row when absent.
            var entity = await _dbContextForRW.AcPriceCheckerSettings.FirstOrDefaultAsync(x => x.Id == model.Id);
            if (entity == null)
            {
                throw new InvalidOperationException("Setting table id 1 is not found!!!");
            }
            entity.LogoFilePath = string.IsNullOrEmpty(model.LogoFilePath) ? entity.LogoFilePath : model.LogoFilePath;
            entity.ThemeName = string.IsNullOrEmpty(model.ThemeName) ? entity.ThemeName : model.ThemeName;
            entity.VideoFilePath = string.IsNullOrEmpty(model.VideoFilePath) ? entity.VideoFilePath : model.VideoFilePath;
            entity.PlaybackVideoIdleTimeout = model.PlaybackVideoIdleTimeout == 0 ? entity.PlaybackVideoIdleTimeout : model.PlaybackVideoIdleTimeout;
            entity.IsPlaybackVideoActive = model.IsPlaybackVideoActive;
            entity.IsPopUpModalImageActive = model.IsPopUpModalImageActive;
            entity.PopModalFontSize = string.IsNullOrEmpty(model.PopModalFontSize) ? entity.PopModalFontSize : model.PopModalFontSize;
            entity.PopModalPriceFontSize = string.IsNullOrEmpty(model.PopModalPriceFontSize) ? entity.PopModalPriceFontSize : model.PopModalPriceFontSize;
            entity.PopUpModalIdleTimeout = model.PopUpModalIdleTimeout == 0 ? entity.PopUpModalIdleTimeout : model.PopUpModalIdleTimeout;

            _dbContextForRW.AcPriceCheckerSettings.Update(entity);
            await _dbContextForRW.SaveChangesAsync();
            return model;
        }

        /// <summary>
        /// Each field or group is reset only when its model value is the marker "_reset"; any other
        /// value leaves the stored data alone. Example: VideoFilePath "_reset" gives a null video
        /// path, idle timeout 4 and playback active, and PopModalFontSize "_reset" sets both font
        /// sizes to "30", the pop-up timeout to 4 and the pop-up image active.
        /// </summary>
        public async Task<SettingsViewModel> Reset(SettingsViewModel model)
        {
            var entity = await _dbContextForRW.AcPriceCheckerSettings.FirstOrDefaultAsync(x => x.Id == model.Id);
            if (entity == null)
            {
                throw new InvalidOperationException("Setting table id 1 is not found!!!");
            }
            entity.LogoFilePath = model.LogoFilePath == "_reset" ? null : entity.LogoFilePath;
            entity.ThemeName = model.ThemeName == "_reset" ? null : entity.ThemeName;
            if (model.VideoFilePath == "_reset")
            {
                entity.VideoFilePath = null;
                entity.PlaybackVideoIdleTimeout = 4;
                entity.IsPlaybackVideoActive = true;
            }
            else
            {
                entity.VideoFilePath = entity.VideoFilePath;
                entity.PlaybackVideoIdleTimeout = entity.PlaybackVideoIdleTimeout;
                entity.IsPlaybackVideoActive = entity.IsPlaybackVideoActive;
            }
            if (model.PopModalFontSize == "_reset")
            {
                entity.PopModalFontSize = "30";
                entity.PopModalPriceFontSize = "30";
                entity.PopUpModalIdleTimeout = 4;
                entity.IsPopUpModalImageActive = true;
            }
            else
            {
                entity.PopModalFontSize = entity.PopModalFontSize;
                entity.PopModalPriceFontSize = entity.PopModalPriceFontSize;
                entity.PopUpModalIdleTimeout = entity.PopUpModalIdleTimeout;
                entity.IsPopUpModalImageActive = entity.IsPopUpModalImageActive;
            }
            // These two lines let PopModalPriceFontSize "_reset" on its own restore just the price
            // size to "30"; with PopModalFontSize "_reset" both already hold "30" from the block
            // above.
            entity.PopModalFontSize = model.PopModalFontSize == "_reset" ? "30" : entity.PopModalFontSize;
            entity.PopModalPriceFontSize = model.PopModalPriceFontSize == "_reset" ? "30" : entity.PopModalPriceFontSize;

            _dbContextForRW.AcPriceCheckerSettings.Update(entity);
            await _dbContextForRW.SaveChangesAsync();
            return model;
        }

        /// <summary>
        /// An id of 0 throws an ArgumentException whose message is the text "id". Otherwise the row
        /// and its images are loaded and mapped; if none exists, a default row is inserted and
        /// returned instead, whose Id is the one the insert gave it and may differ from the
        /// requested id.
        /// </summary>
        public async Task<SettingsViewModel> GetAsync(int id)
        {
            if (id == 0)
            {
                throw new ArgumentException(nameof(id));
            }
            var isExistDb = await _dbContextForRW.AcPriceCheckerSettings.Include(x => x.carouselImage).FirstOrDefaultAsync(x => x.Id == id);
            SettingsViewModel model = new SettingsViewModel();
            if (isExistDb != null)
                model = new SettingsViewModel()
                {
                    Id = isExistDb.Id,
                    LogoFilePath = isExistDb.LogoFilePath,
                    ThemeName = isExistDb.ThemeName,
                    VideoFilePath = isExistDb.VideoFilePath,
                    PlaybackVideoIdleTimeout = isExistDb.PlaybackVideoIdleTimeout,
                    IsPlaybackVideoActive = isExistDb.IsPlaybackVideoActive,
                    IsPopUpModalImageActive = isExistDb.IsPopUpModalImageActive,
                    PopModalFontSize = isExistDb.PopModalFontSize,
                    PopModalPriceFontSize = isExistDb.PopModalPriceFontSize,
                    PopUpModalIdleTimeout = isExistDb.PopUpModalIdleTimeout,
                    CarouselImages = isExistDb.carouselImage.Select(g => new CarouselImageViewModel()
                    {
                        Id = g.Id,
                        Name = g.Name,
                        URL = g.URL
                    }).ToList()
                };
            else
            {
                model = await CreateSettingsDataAndReturnModel(model);
            }
            return model;
        }

        /// <summary>
        /// Inserts a row with fixed defaults (no theme, logo or video, playback timeout 0, pop-up
        /// timeout 4, font sizes "30", both flags true) and returns it as a new model; the vm
        /// argument is replaced, not read.
        /// </summary>
        public async Task<SettingsViewModel> CreateSettingsDataAndReturnModel(SettingsViewModel vm)
        {
            var newSettings = new AcPriceCheckerSettings()
            {
                ThemeName = null,
                LogoFilePath = null,
                VideoFilePath = null,
                PlaybackVideoIdleTimeout = 0,
                IsPlaybackVideoActive = true,
                IsPopUpModalImageActive = true,
                PopModalFontSize = "30",
                PopModalPriceFontSize = "30",
                PopUpModalIdleTimeout = 4,
            };
            await _dbContextForRW.AcPriceCheckerSettings.AddAsync(newSettings);
            await _dbContextForRW.SaveChangesAsync();

            // Reads back the new row by the id the insert gave it.
            var entity = await _dbContextForRW.AcPriceCheckerSettings.Include(x => x.carouselImage).FirstOrDefaultAsync(x => x.Id == newSettings.Id);
            vm = new SettingsViewModel()
            {
                Id = entity.Id,
                LogoFilePath = entity.LogoFilePath,
                ThemeName = entity.ThemeName,
                VideoFilePath = entity.VideoFilePath,
                PlaybackVideoIdleTimeout = entity.PlaybackVideoIdleTimeout,
                IsPlaybackVideoActive = entity.IsPlaybackVideoActive,
                PopModalFontSize = entity.PopModalFontSize,
                PopModalPriceFontSize = entity.PopModalPriceFontSize,
                IsPopUpModalImageActive = entity.IsPopUpModalImageActive,
                PopUpModalIdleTimeout = entity.PopUpModalIdleTimeout,
            };

            return vm;
        }

        /// <summary>
        /// Loads every carousel image, filters by SettingId in memory and marks matches for
        /// removal, then saves; when nothing matches, the save has no changes to write. When called
        /// from CreateCarousel, it runs inside that method's open transaction.
        /// </summary>
        public async Task DeleteCarouselImage(int settingId)
        {
            List<AcPriceCheckerCarouselImage> carouselListEntity = new List<AcPriceCheckerCarouselImage>();
            carouselListEntity = await _dbContextForRW.AcPriceCheckerCarouselImage.ToListAsync();

            foreach (var data in carouselListEntity)
            {
                if (data.SettingId == settingId)
                {
                    _dbContextForRW.Remove(data);
                }
            }
            await _dbContextForRW.SaveChangesAsync();
        }
    }
}
