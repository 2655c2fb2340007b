/*
 * Holds one scanned product's price, optional promotion, image and error text as settable
 * properties; nullable warnings are off, so strings and the byte array may stay null.
 */
#nullable disable
using System;

namespace SmartPriceChecker.Models;

public partial class ScannedProductDetailsViewModel
{
    public string HqIcode { get; set; }

    public string Description { get; set; }

    public decimal Posprice { get; set; }

    public int LocationId { get; set; }

    public decimal Posscheme { get; set; }

    public DateTime Poseffdate { get; set; }

    /// <summary>
    /// Promotion dates and prices are nullable and can stay unset, unlike Posprice and Poseffdate,
    /// which default to zero and DateTime.MinValue.
    /// </summary>
    public DateTime? PromoStartDate { get; set; }

    public DateTime? PromoEndDate { get; set; }

    public decimal? PosPromoprice { get; set; }

    public decimal? PosPromoMemberprice { get; set; }

    public bool IsActive { get; set; }

    public string PriceCheckerMode { get; set; }

    public string BarCode { get; set; }

    public byte[] ProductDisplayPicture { get; set; }

    public string ImageDisplay { get; set; }

    public string ErrorMsg { get; set; }

    public bool HasPromo { get; set; }
}
