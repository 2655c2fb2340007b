/*
 * Serves the pages, all behind sign-in, that change the app's single settings record: logo, theme,
 * carousel images, idle playback video and pop-up modal. Each setting has a page action that loads
 * record 1 through ISettingsRepository into the view and an update action that writes it back and
 * redirects to the page with an isSuccess flag for ViewBag. It also has a reset action that calls
 * the repository and renders the page directly. Uploads are checked against extension allow-lists
 * and written under the web root with GUID-based names, and their web paths are stored. Update
 * takes a whole model, so each writer first copies the activation flags it does not edit from the
 * stored record.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using SmartPriceChecker.Data;
using SmartPriceChecker.Models;
using SmartPriceChecker.Repository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SmartPriceChecker.Controllers
{
    /// <summary>
    /// On the class, this covers every action, so actions without their own attribute still require
    /// a signed-in user.
    /// </summary>
    [Authorize]
    public class SettingsController : Controller
    {
        private readonly ILogger<SettingsController> _logger;
        private readonly DM_DbContext _dbContext;

        /// <summary>
        /// WebRootPath is the base folder for every upload written here.
        /// </summary>
        private IWebHostEnvironment _webHostEnvironment;

        private readonly DM_DbContextForRW _dbContextForRW;

        private readonly ISettingsRepository _settingsRepository;

        // Only these file types are kept in the web root, where they are served to every visitor.
        private static readonly string[] _imageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp" };
        private static readonly string[] _videoExtensions = { ".mp4", ".m4v", ".webm", ".ogv", ".ogg", ".mov" };

        public SettingsController(ILogger<SettingsController> logger, DM_DbContext dbContext, IWebHostEnvironment webHostEnvironment, DM_DbContextForRW dbContextForRW, ISettingsRepository settingsRepository)
        {
            _logger = logger;
            _dbContext = dbContext;
            _webHostEnvironment = webHostEnvironment;
            _dbContextForRW = dbContextForRW;
            _settingsRepository = settingsRepository;
        }

        [Authorize]
        public IActionResult Home()
        {
            return View();
        }

        [Authorize]
        public async Task<IActionResult> UpdateLogo(SettingsViewModel vm, bool isSuccess = false)
        {
            // Only a stored non-null logo path replaces the one bound from the request.
            SettingsViewModel data = await _settingsRepository.GetAsync(1);

            if (data.LogoFilePath != null)
            {
                vm.LogoFilePath = data.LogoFilePath;
            }

            ViewBag.isSuccess = isSuccess;
            return View("UpdateLogo", vm);
        }

        public async Task<IActionResult> LogoUpload(IFormFile file)
        {
            // Any file whose lowercased extension is not in the image list is rejected before
            // anything is read or saved; no file at all passes this check.
            if (file != null && !_imageExtensions.Contains(Path.GetExtension(file.FileName).ToLower()))
            {
                return RedirectToAction(nameof(UpdateLogo), new { isSuccess = false });
            }

            string filePath = "";
            SettingsViewModel vm = new SettingsViewModel();

            // The stored record is read first so the two activation flags can be carried into the
            // update unchanged.
            SettingsViewModel data = await _settingsRepository.GetAsync(1);

            vm.Id = 1;

            // With no file, or an empty one, nothing is written and the path saved below stays
            // empty.
            if (file != null && file.Length > 0)
            {
                string imagePath = "/upload/images/";
                string uploadPath = _webHostEnvironment.WebRootPath + imagePath;

                if (!Directory.Exists(uploadPath))
                {
                    Directory.CreateDirectory(uploadPath);
                }

                var uniqFileName = Guid.NewGuid().ToString();

                // The client's name supplies only its last dot-separated part, lowercased; for
                // example "Logo.PNG" is saved as "<guid>.png".
                string filename = Path.GetFileName(uniqFileName + "." + file.FileName.Split(".").Last().ToLower());
                string fullPath = uploadPath + filename;
                // With the example above, the stored path is "/upload/images/<guid>.png", relative
                // to the web root.
                filePath = Path.Combine(imagePath, filename);

                // FileMode.Create overwrites an existing file, though a fresh GUID makes a clash
                // unlikely.
                using (var fileStream = new FileStream(fullPath, FileMode.Create))
                {
                    await file.CopyToAsync(fileStream);
                }
            }

            vm.LogoFilePath =  filePath;
            vm.IsPlaybackVideoActive = data.IsPlaybackVideoActive;
            vm.IsPopUpModalImageActive = data.IsPopUpModalImageActive;

            await _settingsRepository.Update(vm);
            return RedirectToAction(nameof(UpdateLogo), new { vm, isSuccess = true });
        }



        [Authorize]
        public async Task<ViewResult> UpdateTheme(bool isSuccess = false)
        {
            SettingsViewModel vm = new SettingsViewModel();

            SettingsViewModel data = await _settingsRepository.GetAsync(1);

            vm.Id = data.Id;

            // A missing or empty stored theme is shown as "Default".
            if (string.IsNullOrEmpty(data.ThemeName))
            {
                vm.ThemeName = "Default";
            }
            else
            {
                vm.ThemeName = data.ThemeName;
            }

            ViewBag.isSuccess = isSuccess;
            return View(vm);
        }

        [HttpPost]
        public async Task<IActionResult> SetTheme(SettingsViewModel vm)
        {
            vm.Id = 1;
            // The stored record supplies both activation flags and the current theme for the
            // comparison below.
            SettingsViewModel data = await _settingsRepository.GetAsync(1);
            vm.IsPlaybackVideoActive = data.IsPlaybackVideoActive;
            vm.IsPopUpModalImageActive = data.IsPopUpModalImageActive;

            try
            {
                // Saving the theme already in use writes nothing and reports isSuccess false, the
                // same result as a failure.
                if (data.ThemeName != vm.ThemeName)
                {
                    await _settingsRepository.Update(vm);
                    return RedirectToAction(nameof(UpdateTheme), new { isSuccess = true });
                }
                else
                {
                    return RedirectToAction(nameof(UpdateTheme), new { isSuccess = false });
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "The theme could not be saved.");
                return RedirectToAction(nameof(UpdateTheme), new { isSuccess = false });
            }
        }

        [Authorize]
        public async Task<IActionResult> UpdateCarouselImages(SettingsViewModel vm, bool isSuccess = false)
        {
            SettingsViewModel data = await _settingsRepository.GetAsync(1);
            vm.CarouselImages = data.CarouselImages;

            ViewBag.isSuccess = isSuccess;

            return View("UpdateCarouselImages", vm);
        }


        [HttpPost]
        public async Task<IActionResult> AddCarouselImage(SettingsViewModel vm)
        {
            // One file with a disallowed extension rejects the whole batch, so no image is saved.
            if (vm.CarouselFiles != null && vm.CarouselFiles.Any(file => !_imageExtensions.Contains(Path.GetExtension(file.FileName).ToLower())))
            {
                return RedirectToAction(nameof(UpdateCarouselImages), new { isSuccess = false });
            }

            if (vm.CarouselFiles != null)
            {
                string folder = "upload/carousel/";
                // The images list is rebuilt from the uploads alone; with no files it is left as
                // posted and CreateCarousel still runs.
                vm.CarouselImages = new List<CarouselImageViewModel>();
                foreach (var file in vm.CarouselFiles)
                {
                    CarouselImageViewModel carouselImage = new CarouselImageViewModel()
                    {
                        Name = file.FileName,
                        URL = await UploadImage(folder, file)
                    };

                    vm.CarouselImages.Add(carouselImage);
                }
            }

            await _settingsRepository.CreateCarousel(vm);
            return RedirectToAction(nameof(UpdateCarouselImages), new { vm, isSuccess = true });
        }


        /// <summary>
        /// Saves the file under the web root and returns its web path; for folder
        /// "upload/carousel/" and "a.jpg" it returns "/upload/carousel/&lt;guid&gt;_a.jpg".
        /// </summary>
        private async Task<string> UploadImage(string folderPath, IFormFile file)
        {
            string serverFolder = Path.Combine(_webHostEnvironment.WebRootPath, folderPath);
            // Path.GetFileName drops any directory part of the client-supplied name, and the GUID
            // prefix keeps equal names apart.
            folderPath = folderPath + Guid.NewGuid().ToString() + "_" + Path.GetFileName(file.FileName);

            string serverFilePath = Path.Combine(_webHostEnvironment.WebRootPath, folderPath);
            if (!Directory.Exists(serverFolder))
            {
                Directory.CreateDirectory(serverFolder);
            }
            using (var fileStream = new FileStream(serverFilePath, FileMode.Create))
            {
                await file.CopyToAsync(fileStream);
            }
            // folderPath has no leading slash, so one is added to make the path root-relative.
            return "/" + folderPath;
        }

        [Authorize]
        public async Task<IActionResult> UpdatePlaybackVideo(SettingsViewModel vm, bool isSuccess = false)
        {
            SettingsViewModel data = await _settingsRepository.GetAsync(1);
            vm.PlaybackVideoIdleTimeout = data.PlaybackVideoIdleTimeout;
            vm.IsPlaybackVideoActive = data.IsPlaybackVideoActive;
            vm.VideoFilePath = data.VideoFilePath;
            ViewBag.isSuccess = isSuccess;

            return View(vm);
        }

        public async Task<IActionResult> PlaybackVideoUpdate(IFormFile file, SettingsViewModel vm)
        {
            // Same guard as the logo upload, but against the video extension list.
            if (file != null && !_videoExtensions.Contains(Path.GetExtension(file.FileName).ToLower()))
            {
                return RedirectToAction(nameof(UpdatePlaybackVideo), new { isSuccess = false });
            }

            string filePath = "";
            // The form's timeout and active flag go into the update as posted; only Id and the
            // paths are set here.
            vm.Id = 1;

            // Without a non-empty file the stored video path is replaced by an empty string.
            if (file != null && file.Length > 0)
            {
                string videoPath = "/upload/video/";
                string uploadPath = _webHostEnvironment.WebRootPath + videoPath;

                if (!Directory.Exists(uploadPath))
                {
                    Directory.CreateDirectory(uploadPath);
                }

                var uniqFileName = Guid.NewGuid().ToString();

                string filename = Path.GetFileName(uniqFileName + "." + file.FileName.Split(".").Last().ToLower());
                string fullPath = uploadPath + filename;
                filePath = Path.Combine(videoPath, filename);

                using (var fileStream = new FileStream(fullPath, FileMode.Create))
                {
                    await file.CopyToAsync(fileStream);
                }

            }

            vm.VideoFilePath = filePath;
            // Re-reads the record so the pop-up flag, which this form does not edit, keeps its
            // stored value.
            vm.IsPopUpModalImageActive = (await _settingsRepository.GetAsync(1)).IsPopUpModalImageActive;
            await _settingsRepository.Update(vm);
            return RedirectToAction(nameof(UpdatePlaybackVideo),new { vm, isSuccess = true});
        }

        public async Task<IActionResult> UpdatePopUpModal(SettingsViewModel vm, bool isSuccess = false)
        {
            SettingsViewModel data = await _settingsRepository.GetAsync(1);

            vm.PopModalFontSize = data.PopModalFontSize;
            vm.PopModalPriceFontSize = data.PopModalPriceFontSize;
            vm.IsPopUpModalImageActive = data.IsPopUpModalImageActive;
            vm.PopUpModalIdleTimeout = data.PopUpModalIdleTimeout;

            ViewBag.isSuccess = isSuccess;
            return View(vm);
        }

        public async Task<IActionResult> PopUpModalUpdate(SettingsViewModel vm)
        {
            vm.Id = 1;
            // The pop-up form does not edit the playback flag, so its stored value is copied in
            // before the update.
            vm.IsPlaybackVideoActive = (await _settingsRepository.GetAsync(1)).IsPlaybackVideoActive;
            await _settingsRepository.Update(vm);
            return RedirectToAction(nameof(UpdatePopUpModal), new { vm, isSuccess = true });
        }

        [Authorize]
        public IActionResult SmartUpdater()
        {
            return View();
        }

        public IActionResult CheckUpdates()
        {
            // Starts the updater through the static helper, then shows the same page as
            // SmartUpdater.
            SmartPriceChecker.SmartUpdater.SmartUpdaterInfo.OpenSmartUpdater();
            return View("SmartUpdater");
        }

        public async Task<IActionResult> ResetLogo()
        {
            SettingsViewModel vm = new SettingsViewModel();

            vm.Id = 1;
            // The literal "_reset" in LogoFilePath is passed to Reset; the view then shows
            // whatever path the store reports afterward.
            vm.LogoFilePath = "_reset";

            ViewBag.isSuccess = false;
            await _settingsRepository.Reset(vm);
            SettingsViewModel data = await _settingsRepository.GetAsync(1);
            vm.LogoFilePath = data.LogoFilePath;
            return View("UpdateLogo", vm);
        }


        public async Task<IActionResult> ResetTheme()
        {
            SettingsViewModel vm = new SettingsViewModel();

            vm.Id = 1;
            // After the reset the page shows "Default" without re-reading the store.
            vm.ThemeName = "_reset";

            ViewBag.isSuccess = false;
            await _settingsRepository.Reset(vm);
            vm.ThemeName = "Default";
            return View("UpdateTheme", vm);
        }
        public async Task<IActionResult> ResetCarouselImage()
        {
            ViewBag.isSuccess = false;
            // Passes 1 to DeleteCarouselImage, then reloads the record so the page lists the
            // images that remain.
            await _settingsRepository.DeleteCarouselImage(1);
            SettingsViewModel vm = new SettingsViewModel();

            SettingsViewModel data = await _settingsRepository.GetAsync(1);
            vm.CarouselImages = data.CarouselImages;

            return View("UpdateCarouselImages", vm);
        }

        public async Task<IActionResult> ResetPlaybackVideo()
        {
            SettingsViewModel vm = new SettingsViewModel();

            vm.Id = 1;
            vm.VideoFilePath = "_reset";
            await _settingsRepository.Reset(vm);
            SettingsViewModel data = await _settingsRepository.GetAsync(1);
            // The page shows a timeout of 4 and the video as active, while the path comes from the
            // store after the reset.
            vm.PlaybackVideoIdleTimeout = 4;
            vm.VideoFilePath = data.VideoFilePath;
            vm.IsPlaybackVideoActive = true;
            ViewBag.isSuccess = false;
            return View("UpdatePlaybackVideo", vm);

        }
        public async Task<IActionResult> ResetPopUpModal()
        {
            SettingsViewModel vm = new SettingsViewModel();

            vm.Id = 1;
            // Both font sizes carry "_reset" into Reset; afterward the page shows sizes "30",
            // timeout 4 and the image active, without re-reading the store.
            vm.PopModalFontSize = "_reset";
            vm.PopModalPriceFontSize = "_reset";

            ViewBag.isSuccess = false;
            await _settingsRepository.Reset(vm);
            vm.PopModalFontSize = "30";
            vm.PopModalPriceFontSize = "30";
            vm.PopUpModalIdleTimeout = 4;
            vm.IsPopUpModalImageActive = true;

           return View("UpdatePopUpModal", vm);
        }


    }
}
