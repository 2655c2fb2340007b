/*
 * Plain data record for one price-checker store: string keys for the store, company and location,
 * optional text fields, flags held as strings, a decimal position and distance limit, and
 * create/edit audit fields with an integer stamp.
 */
using System;

namespace SmartPriceChecker.Models;

public partial class AcPriceCheckerStore
{
    /// <summary>
    /// The null! initializer only silences the nullable warning, so a new instance still holds null
    /// here until a value is assigned.
    /// </summary>
    public string AcPriceCheckerStoreId { get; set; } = null!;

    public string? AcPriceCheckerStoreDesc { get; set; }

    public string AcCompanyId { get; set; } = null!;

    public string AcLocationId { get; set; } = null!;

    /// <summary>
    /// Flags in this record are nullable strings, not bools, and nothing here checks which values
    /// they hold.
    /// </summary>
    public string? IsActive { get; set; }

    public string? Posaddress { get; set; }

    public decimal Poslongitude { get; set; }

    public decimal Poslatitude { get; set; }

    public string? PriceCheckerMode { get; set; }

    public string? PriceCheckerUrl { get; set; }

    public string? IsEnableDistanceControl { get; set; }

    public decimal DistanceLimit { get; set; }

    public string? CreateBy { get; set; }

    public DateTime CreateDate { get; set; }

    public string? EditBy { get; set; }

    public DateTime EditDate { get; set; }

    public int Stamp { get; set; }
}
