/*
 * Holds the program's license state in one shared object reached through Instance: product
 * activation, block and expiry data, service provider contact details, cover subscription terms,
 * and per-module flags, user counts, store counts and expiry dates. The class only stores values;
 * nothing in it checks or derives one property from another, so flags such as ProductIsExpired and
 * the dates beside them hold whatever the code that fills the object put there. AssignInstance
 * swaps the shared object as a whole, and readers must fetch Instance again to see the new one.
 */
using System;

namespace SmartPriceChecker.License.lib
{
    /// <summary>
    /// With the constructor private, only code inside this class can create an instance; the first
    /// one comes from the static field initializer, so Instance is non-null before any
    /// AssignInstance call.
    /// </summary>
    public class SmartLicenseData
    {
        // 宣告一個私有的靜態實例變數
        private static SmartLicenseData _instance = new SmartLicenseData();

        // 私有的建構子
        private SmartLicenseData()
        {
        }

        // 靜態屬性，獲取 Singleton 實例
        public static SmartLicenseData Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Stores the reference itself, not a copy of its fields: later changes made through
        /// paramInstance show up in Instance, while a reference to the old object taken earlier
        /// keeps the old values.
        /// </summary>
        public void AssignInstance(SmartLicenseData paramInstance)
        {
            _instance = paramInstance;
        }

        #region Product Settings
        //Product Data
        public string AcLicenseModuleHID { get; set; } = "";
        public bool ProductIsActivate { get; set; } = false;
        public string ProductRegisteredToCompanyName { get; set; } = "";
        public string ProductRegisteredToCompanyROC { get; set; } = "";
        public string ProductSerialKey { get; set; } = "";
        /// <summary>
        /// With no initializer this holds DateTime.MinValue until set, as does every other DateTime
        /// property in the class; that value is the only sign a date was never assigned.
        /// </summary>
        public DateTime ProductActivationDate { get; set; }
        public string ProductLicenseType { get; set; } = "";
        /// <summary>
        /// Starts at 0, as do all the int counts here except CoverYearVersion.
        /// </summary>
        public int ProductLicenseUserCount { get; set; } = 0;
        public string CoverProductSerialKey { get; set; } = "";

        /// <summary>
        /// The block flag, start date and message are set separately; the class does not clear the
        /// date or message when the flag is false.
        /// </summary>
        public bool ProductIsBlock { get; set; } = false;
        public DateTime ProductBlockFromDate { get; set; }
        public string ProductBlockMessage { get; set; } = "";

        public bool ProductTwoInOneKey { get; set; } = false;
        public DateTime ProductExpiryDate { get; set; }
        /// <summary>
        /// A stored flag, independent of ProductExpiryDate: setting the date does not change it, so
        /// the two stay in step only if the filling code keeps them so.
        /// </summary>
        public bool ProductIsExpired { get; set; } = false;
        public bool ShowLicenseInfo { get; set; } = false;

        //ServiceProvider Data
        public string ServiceProviderName { get; set; } = "";
        public string ServiceProviderContactPerson { get; set; } = "";
        public string ServiceProviderTelephone { get; set; } = "";
        public string ServiceProviderFax { get; set; } = "";
        public string ServiceProviderEmail { get; set; } = "";
        public string ServiceProviderWebSite { get; set; } = "";
        public string SmartAccWebSite { get; set; } = "";
        #endregion

        #region Cover Product Settings
        //CoverProduct Data
        public bool CoverIsSubscribe { get; set; } = false;
        public string CoverSerialKey { get; set; } = "";
        public DateTime CoverActivationDate { get; set; }
        public DateTime CoverExpiryDate { get; set; }
        /// <summary>
        /// Not computed from CoverExpiryDate; it keeps whatever value was last assigned as days
        /// pass.
        /// </summary>
        public int CoverDaysToExpire { get; set; } = 0;
        /// <summary>
        /// Defaults to 1, the only numeric property here that doesn't start at 0.
        /// </summary>
        public int CoverYearVersion { get; set; } = 1;
        #endregion

        public string SmartBizModuleName { get; set; } = "";

        #region Smart Biz Settings
        public string ProductCountryName { get; set; } = "";
        

        //ICenter Setting
        public bool ICenter_Allow_Business_Intelligence { get; set; } = false;
        public bool ICenter_Allow_Promotion { get; set; } = false;

        //POS Setting
        public bool POS_CCTV_Integration { get; set; } = false;
        public bool POS_INCard_Integration { get; set; } = false;

        //Standard Setting
        public int DynaMod_STD_Accounting_UserCount { get; set; } = 0;
        public int DynaMod_STD_Inventory_UserCount { get; set; } = 0;
        public int DynaMod_STD_Full_UserCount { get; set; } = 0;

        //Pro Setting
        public int DynaMod_PRO_Accounting_UserCount { get; set; } = 0;
        public int DynaMod_PRO_Inventory_UserCount { get; set; } = 0;
        public int DynaMod_PRO_Full_UserCount { get; set; } = 0;

