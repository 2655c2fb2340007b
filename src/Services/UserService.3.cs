/*
 * Reads the current request's user through IHttpContextAccessor, giving the NameIdentifier claim
 * as the user id and the identity's authenticated flag.
 */
using Microsoft.AspNetCore.Http;
using System.Security.Claims;

namespace SmartPriceChecker.Services
{
    public class UserService : IUserService
    {
        private readonly IHttpContextAccessor _httpContext;

        public UserService(IHttpContextAccessor httpContext)
        {
            _httpContext = httpContext;
        }

        public string GetUserId()
        {
            // FindFirstValue gives null when the claim is absent, so an anonymous request yields
            // null.
            return _httpContext.HttpContext.User?.FindFirstValue(System.Security.Claims.ClaimTypes.NameIdentifier);
        }

        public bool IsAuthenticated()
        {
            return _httpContext.HttpContext.User.Identity.IsAuthenticated;
        }
    }
}
