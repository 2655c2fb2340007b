/*
 * Holds one stock item's settings for one company: descriptions, cost, five price levels with
 * matching commission and margin figures, tax and barcode links, alert and quantity thresholds,
 * size and weight, and forty spare extra fields. The class has only auto-properties and no logic,
 * so any rule about how these values relate is kept by the code that reads or writes them. Yes/no
 * choices are stored as strings rather than bool. Because the class is partial, other declarations
 * of it can add members.
 */
using System;

namespace SmartPriceChecker.Models;

public partial class AcStockCompany
{
    /// <summary>
    /// Non-nullable strings initialised with null! still start as null at runtime. The initialiser
    /// only silences the compiler's nullable warning, so code that builds a new instance must set
    /// them before they are read.
    /// </summary>
    public string AcStockCompanyId { get; set; } = null!;

    public string AcCompanyId { get; set; } = null!;

    /// <summary>
    /// Nullable here while AcStockCompanyId and AcCompanyId are required, so an instance can exist
    /// with no stock or unit link set.
    /// </summary>
    public string? AcStockId { get; set; }

    public string? AcStockUomid { get; set; }

    public string StockDescription1 { get; set; } = null!;

    public string? StockDescription2 { get; set; }

    /// <summary>
    /// Nullable, unlike StockCost and the price fields, so null can mark a missing rate apart from
    /// a rate of zero.
    /// </summary>
    public decimal? StockUomrate { get; set; }

    /// <summary>
    /// Non-nullable decimals default to 0 on a new instance, so an unset cost or price reads as
    /// zero rather than as missing.
    /// </summary>
    public decimal StockCost { get; set; }

    /// <summary>
    /// Five parallel price levels. Level N lines up with CommissionByAmountStockPriceN,
    /// CommissionByPercentStockPriceN and StockPriceNProfitMarginPercent, and levels 2 to 5 also
    /// have StockPriceNIsGstinclusive. Changing one level means keeping its whole set in step.
    /// </summary>
    public decimal StockPrice1 { get; set; }

    public decimal StockPrice2 { get; set; }

    public decimal StockPrice3 { get; set; }

    public decimal StockPrice4 { get; set; }

    public decimal StockPrice5 { get; set; }

    public decimal StockGovernmentTaxRate { get; set; }

    public string? AcCostingMethodId { get; set; }

    public string? StockBarcode { get; set; }

    public string? AcStockBrandId { get; set; }

    public string? AcStockCategoryId { get; set; }

    public string? AcStockGroupId { get; set; }

    public string? AcStockColorId { get; set; }

    public string? AcStockSizeId { get; set; }

    public string? AcStockUdgroup1Id { get; set; }

    public string? AcStockUdgroup2Id { get; set; }

    public string? AcStockUdgroup3Id { get; set; }

    /// <summary>
    /// Flags are strings, not bool, so the type puts no limit on their values. Every reader and
    /// writer must agree on the same text for on and off.
    /// </summary>
    public string StockIsNotAllowDiscount { get; set; } = null!;

    public string StockIsActive { get; set; } = null!;

    public string StockIsOpenPrice { get; set; } = null!;

    public string StockIsWeightItem { get; set; } = null!;

    public string? StockNotes { get; set; }

    public string? CreateBy { get; set; }

    public DateTime? CreateDate { get; set; }

    public string? EditBy { get; set; }

    public DateTime? EditDate { get; set; }

    public int Stamp { get; set; }

    /// <summary>
    /// The sell-price alert has a min value here and a max value in PriceSellAlertLevelMaxValue.
    /// The purchase-price alert also has min and max values. Each of these has its own IsEnable
    /// string flag further down.
    /// </summary>
    public decimal PriceSellAlertLevelMinValue { get; set; }

    public string? AcTaxIdsupply { get; set; }

    public string? AcTaxIdpurchase { get; set; }

    public string StockIsGstinclusive { get; set; } = null!;

    public string IsEnableServiceCharge { get; set; } = null!;

    public string StockArticleNo { get; set; } = null!;

    public decimal PriceSellAlertLevelMaxValue { get; set; }

    public decimal PricePurchaseAlertLevelMinValue { get; set; }

    public decimal PricePurchaseAlertLevelMaxValue { get; set; }