        //Enterprise Setting
        public int DynaMod_ENT_Accounting_UserCount { get; set; } = 0;
        public int DynaMod_ENT_Inventory_UserCount { get; set; } = 0;
        public int DynaMod_ENT_Full_UserCount { get; set; } = 0;

        public bool DynaMod_SpecialModule_BusinessIntelligence { get; set; } = false;
        public bool DynaMod_SpecialModule_StockMatrix { get; set; } = false;
        public bool DynaMod_SpecialModule_SerialNumber { get; set; } = false;
        public bool DynaMod_SpecialModule_SubsidiaryCompany { get; set; } = false;
        public bool DynaMod_SpecialModule_PurchaseGroupControl { get; set; } = false;
        public bool DynaMod_SpecialModule_PurchaseRequestControl { get; set; } = false;
        public bool DynaMod_SpecialModule_LocationControl { get; set; } = false;

        public bool DynaMod_SpecialModule_BatchEmail { get; set; } = false;
        public bool DynaMod_SpecialModule_PriceBook { get; set; } = false;
        public bool DynaMod_SpecialModule_ExtendedField { get; set; } = false;

        //--2022-10-20-----------------------------
        public bool DynaMod_SpecialModule_Marketplace_Shopify { get; set; } = false;
        public bool DynaMod_SpecialModule_Marketplace_Lazada { get; set; } = false;
        public bool DynaMod_SpecialModule_Marketplace_Shopee { get; set; } = false;
        public bool DynaMod_SpecialModule_Marketplace_11Street { get; set; } = false;
        public bool DynaMod_SpecialModule_Marketplace_SiteGiant { get; set; } = false;
        public bool DynaMod_SpecialModule_Marketplace_OnlineStore { get; set; } = false;

        public bool DynaMod_SpecialModule_Marketplace_Shoppe2Go_Basic { get; set; } = false;
        public bool DynaMod_SpecialModule_Marketplace_Shoppe2Go_Plus { get; set; } = false;
        public bool DynaMod_SpecialModule_Marketplace_Shoppe2Go_Premium { get; set; } = false;

        //Product Others--------------
        public DateTime DynaMod_Online_Store_ExpiryDate { get; set; }
        public int DynaMod_Online_Store_StoreCount { get; set; } = 0;

        public DateTime DynaMod_MarketPlace_ExpiryDate { get; set; }
        public int DynaMod_MarketPlace_StoreCount { get; set; } = 0;

        public int DynaMod_SiteGiant_ERP_StoreCount { get; set; } = 0;
        public int DynaMod_O2O_ECOM_StoreCount { get; set; } = 0;
        public int DynaMod_Price_Checker_StoreCount { get; set; } = 0;

        public bool DynaMod_SpecialModule_Marketplace_SmartShoppe { get; set; } = false;

        //--------------------------
        public bool DynaMod_SpecialModule_AdvanceMultiCurrency { get; set; } = false;

        /// <summary>
        /// Each date here matches a bool flag of the same name below; the class never sets one from
        /// the other, so a flag can be true while its date is still DateTime.MinValue.
        /// </summary>
        public DateTime DynaMod_Adidas_Integration_ExpiryDate { get; set; }
        public DateTime DynaMod_Karl_Lagerfeld_Integration_ExpiryDate { get; set; }
        public DateTime DynaMod_i_Bank_Integration_ExpiryDate { get; set; }
        public DateTime DynaMod_SQL_Accounting_Integration_ExpiryDate { get; set; }
        public DateTime DynaMod_WMS_BCS_Integration_ExpiryDate { get; set; }
        public DateTime DynaMod_Web_API_ExpiryDate { get; set; }
        public DateTime DynaMod_AutoCount_Integration_ExpiryDate { get; set; }
        public DateTime DynaMod_BI_Plus_Standard_ExpiryDate { get; set; }
        public DateTime DynaMod_BI_Plus_Enterprise_ExpiryDate { get; set; }

        public DateTime DynaMod_SiteGiant_ERP_ExpiryDate { get; set; }
        public DateTime DynaMod_O2O_ECOM_ExpiryDate { get; set; }
        public DateTime DynaMod_Price_Checker_ExpiryDate { get; set; }

        public bool DynaMod_Adidas_Integration { get; set; } = false;
        public bool DynaMod_Karl_Lagerfeld_Integration { get; set; } = false;
        public bool DynaMod_i_Bank_Integration { get; set; } = false;
        public bool DynaMod_SQL_Accounting_Integration { get; set; } = false;
        public bool DynaMod_WMS_BCS_Integration { get; set; } = false;
        public bool DynaMod_Web_API { get; set; } = false;
        public bool DynaMod_AutoCount_Integration { get; set; } = false;
        public bool DynaMod_BI_Plus_Standard { get; set; } = false;
        public bool DynaMod_BI_Plus_Enterprise { get; set; } = false;

        /// <summary>
        /// A single BI Plus flag and date held apart from the Standard and Enterprise variants
        /// above; no property here links them.
        /// </summary>
        public bool DynaMod_BI_Plus { get; set; } = false;
        public DateTime DynaMod_BI_Plus_ExpiryDate { get; set; }
        #endregion
    }
}
