/*
 * Holds a stock item's point-of-sale price and active flag for one company at one location. The
 * active flag is stored as a string.
 */
using System;

namespace SmartPriceChecker.Models;

public partial class AcStockLocation
{
    public string AcStockLocationId { get; set; } = null!;

    public string AcCompanyId { get; set; } = null!;

    public string AcLocationId { get; set; } = null!;

    public string AcStockId { get; set; } = null!;

    public string? AcStockUomid { get; set; }

    /// <summary>
    /// A non-nullable decimal, so an unset price reads as 0.
    /// </summary>
    public decimal StockPosPrice { get; set; }

    public string StockIsActiveAtPos { get; set; } = null!;

    public string? CreateBy { get; set; }

    public DateTime? CreateDate { get; set; }

    public string? EditBy { get; set; }

    public DateTime? EditDate { get; set; }

    public int Stamp { get; set; }
}
