/*
 * Prepares and version-checks the database first, then builds and runs the web host. It registers
 * MVC, two EF Core contexts on one SQL Server connection string, Identity with a custom claims
 * factory, and the repositories and services the controllers take.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using SmartPriceChecker.Data;
using SmartPriceChecker.Helpers;
using SmartPriceChecker.Models;
using SmartPriceChecker.Repository;
using SmartPriceChecker.Services;
using SmartPriceChecker.SmartUpdater;

// The database must match this program's version before the web host starts.
SmartUpdaterInfo.InitSystemTablesAndData();
SmartUpdaterInfo.VersionControl();

var builder = WebApplication.CreateBuilder(args);
string connectionString = builder.Configuration.GetConnectionString("DynaMod")!;

builder.Services.AddControllersWithViews();
builder.Services.AddDbContext<DM_DbContext>(options => options.UseSqlServer(connectionString));
// Identity stores its users through DM_DbContextForRW, while DM_DbContext serves the shop reads;
// both use the "DynaMod" connection string.
builder.Services.AddDbContext<DM_DbContextForRW>(options => options.UseSqlServer(connectionString));
builder.Services.AddIdentity<ApplicationUser, IdentityRole>()
    .AddEntityFrameworkStores<DM_DbContextForRW>()
    .AddClaimsPrincipalFactory<ApplicationUserClaimsPrincipalFactory>();
// Actions marked [Authorize] send signed-out users here, with the page they wanted passed as a
// ReturnUrl query.
builder.Services.ConfigureApplicationCookie(options => options.LoginPath = "/Account/Login");
builder.Services.AddScoped<IAccountRepository, AccountRepository>();
builder.Services.AddScoped<ISettingsRepository, SettingsRepository>();
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddHttpContextAccessor();

var app = builder.Build();

if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/Home/Error");
}
app.UseStaticFiles();
app.UseRouting();
// Authentication must run before authorization so that [Authorize] sees the signed-in user.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program
{
}