    /// <summary>
    /// The quantity thresholds are plain decimals that default to 0. The sell and purchase alert
    /// levels are paired with IsEnableQuantityAlertLevelOnSell and
    /// IsEnableQuantityAlertLevelOnPurchase.
    /// </summary>
    public decimal QuantityAlertLevelOnSell { get; set; }

    public decimal QuantityAlertLevelOnPurchase { get; set; }

    public decimal QuantityMinimumLevel { get; set; }

    public decimal QuantityMaximumLevel { get; set; }

    public decimal QuantityReorderLevel { get; set; }

    public decimal QuantityReoderDefaultValue { get; set; }

    public decimal QuantityNormalLevel { get; set; }

    public string IsEnablePriceSellAlertLevelMin { get; set; } = null!;

    public string IsEnablePriceSellAlertLevelMax { get; set; } = null!;

    public string IsEnablePricePurchaseAlertLevelMin { get; set; } = null!;

    public string IsEnablePricePurchaseAlertLevelMax { get; set; } = null!;

    public string IsEnableQuantityAlertLevelOnSell { get; set; } = null!;

    public string IsEnableQuantityAlertLevelOnPurchase { get; set; } = null!;

    public string StockIsAutoBom { get; set; } = null!;

    public string StockIsConsignIn { get; set; } = null!;

    public string StockIsbn { get; set; } = null!;

    public string? AcStockUomidbaseId { get; set; }

    public string AcStockGlpostingId { get; set; } = null!;

    /// <summary>
    /// Nullable like StockUomrate, so null keeps an absent root cost or rate apart from zero.
    /// StockReferenceCost below is non-nullable and reads 0 when unset.
    /// </summary>
    public decimal? StockRootUomCost { get; set; }

    public decimal? StockRootUomRate { get; set; }

    public decimal StockReferenceCost { get; set; }

    public string AcStockTypeId { get; set; } = null!;

    public string StockPrice2IsGstinclusive { get; set; } = null!;

    public string StockPrice3IsGstinclusive { get; set; } = null!;

    public string StockPrice4IsGstinclusive { get; set; } = null!;

    public string StockPrice5IsGstinclusive { get; set; } = null!;

    public string IsStockNotesAddToSales { get; set; } = null!;

    public string StockIsOpenQuantity { get; set; } = null!;

    public string StockIsSerialNumber { get; set; } = null!;

    /// <summary>
    /// Each price level carries both an amount and a percent commission, both defaulting to 0.
    /// Nothing in this class says which of the two applies.
    /// </summary>
    public decimal CommissionByAmountStockPrice1 { get; set; }

    public decimal CommissionByAmountStockPrice2 { get; set; }

    public decimal CommissionByAmountStockPrice3 { get; set; }

    public decimal CommissionByAmountStockPrice4 { get; set; }

    public decimal CommissionByAmountStockPrice5 { get; set; }

    public decimal CommissionByPercentStockPrice1 { get; set; }

    public decimal CommissionByPercentStockPrice2 { get; set; }

    public decimal CommissionByPercentStockPrice3 { get; set; }

    public decimal CommissionByPercentStockPrice4 { get; set; }

    public decimal CommissionByPercentStockPrice5 { get; set; }

    /// <summary>
    /// A markup percent beside a nullable StockPriceMarkupOption string. Any link between them and
    /// the five margin percents is left to the code that uses them.
    /// </summary>
    public decimal StockPriceMarkupByPercent { get; set; }

    public decimal StockPrice1ProfitMarginPercent { get; set; }

    public decimal StockPrice2ProfitMarginPercent { get; set; }

    public decimal StockPrice3ProfitMarginPercent { get; set; }

    public decimal StockPrice4ProfitMarginPercent { get; set; }

    public decimal StockPrice5ProfitMarginPercent { get; set; }

    public string? StockPriceMarkupOption { get; set; }

    /// <summary>
    /// Height, width, length and weight are non-nullable and default to 0. Their units are
    /// referenced separately through AcStockUomiddimension and AcStockUomidweight.
    /// </summary>
    public decimal StockDimensionHeight { get; set; }

    public decimal StockDimensionWidth { get; set; }

    public decimal StockDimensionLength { get; set; }

