/*
 * Exposes one lazily built, process-wide MainViewModel whose Device any caller can read or
 * replace.
 */
using SelfUI.Models;
using System;

namespace SelfUI.ViewModel
{
    public class MainViewModel
    {
        private static readonly Lazy<MainViewModel> _instance = new Lazy<MainViewModel>(() => new MainViewModel());
        public static MainViewModel Instance => _instance.Value;

        public DeviceModel Device { get; set; }
    }
}
