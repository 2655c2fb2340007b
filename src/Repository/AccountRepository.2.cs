/*
 * Wraps ASP.NET Core Identity for account actions. Sign-up creates an ApplicationUser through
 * UserManager, and sign-in and sign-out go through SignInManager. A password change finds the
 * current user by the id that IUserService reads from the request's claims. Each method returns
 * the Identity result unchanged, so callers must check Succeeded and Errors themselves.
 */
using Microsoft.AspNetCore.Identity;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;
using SmartPriceChecker.Services;
using System.Threading.Tasks;

namespace SmartPriceChecker.Repository
{
    public class AccountRepository : IAccountRepository
    {
        private readonly DM_DbContextForRW _dbContextForRW;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly SignInManager<ApplicationUser> _signInManager;
        private readonly IUserService _userService;
        public AccountRepository(
            UserManager<ApplicationUser> userManager,
            SignInManager<ApplicationUser> signInManager,
            IUserService userService
            )
        {
            _userManager = userManager;
            _signInManager = signInManager;
            _userService = userService;
        }

        public async Task<IdentityResult> CreateUser(SignUpUserViewModel userModel)
        {
            var user = new ApplicationUser { FirstName = userModel.FirstName, LastName = userModel.LastName };
            user.Email = userModel.Email;
            // The email doubles as the user name, so PasswordSignInAsync below, which passes the
            // email as the user name, can find the account.
            user.UserName = userModel.Email;

            var result = await _userManager.CreateAsync(user, userModel.Password);
            return result;
        }
        public async Task<SignInResult> PasswordSignInAsync(SignInViewModel signInModel)
        {
            // The final false turns off lockout counting, so failed passwords never lock the
            // account through this call.
            var result = await _signInManager.PasswordSignInAsync(signInModel.Email, signInModel.Password, signInModel.RememberMe, false);
            return result;
        }
        public async Task SignOutAsync()
        {
            await _signInManager.SignOutAsync();
        }
        public async Task<IdentityResult> ChangePasswordAsync(ChangePasswordViewModel model)
        {
            var userId = _userService.GetUserId();
            var user = await _userManager.FindByIdAsync(userId);
            var result = await _userManager.ChangePasswordAsync(user, model.CurrentPassword, model.NewPassword);

            return result;
        }
    }
}
