/*
 * Holds image bytes for one stock item within one company. An optional stock company id and unit
 * id can narrow the match.
 */
using System;

namespace SmartPriceChecker.Models;

public partial class AcStockPosimage
{
    public string? AcStockCompanyId { get; set; }

    /// <summary>
    /// Starts as null despite null!, so it must be set before use.
    /// </summary>
    public byte[] ImageDisplay { get; set; } = null!;

    public string? CreateBy { get; set; }

    public DateTime? CreateDate { get; set; }

    public string? EditBy { get; set; }

    public DateTime? EditDate { get; set; }

    public int Stamp { get; set; }

    public string AcStockId { get; set; } = null!;

    public string AcCompanyId { get; set; } = null!;

    public string? AcStockUomid { get; set; }
}
