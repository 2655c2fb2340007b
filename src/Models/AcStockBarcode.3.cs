/*
 * Plain data shape tying a barcode string to company, stock and unit ids, with audit fields; all
 * but the id and Stamp are nullable.
 */
using System;

namespace SmartPriceChecker.Models;

public partial class AcStockBarcode
{
    public string AcStockBarcodeId { get; set; } = null!;

    public string? AcCompanyId { get; set; }

    public string? AcStockId { get; set; }

    public string? AcStockUomid { get; set; }

    public string? Barcode { get; set; }

    public string? CreateBy { get; set; }

    public DateTime? CreateDate { get; set; }

    public string? EditBy { get; set; }

    public DateTime? EditDate { get; set; }

    public int Stamp { get; set; }
}
