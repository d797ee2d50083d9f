using BradeLix.PInvokeRestAPI.Models.RCS;
using ObteTia.Helpers;
using ObteTia.Models;
using ObteTia.Models.Enum;
using ObteTia.PInvokeRestAPI.Models.RCS;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ObteTia.ViewModels
{
    /// <summary>
    /// The login page: signs the user in and stores the token, or sends the forgot-password mail.
    /// </summary>
    public class Login : BaseViewModel
    {
        /// <summary>
        /// Called on the UI thread once the token is stored and the user info is read
        /// </summary>
        public Action<UserInfoResponse> SignInSuccess;

        private Visibility _faSpinner = Visibility.Collapsed;
        private string _username;
        private string _password;
        private string _passwordText;
        private string _errorMessage;
        private string _email;
        private Visibility _loginVisibility = Visibility.Visible;
        private Visibility _forgotPasswordVisibility = Visibility.Collapsed;

        /// <summary>
        /// The spinner shown while signing in
        /// </summary>
        public Visibility FaSpinner
        {
            get => _faSpinner;
            set
            {
                _faSpinner = value;
                OnPropertyChanged("FaSpinner");
            }
        }

        /// <summary>
        /// The user name typed on the page
        /// </summary>
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        /// <summary>
        /// The real password, set by the view from the password box
        /// </summary>
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// The text the password box shows
        /// </summary>
        public string PasswordText
        {
            get => _passwordText;
            set
            {
                _passwordText = value;
                OnPropertyChanged("PasswordText");
            }
        }

        /// <summary>
        /// The refusal or answer shown on the page
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// The e-mail the forgot-password mail goes to
        /// </summary>
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Visible in the "login" mode
        /// </summary>
        public Visibility LoginVisibility
        {
            get => _loginVisibility;
            set
            {
                _loginVisibility = value;
                OnPropertyChanged("LoginVisibility");
            }
        }

        /// <summary>
        /// Visible in the "forgotpassword" mode
        /// </summary>
        public Visibility ForgotPasswordVisibility
        {
            get => _forgotPasswordVisibility;
            set
            {
                _forgotPasswordVisibility = value;
                OnPropertyChanged("ForgotPasswordVisibility");
            }
        }

        /// <summary>
        /// Signs in with Username and Password
        /// </summary>
        public DelegateCommand<string> SignInCommand => new DelegateCommand<string>(SignInFunc);

        /// <summary>
        /// Sends the forgot-password mail to Email
        /// </summary>
        public DelegateCommand<string> ForgotPasswordCommand => new DelegateCommand<string>(ForgotPasswordFunc);

        /// <summary>
        /// Switches the page to the mode given as parameter
        /// </summary>
        public DelegateCommand<string> ShowLoginCommand => new DelegateCommand<string>(ShowLogin);

        /// <summary>
        /// Shows the sign-in panel ("login") or the forgot-password panel ("forgotpassword")
        /// </summary>
        public void ShowLogin(string mode)
        {
            ErrorMessage = String.Empty;
            if (mode == "forgotpassword")
            {
                Email = Username;
                LoginVisibility = Visibility.Collapsed;
                ForgotPasswordVisibility = Visibility.Visible;
            }
            else
            {
                LoginVisibility = Visibility.Visible;
                ForgotPasswordVisibility = Visibility.Collapsed;
            }
        }

        private void SignInFunc(string value)
        {
            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrEmpty(Password))
            {
                ErrorMessage = "Enter your user name and password.";
                return;
            }
            ErrorMessage = String.Empty;
            FaSpinner = Visibility.Visible;
            string username = Username.Trim();
            string password = Password;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The token is stored before SignInSuccess, which writes it to RAppConfig.json.
                    var login = App.RCSApiHelper.AuthenticateUser(username, password);
                    App.RegistryService.SetEncryptedToken(login.access_token);
                    var response = App.RCSApiHelper.GetUserInfo("bearer", login.access_token);
                    if (response != null && response.StatusCode == 200)
                    {
                        App.User = new UserInfo { UserName = username, UserEmail = response.ResultContent?.Email, AccessToken = login.access_token.ConvertToSecureString(), TokenExpiresIn = TimeSpan.FromSeconds(login.expires_in) };
                        Application.Current.Dispatcher.Invoke(() => SignInSuccess?.Invoke(response));
                    }
                    else
                    {
                        App.RegistryService.RemoveEncryptedToken();
                        ErrorMessage = "User is not authenticated";
                        FaSpinner = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    App.Logger.Log(LogLevels.ERROR, ex, "Login.cs", "SignInFunc");
                    ErrorMessage = ex.Message;
                    FaSpinner = Visibility.Collapsed;
                }
            });
        }

        private void ForgotPasswordFunc(string value)
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                ErrorMessage = "Enter your e-mail address.";
                return;
            }
            string email = Email.Trim();
            FaSpinner = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    RestResponseMessage response = App.RCSApiHelper.ForgotPassword(email, (int)App.RegistryService.SelectedServer);
                    ErrorMessage = response?.Message?.FirstOrDefault()?.Message ?? response?.StatusText;
                }
                catch (Exception ex)
                {
                    App.Logger.Log(LogLevels.ERROR, ex, "Login.cs", "ForgotPasswordFunc");
                    ErrorMessage = ex.Message;
                }
                FaSpinner = Visibility.Collapsed;
            });
        }
    }
}
