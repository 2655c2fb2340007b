/*
 * Reads the signed-in user's id and authentication state from the current HTTP context through
 * IHttpContextAccessor.
 */
using System.Security.Claims;

namespace SmartPriceChecker.Services
{
    public class UserService : IUserService
    {
        private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor _httpContext;

		public UserService(Microsoft.AspNetCore.Http.IHttpContextAccessor httpContext)
		{
			_httpContext = httpContext;
		}

        public string? GetUserId()
		{
			// Returns the NameIdentifier claim, or null when the user lacks that claim.
			return _httpContext.HttpContext.User?.FindFirstValue(ClaimTypes.NameIdentifier);
		}
		public bool IsAuthenticated()
		{
			// Unlike GetUserId, this has no null-conditional on User.
			return _httpContext.HttpContext.User.Identity.IsAuthenticated;
		}
	}
}
