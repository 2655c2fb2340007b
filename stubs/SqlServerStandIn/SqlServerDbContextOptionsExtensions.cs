// Stand-in for Microsoft.EntityFrameworkCore.SqlServer (see README.md): UseSqlServer hands the context
// on to SQLite, on the same database file as the System.Data.SqlClient stand-in.
using SqlServerStandIn;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string? connectionString)
            => optionsBuilder.UseSqlite(StandInDatabase.ConnectionString(connectionString!));
    }
}
