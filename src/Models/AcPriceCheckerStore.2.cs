/*
 * Carries one price-checker store row: company and location ids, a point-of-sale address with
 * decimal longitude and latitude, a checker mode and URL, a distance limit, and create and edit
 * audit fields.
 */
using System;

namespace SmartPriceChecker.Models;

public class AcPriceCheckerStore
{
    public string AcPriceCheckerStoreId { get; set; } = null!;

    public string? AcPriceCheckerStoreDesc { get; set; }

    public string AcCompanyId { get; set; } = null!;

    public string AcLocationId { get; set; } = null!;

    /// <summary>
    /// IsActive and IsEnableDistanceControl are strings, not bools.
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
