/*
 * Carries the display settings from a settings form: theme, logo and video paths, idle timeouts,
 * pop-up font sizes and on/off switches, and a success flag.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;

namespace SmartPriceChecker.Models;

public class SettingsViewModel
{
    public int Id { get; set; }
    public string ThemeName { get; set; }
    public string? LogoFilePath { get; set; }
    public string? VideoFilePath { get; set; }
    public int PlaybackVideoIdleTimeout{ get; set; }
    /// <summary>
    /// New uploads arrive as IFormFile values, while the carousel images already saved are listed
    /// in CarouselImages.
    /// </summary>
    public IFormFileCollection CarouselFiles { get; set; }
    public List<CarouselImageViewModel> CarouselImages { get; set; }
    public IFormFile? VideoFile { get; set; }
    public bool IsPlaybackVideoActive { get; set; }
    public bool IsSuccess { get; set; }
    public string PopModalFontSize { get; set; }
    public string PopModalPriceFontSize { get; set; }
    public bool IsPopUpModalImageActive { get; set; }
    public int PopUpModalIdleTimeout { get; set; }
}
