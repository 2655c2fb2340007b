/*
 * Log-in form: a required, well-formed email, a required password and an optional remember-me
 * flag.
 */
using System.ComponentModel.DataAnnotations;

namespace SmartPriceChecker.Models
{
    public class SignInViewModel
    {
        [Required(ErrorMessage = "Please enter your email")]
        [EmailAddress(ErrorMessage = "Please enter a valid email")]
        public string Email { get; set; }

        [Required(ErrorMessage = "Please enter your password")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// Not required; an unticked box binds as false.
        /// </summary>
        [Display(Name = "Remember me")]
        public bool RememberMe { get; set; }
    }
}
