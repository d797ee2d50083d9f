/*
 * Holds the signed-in user's tokens, identity, accounts and most recent envelope. Listeners
 * subscribe through LastEnvelopeChanged, which fires when the envelope is replaced and also when
 * the current envelope's id changes.
 */
using ObteTia.Helpers;
using ObteTia.Models.Enum;
using ObteTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Security;

namespace ObteTia.Models
{
    public class UserInfo
    {
        private EnvelopeViewModel _lastEnvelope;
        private Account currentAccount;



        public SecureString AccessToken { get; set; }
        public SecureString RefreshToken { get; set; }
        public TimeSpan TokenExpiresIn { get; set; }

        public string UserName { get; set; }
        public string UserId { get; set; }


        public DateTime LastEnvelopeDateTime { get; set; }

        public delegate void ActionDelegate();
        public ActionDelegate LastEnvelopeChanged { get; set; }

        public EnvelopeViewModel LastEnvelope
        {
            get
            {
                return _lastEnvelope;
            }
            set
            {
                // Assigning the same instance does nothing. A different instance, or null, fires
                // LastEnvelopeChanged once.
                if (_lastEnvelope != value)
                {
                    _lastEnvelope = value;

                    if (_lastEnvelope != null)
                    {
                        // Hooking IdChanged makes id changes on this envelope fire
                        // LastEnvelopeChanged too. The assignment replaces any handler the
                        // envelope already had.
                        _lastEnvelope.IdChanged = (() =>
                        {
                            if (LastEnvelopeChanged != null)
                                LastEnvelopeChanged();
                        });
                    }

                    if (LastEnvelopeChanged != null)
                        LastEnvelopeChanged();
                }
            }
        }

        public List<Account> Accounts { get; set; }
        public Account CurrentAccount
        {
            get
            {
                return currentAccount;
            }
            set
            {
                // The trace reads the new account's fields before the account is stored, so the
                // value must not be null.
                App.Logger.Log(LogLevels.TRACE, string.Format("Set CurrentAccount: {0} {1} {2}", value.AccountIdGuid, value.AccountName, value.BaseUrl), "UserInfo.cs", "CurrentAccount");
                currentAccount = value;
            }
        }

        public string UserEmail { get; internal set; }

        public string LastEnvelopeDisplayString
        {
            get
            {
                // Returns empty when there is no last envelope. Otherwise it returns the shortened
                // id, the short date and the short time, separated by spaces.
                if (App.User.LastEnvelope == null)
                {
                    return "";
                }
                else {
                    return LastEnvelope.Id.ToString().ToTrunatedGuid() + " " + LastEnvelopeDateTime.ToShortDateString() + " " + LastEnvelopeDateTime.ToShortTimeString();
                }
            }
        }

        public UserInfo()
        {
            // The account list starts empty.
            this.Accounts = new List<Account>();
        }
    }
}
