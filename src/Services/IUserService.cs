/*
 * Exposes the current user's id and whether the request is authenticated.
 */
namespace SmartPriceChecker.Services
{
    public interface IUserService
    {
        string GetUserId();
        bool IsAuthenticated();
    }
}
