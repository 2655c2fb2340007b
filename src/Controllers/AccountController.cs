/*
 * Handles sign-up, log-in, log-out and password change through IAccountRepository. Each GET action
 * only renders its form. Each POST action first checks the model's validation attributes and then
 * calls the repository. On failure it re-renders the same view with the posted model and
 * model-level errors, so the form keeps its values. Password change needs a signed-in user;
 * log-out does not.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SmartPriceChecker.Models;
using SmartPriceChecker.Repository;

namespace SmartPriceChecker.Controllers
{
    public class AccountController : Controller
    {
        private readonly IAccountRepository _accountRepository;

        public AccountController(IAccountRepository accountRepository)
        {
            _accountRepository = accountRepository;
        }

        public IActionResult SignUp()
        {
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> SignUp(SignUpUserViewModel userModel)
        {
            if (ModelState.IsValid)
            {
                var result = await _accountRepository.CreateUser(userModel);
                if (result.Succeeded)
                {
                    // A new account is not signed in here; the user goes to the log-in form to
                    // enter the password again.
                    return RedirectToAction(nameof(Login));
                }
                foreach (var error in result.Errors)
                {
                    // The empty key puts each error from account creation in the form's summary
                    // rather than under one field.
                    ModelState.AddModelError("", error.Description);
                }
            }
            return View(userModel);
        }

        public IActionResult Login()
        {
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Login(SignInViewModel signInModel, string? returnUrl)
        {
            if (ModelState.IsValid)
            {
                var result = await _accountRepository.PasswordSignInAsync(signInModel);
                if (result.Succeeded)
                {
                    // Only a returnUrl inside this site is followed; a missing or outside one
                    // gives false, and the user lands on Settings/Home.
                    if (Url.IsLocalUrl(returnUrl))
                    {
                        return LocalRedirect(returnUrl);
                    }
                    return RedirectToAction("Home", "Settings");
                }
                ModelState.AddModelError("", "Invalid email or password");
            }
            return View(signInModel);
        }

        public async Task<IActionResult> Logout()
        {
            await _accountRepository.SignOutAsync();
            return RedirectToAction("Index", "Home");
        }

        [Authorize]
        public IActionResult ChangePassword()
        {
            return View();
        }

        [Authorize]
        [HttpPost]
        public async Task<IActionResult> ChangePassword(ChangePasswordViewModel model)
        {
            if (ModelState.IsValid)
            {
                var result = await _accountRepository.ChangePasswordAsync(model);
                if (result.Succeeded)
                {
                    ViewBag.IsSuccess = true;
                    // Clearing the state makes the view render empty fields instead of the posted
                    // passwords, while IsSuccess lets the view show the success message.
                    ModelState.Clear();
                    return View();
                }
                foreach (var error in result.Errors)
                {
                    ModelState.AddModelError("", error.Description);
                }
            }
            return View(model);
        }
    }
}
