/*
 * Declares a license state: flags for overall licensing and for cover and price-checker store
 * subscriptions, plus calls to read, validate and report license errors.
 */
namespace SmartPriceChecker.License
{
	public interface ISmartPriceCheckerLicenseManager
	{
		bool IsLicensed { get; set; }

		bool HasCoverSubscribe { get; set; }

		bool IsCoverIsActive { get; set; }

		bool IsPriceCheckerStoreSubscribe { get; set; }

		bool IsPriceCheckerStoreActive { get; set; }

		bool IsPriceCheckerStoreHasValidCount { get; set; }

		void ReadLicense();

		bool IsLicenseValid();

		System.Text.StringBuilder PrintLicenseInfoError();
	}
}
