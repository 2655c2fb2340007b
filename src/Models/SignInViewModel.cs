namespace SmartPriceChecker.Models
{
    public class SignInViewModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
    }
}
