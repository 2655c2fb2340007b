/*
 * Plain data record linking a barcode string to a stock item and unit of measure within a company,
 * with optional audit fields and an integer stamp.
 */
using System;

namespace SmartPriceChecker.Models;

public partial class AcStockBarcode
{
    public string AcStockBarcodeId { get; set; } = null!;

    public string AcCompanyId { get; set; } = null!;

    public string AcStockId { get; set; } = null!;

    public string AcStockUomid { get; set; } = null!;

    public string Barcode { get; set; } = null!;

    public string? CreateBy { get; set; }

    /// <summary>
    /// Unlike the store record, the audit dates here are nullable.
    /// </summary>
    public DateTime? CreateDate { get; set; }

    public string? EditBy { get; set; }

    public DateTime? EditDate { get; set; }

    public int Stamp { get; set; }
}
