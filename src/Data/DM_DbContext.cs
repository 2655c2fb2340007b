/*
 * EF Core context over the shop tables that the price lookup only reads; Program registers it for
 * SQL Server beside a second context used by Identity.
 */
using Microsoft.EntityFrameworkCore;
using SmartPriceChecker.Models;

namespace SmartPriceChecker.Data
{
    /// <summary>
    /// The shop's tables, read by the price lookup.
    /// </summary>
    public class DM_DbContext : DbContext
    {
        public DM_DbContext(DbContextOptions<DM_DbContext> options) : base(options)
        {
        }

        public DbSet<AcPriceCheckerStore> AcPriceCheckerStore { get; set; }
        public DbSet<AcStockBarcode> AcStockBarcode { get; set; }
        public DbSet<AcStockCompany> AcStockCompany { get; set; }
        public DbSet<AcStockLocation> AcStockLocation { get; set; }
        public DbSet<AcStockPosimage> AcStockPosimage { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // With no key, EF Core can query these rows but cannot track or save them, and the
            // lookup only reads them.
            modelBuilder.Entity<AcStockPosimage>().HasNoKey();
        }
    }
}