    public decimal StockWeight { get; set; }

    public string? AcStockUomiddimension { get; set; }

    public string? AcStockUomidweight { get; set; }

    public string? AcStockUomidweighingType { get; set; }

    public string? StockExtraRemark1 { get; set; }

    public string? StockExtraRemark2 { get; set; }

    public string? StockExtraRemark3 { get; set; }

    public string? StockExtraRemark4 { get; set; }

    /// <summary>
    /// These supply and purchase tax ids sit beside AcTaxIdsupply and AcTaxIdpurchase, so an item
    /// can link up to four tax ids.
    /// </summary>
    public string? AcTaxIdsupplySst { get; set; }

    public string? AcTaxIdpurchaseSst { get; set; }

    public string? AcTariffId { get; set; }

    public string IsStockNotesAddToPurchase { get; set; } = null!;

    public string StockNotesPurchase { get; set; } = null!;

    /// <summary>
    /// The ten extra text fields are nullable. The ten extra memo fields that follow are declared
    /// non-nullable, so code that builds an instance must fill them.
    /// </summary>
    public string? StockExtraText01 { get; set; }

    public string? StockExtraText02 { get; set; }

    public string? StockExtraText03 { get; set; }

    public string? StockExtraText04 { get; set; }

    public string? StockExtraText05 { get; set; }

    public string? StockExtraText06 { get; set; }

    public string? StockExtraText07 { get; set; }

    public string? StockExtraText08 { get; set; }

    public string? StockExtraText09 { get; set; }

    public string? StockExtraText10 { get; set; }

    public string StockExtraMemo01 { get; set; } = null!;

    public string StockExtraMemo02 { get; set; } = null!;

    public string StockExtraMemo03 { get; set; } = null!;

    public string StockExtraMemo04 { get; set; } = null!;

    public string StockExtraMemo05 { get; set; } = null!;

    public string StockExtraMemo06 { get; set; } = null!;

    public string StockExtraMemo07 { get; set; } = null!;

    public string StockExtraMemo08 { get; set; } = null!;

    public string StockExtraMemo09 { get; set; } = null!;

    public string StockExtraMemo10 { get; set; } = null!;

    /// <summary>
    /// Extra numbers and extra dates are nullable, so an unused slot stays null rather than 0 or a
    /// default date.
    /// </summary>
    public decimal? StockExtraNumber01 { get; set; }

    public decimal? StockExtraNumber02 { get; set; }

    public decimal? StockExtraNumber03 { get; set; }

    public decimal? StockExtraNumber04 { get; set; }

    public decimal? StockExtraNumber05 { get; set; }

    public decimal? StockExtraNumber06 { get; set; }

    public decimal? StockExtraNumber07 { get; set; }

    public decimal? StockExtraNumber08 { get; set; }

    public decimal? StockExtraNumber09 { get; set; }

    public decimal? StockExtraNumber10 { get; set; }

    public DateTime? StockExtraDate01 { get; set; }

    public DateTime? StockExtraDate02 { get; set; }

    public DateTime? StockExtraDate03 { get; set; }

    public DateTime? StockExtraDate04 { get; set; }

    public DateTime? StockExtraDate05 { get; set; }

    public DateTime? StockExtraDate06 { get; set; }

    public DateTime? StockExtraDate07 { get; set; }

    public DateTime? StockExtraDate08 { get; set; }

    public DateTime? StockExtraDate09 { get; set; }

    public DateTime? StockExtraDate10 { get; set; }

    /// <summary>
    /// Ten nullable extra group ids finish the set of spare fields, with ten slots for each kind.
    /// </summary>
    public string? AcStockExtraGroup01Id { get; set; }

    public string? AcStockExtraGroup02Id { get; set; }

    public string? AcStockExtraGroup03Id { get; set; }

    public string? AcStockExtraGroup04Id { get; set; }

    public string? AcStockExtraGroup05Id { get; set; }

    public string? AcStockExtraGroup06Id { get; set; }

    public string? AcStockExtraGroup07Id { get; set; }

    public string? AcStockExtraGroup08Id { get; set; }

    public string? AcStockExtraGroup09Id { get; set; }

    public string? AcStockExtraGroup10Id { get; set; }
}
