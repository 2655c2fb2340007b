/*
 * Plain data shape for one store record with identifiers, description, position, checker mode and
 * URL, distance settings and audit fields; it holds no logic, and several flags are kept as
 * strings rather than bools.
 */
using System;

namespace SmartPriceChecker.Models;

public partial class AcPriceCheckerStore
{
    public string AcPriceCheckerStoreId { get; set; } = null!;

    public string AcPriceCheckerStoreDesc { get; set; } = null!;

    public string AcCompanyId { get; set; } = null!;

    public string AcLocationId { get; set; } = null!;

    public string IsActive { get; set; } = null!;

    public string? Posaddress { get; set; }

    public decimal Poslongitude { get; set; }

    public decimal Poslatitude { get; set; }

    public string PriceCheckerMode { get; set; } = null!;

    public string PriceCheckerUrl { get; set; } = null!;

    /// <summary>
    /// Like IsActive, this flag is a string, so callers compare its text rather than test a bool.
    /// </summary>
    public string IsEnableDistanceControl { get; set; } = null!;

    public decimal DistanceLimit { get; set; }

    public string? CreateBy { get; set; }

    public DateTime CreateDate { get; set; }

    public string? EditBy { get; set; }

    public DateTime EditDate { get; set; }

    public int Stamp { get; set; }
}
