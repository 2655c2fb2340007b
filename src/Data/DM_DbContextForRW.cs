using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using SmartPriceChecker.Models;

namespace SmartPriceChecker.Data
{
    /// <summary>
    /// The program's own tables, written by it: the kiosk settings, their carousel images and the
    /// Identity users.
    /// </summary>
    public class DM_DbContextForRW : IdentityDbContext<ApplicationUser>
    {
        public DM_DbContextForRW(DbContextOptions<DM_DbContextForRW> options) : base(options)
        {
        }

        public DbSet<AcPriceCheckerSettings> AcPriceCheckerSettings { get; set; }
        public DbSet<AcPriceCheckerCarouselImage> AcPriceCheckerCarouselImage { get; set; }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);

            // SettingsRepository stores null for an unset theme, logo, video or font size.
            builder.Entity<AcPriceCheckerSettings>(settings =>
            {
                settings.Property(x => x.ThemeName).IsRequired(false);
                settings.Property(x => x.LogoFilePath).IsRequired(false);
                settings.Property(x => x.VideoFilePath).IsRequired(false);
                settings.Property(x => x.PopModalFontSize).IsRequired(false);
                settings.Property(x => x.PopModalPriceFontSize).IsRequired(false);
            });
        }
    }
}
