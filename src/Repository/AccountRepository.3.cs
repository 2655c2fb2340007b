/*
 * Wraps ASP.NET Core Identity for account actions: creating a user from a sign-up form, password
 * sign-in, sign-out and changing the current user's password. Creation and sign-in fit together
 * because the user name is set to the email. The password change finds the signed-in user through
 * IUserService, which reads the id claim from the current request.
 */
using Microsoft.AspNetCore.Identity;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;
using SmartPriceChecker.Services;

namespace SmartPriceChecker.Repository
{
    public class AccountRepository : IAccountRepository
    {
        // For Reader Write DB Connection
        private readonly DM_DbContextForRW _dbContextForRW;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly SignInManager<ApplicationUser> _signInManager;
        private readonly IUserService _userService;

        public AccountRepository(UserManager<ApplicationUser> userManager,
                                 SignInManager<ApplicationUser> signInManager,
                                 IUserService userService)
        {
            _userManager = userManager;
            _signInManager = signInManager;
            _userService = userService;
        }

        /// <summary>
        /// Maps the form onto a new ApplicationUser with UserName set to the email, which is what
        /// lets PasswordSignInAsync sign in by email. The IdentityResult from CreateAsync carries
        /// validation failures, such as a weak password or a taken name, as errors rather than
        /// exceptions.
        /// </summary>
        public async Task<IdentityResult> CreateUser(SignUpUserViewModel userModel)
        {
            // Bind the SignUp user view data to ApplicationUser model
            // For storing into DB
            var user = new ApplicationUser()
            {
                FirstName = userModel.FirstName,
                LastName = userModel.LastName,
                Email = userModel.Email,
                UserName = userModel.Email,
            };

            // Pass the ApplicationUser model data and password
            var result = await _userManager.CreateAsync(user, userModel.Password);

            return result;
        }

        public async Task<Microsoft.AspNetCore.Identity.SignInResult> PasswordSignInAsync(SignInViewModel signInModel)
        {
            // The last argument false means failed attempts do not count toward account lockout.
            return await _signInManager.PasswordSignInAsync(signInModel.Email,
                                                            signInModel.Password,
                                                            signInModel.RememberMe,
                                                            false);
        }

        public async Task SignOutAsync()
        {
            // Sign the user out
            await _signInManager.SignOutAsync();
        }

        /// <summary>
        /// Uses the id claim of the current request's user, so it must run inside a signed-in
        /// request; a wrong current password comes back as a failed IdentityResult.
        /// </summary>
        public async Task<IdentityResult> ChangePasswordAsync(ChangePasswordViewModel model)
        {
            // Get user id 
            var userId = _userService.GetUserId();

            // Find user by Id
            var user = await _userManager.FindByIdAsync(userId);

            // Pass the user, currentPassword, newPassword to ChangePasswordAsync method
            return await _userManager.ChangePasswordAsync(user, model.CurrentPassword!, model.NewPassword!);
        }
    }
}
