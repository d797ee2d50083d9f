using Microsoft.Win32;
using ObteTia.Helpers;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Models.RSign;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObteTia.ViewModels
{
    /// <summary>
    /// The user's storage settings kept by the signing service, where the download service saves
    /// the signed documents.
    /// </summary>
    public class StorageViewModel : BaseViewModel
    {
        private StorageSettings _storageSettings;
        private bool _enableDownload;
        private int _frequency = 24;
        private bool _isSharedStorage;
        private string _storagePath;
        private string _sharedStorageUsername;
        private string _sharedStoragePassword;

        /// <summary>
        /// Download frequencies in hours, by their names
        /// </summary>
        public Dictionary<int, string> Frequencies { get; } = new Dictionary<int, string>
        {
            { 6, "Every 6 hours" },
            { 12, "Every 12 hours" },
            { 24, "Daily" },
            { 168, "Weekly" },
            { 720, "Monthly" }
        };

        /// <summary>
        /// Whether the download service downloads the signed documents
        /// </summary>
        public bool EnableDownload
        {
            get => _enableDownload;
            set
            {
                _enableDownload = value;
                OnPropertyChanged("EnableDownload");
            }
        }

        /// <summary>
        /// Hours between downloads
        /// </summary>
        public int Frequency
        {
            get => _frequency;
            set
            {
                _frequency = value;
                OnPropertyChanged("Frequency");
            }
        }

        /// <summary>
        /// True for a Shared folder, false for a Local one
        /// </summary>
        public bool IsSharedStorage
        {
            get => _isSharedStorage;
            set
            {
                _isSharedStorage = value;
                OnPropertyChanged("IsSharedStorage");
                OnPropertyChanged("IsLocalStorage");
            }
        }

        /// <summary>
        /// True for a Local folder
        /// </summary>
        public bool IsLocalStorage
        {
            get => !_isSharedStorage;
            set => IsSharedStorage = !value;
        }

        /// <summary>
        /// The folder the documents are saved in
        /// </summary>
        public string StoragePath
        {
            get => _storagePath;
            set
            {
                _storagePath = value;
                OnPropertyChanged("StoragePath");
            }
        }

        /// <summary>
        /// The user name for the Shared folder
        /// </summary>
        public string SharedStorageUsername
        {
            get => _sharedStorageUsername;
            set
            {
                _sharedStorageUsername = value;
                OnPropertyChanged("SharedStorageUsername");
            }
        }

        /// <summary>
        /// The password for the Shared folder
        /// </summary>
        public string SharedStoragePassword
        {
            get => _sharedStoragePassword;
            set
            {
                _sharedStoragePassword = value;
                OnPropertyChanged("SharedStoragePassword");
            }
        }

        /// <summary>
        /// Registers the folder as the signed-in user's default Local storage; errors are logged
        /// </summary>
        public void UpdateUserDefaultStorageSettings(string defaultDirectoryPath)
        {
            try
            {
                var response = App.RSignAPIHelper.SaveDefaultUserStorageSettings(App.RegistryService.GetUserEmail(), defaultDirectoryPath, App.RegistryService.GetEncryptedToken());
                if (response?.StorageSettings == null || response.StorageSettings.StorageSettingId <= 0)
                {
                    App.Logger.Log(LogLevels.ERROR, "Default storage settings are not updated: " + response?.Message, "StorageViewModel.cs", "UpdateUserDefaultStorageSettings");
                }
                else
                {
                    App.Logger.Log(LogLevels.TRACE, "Default storage settings are updated for " + defaultDirectoryPath, "StorageViewModel.cs", "UpdateUserDefaultStorageSettings");
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "StorageViewModel.cs", "UpdateUserDefaultStorageSettings");
            }
        }

        /// <summary>
        /// Reads the signed-in user's storage settings from the signing service; errors are logged
        /// </summary>
        public void LoadStorageSettings()
        {
            try
            {
                var response = App.RSignAPIHelper.GetUserStorageSettings(App.RegistryService.GetUserEmail(), App.RegistryService.GetEncryptedToken());
                _storageSettings = response?.StorageSettings;
                if (_storageSettings != null)
                {
                    var option = _storageSettings.StorageOptions?.FirstOrDefault();
                    EnableDownload = _storageSettings.EnableDownload;
                    Frequency = _storageSettings.Frequency;
                    IsSharedStorage = option?.StorageType == "Shared";
                    StoragePath = option?.StoragePath;
                }
                // The Shared folder's credentials are kept where the download service reads them.
                using (RegistryKey machineData = Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.HKLU_UninstallLocalMachineMinoZoPrint))
                {
                    SharedStorageUsername = Convert.ToString(machineData?.GetValue("SharedStorageUsername"));
                    SharedStoragePassword = Convert.ToString(machineData?.GetValue("SharedStoragePassword"));
                }
            }
            catch (Exception ex)
            {
                App.Logger.Log(LogLevels.ERROR, ex, "StorageViewModel.cs", "LoadStorageSettings");
            }
        }

        /// <summary>
        /// Saves the settings with the signing service, and the Shared folder's credentials in the
        /// registry; throws when the service refuses them
        /// </summary>
        public void SaveStorageSettings()
        {
            var storageSettings = _storageSettings ?? new StorageSettings();
            var option = storageSettings.StorageOptions?.FirstOrDefault() ?? new StorageOptions { StorageSettingId = storageSettings.StorageSettingId };
            option.StorageType = IsSharedStorage ? "Shared" : "Local";
            option.StoragePath = StoragePath;
            storageSettings.StorageOptions = new List<StorageOptions> { option };
            storageSettings.EnableDownload = EnableDownload;
            storageSettings.Frequency = Frequency;

            var response = App.RSignAPIHelper.SaveUserStorageSettings(App.RegistryService.GetUserEmail(), storageSettings, App.RegistryService.GetEncryptedToken());
            if (response?.StorageSettings == null)
            {
                throw new Exception("Storage settings are not saved: " + response?.Message);
            }
            _storageSettings = response.StorageSettings;

            if (IsSharedStorage)
            {
                App.RegistryService.SaveSharedStorageUsernameSetting(SharedStorageUsername);
                App.RegistryService.SaveSharedStoragePasswordSetting(SharedStoragePassword);
            }
        }
    }
}
