/*
 * Identity user extended with optional first and last names.
 */
using Microsoft.AspNetCore.Identity;

namespace SmartPriceChecker.Models
{
    public class ApplicationUser : IdentityUser
    {
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
    }
}
