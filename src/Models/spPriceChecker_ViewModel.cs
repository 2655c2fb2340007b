/*
 * Holds one price-check result: stock id, unit id, description, point-of-sale price and image
 * bytes.
 */
using System.ComponentModel.DataAnnotations;

namespace SmartPriceChecker.Models;

public partial class spPriceChecker_ViewModel
{
    /// <summary>
    /// [Key] marks AcStockID as the key for code that reads data annotations.
    /// </summary>
    [Key]
    public string AcStockID { get; set; } = null!;

    public string AcStockUOMID { get; set; } = null!;

    public string StockDescription1 { get; set; } = null!;

    public decimal StockPosPrice { get; set; }
    public byte[] ImageDisplay { get; set; } = null!;
}
