/*
 * Wraps ASP.NET Core Identity for account actions: user creation, password sign-in, sign-out and
 * password change. Each method passes a view model's values to UserManager or SignInManager and
 * returns the Identity result unchanged. Password change works on the current request's user,
 * whose id comes from IUserService.
 */
using Microsoft.AspNetCore.Identity;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;
using SmartPriceChecker.Services;

namespace SmartPriceChecker.Repository
{
    public class AccountRepository : IAccountRepository
    {
        private readonly DM_DbContextForRW _dbContextForRW;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly SignInManager<ApplicationUser> _signInManager;
        private readonly IUserService _userService;

        public AccountRepository(UserManager<ApplicationUser> userManager,
            SignInManager<ApplicationUser> signInManager, IUserService userService)
        {
            _userManager = userManager;
            _signInManager = signInManager;
            _userService = userService;


        }
        public async Task<IdentityResult> CreateUser(SignUpUserViewModel userModel)
        {
            // The email fills both Email and UserName, which is why PasswordSignInAsync can pass
            // the email where Identity expects the user name.
            ApplicationUser user = new ApplicationUser
            {
                FirstName = userModel.FirstName,
                LastName = userModel.LastName,
                Email = userModel.Email,
                UserName = userModel.Email
            };
            // Failures such as a duplicate name or a rejected password come back as errors inside
            // the IdentityResult, so callers must check Succeeded.
            var result = await _userManager.CreateAsync(user, userModel.Password);
            return result;
        }
        public async Task<SignInResult> PasswordSignInAsync(SignInViewModel signInModel)
        {
            // The final false is lockoutOnFailure, so wrong passwords here never count toward
            // account lockout.
            var result = await _signInManager.PasswordSignInAsync(
                        signInModel.Email, signInModel.Password, signInModel.RememberMe, false);
            return result;
        }
        public async Task SignOutAsync()
        {
            await _signInManager.SignOutAsync();
        }
        public async Task<IdentityResult> ChangePasswordAsync(ChangePasswordViewModel model)
        {
            // The id is read from the current HTTP user's claims, so this only finds a user inside
            // an authenticated request.
            var userId = _userService.GetUserId();
            var userDetail = await _userManager.FindByIdAsync(userId);
            var result = await _userManager.ChangePasswordAsync(userDetail, model.CurrentPassword, model.NewPassword);
            return result;
        }

      
    }
   

}
