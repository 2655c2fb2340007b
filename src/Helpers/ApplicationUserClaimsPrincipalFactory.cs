/*
 * Builds each signed-in user's claims identity from the standard Identity claims plus the user's
 * first and last names.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using SmartPriceChecker.Models;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SmartPriceChecker.Helpers
{
    public class ApplicationUserClaimsPrincipalFactory : UserClaimsPrincipalFactory<ApplicationUser, IdentityRole>
    {
        public ApplicationUserClaimsPrincipalFactory(UserManager<ApplicationUser> userManager, RoleManager<IdentityRole> roleManager, IOptions<IdentityOptions> options) : base(userManager, roleManager, options)
        {
        }
        
        /// <summary>
        /// Awaits the base factory's claims first and then appends the two name claims; the ?? ""
        /// guards matter because the Claim constructor throws on a null value, so a user with no
        /// stored name would otherwise throw here.
        /// </summary>
        protected override async Task<ClaimsIdentity> GenerateClaimsAsync(ApplicationUser user)
        {
            var identity = await base.GenerateClaimsAsync(user);

            identity.AddClaim(new Claim("UserFirstName", user.FirstName ?? "")); //Add user firstname claim
            identity.AddClaim(new Claim("UserLastName", user.LastName ?? "")); //Add user lastname claim

            return identity;
        }

    }
}
