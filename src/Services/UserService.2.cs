/*
 * Reads the current request's user through IHttpContextAccessor: GetUserId returns the
 * NameIdentifier claim, or null when it is absent, and IsAuthenticated reports the identity's
 * flag. Both read HttpContext without a check, so they work only during a request.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace SmartPriceChecker.Services
{
    public interface IUserService
    {
        public string GetUserId();
        public bool IsAuthenticated();
    }
    public class UserService : IUserService
    {
        private readonly IHttpContextAccessor _httpContext;
        public UserService(IHttpContextAccessor httpContext
        )
        {
            _httpContext = httpContext;
        }
        public string GetUserId()
        {
            var user = _httpContext.HttpContext.User;
            return user?.FindFirstValue(ClaimTypes.NameIdentifier);
        }
        public bool IsAuthenticated()
        {
            return _httpContext.HttpContext.User.Identity.IsAuthenticated;
        }
    }
}
