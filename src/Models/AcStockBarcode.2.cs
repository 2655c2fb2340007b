/*
 * Links a Barcode string to company, stock and AcStockUomid ids; every field except the key and
 * Stamp is nullable, including both audit dates.
 */
using System;

namespace SmartPriceChecker.Models;

public class AcStockBarcode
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
