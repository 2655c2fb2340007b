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
    }
}
