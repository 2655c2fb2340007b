/*
 * Declares account operations over ASP.NET Core Identity: creating users, password sign-in,
 * sign-out and password change, returning Identity result types.
 */
using Microsoft.AspNetCore.Identity;
using SmartPriceChecker.Models;
using System.Threading.Tasks;

namespace SmartPriceChecker.Repository
{
    public interface IAccountRepository
    {
        Task<IdentityResult> CreateUser(SignUpUserViewModel userModel);
        Task<SignInResult> PasswordSignInAsync(SignInViewModel model);
        Task SignOutAsync();
        Task<IdentityResult> ChangePasswordAsync(ChangePasswordViewModel model);
    }
}
