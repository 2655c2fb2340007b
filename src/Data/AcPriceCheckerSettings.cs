/*
 * Stores one set of price checker display settings: theme, logo and video file paths, idle
 * timeouts, pop-up modal styling and flags, plus the carousel images that refer back to it.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;

namespace SmartPriceChecker.Data
{
    public class AcPriceCheckerSettings
    {
        public int Id { get; set; }

        public string ThemeName { get; set; }
        public string LogoFilePath { get; set; }
        public string VideoFilePath { get; set; }
        public int PlaybackVideoIdleTimeout { get; set; }

        /// <summary>
        /// Pairs with the Setting and SettingId properties on each AcPriceCheckerCarouselImage.
        /// </summary>
        public ICollection<AcPriceCheckerCarouselImage> carouselImage { get; set; }

        public bool IsPlaybackVideoActive { get; set; }

        public string PopModalFontSize { get; set; }
        public string PopModalPriceFontSize { get; set; }
        public bool IsPopUpModalImageActive { get; set; }
        public int PopUpModalIdleTimeout { get; set; }
    }
}
