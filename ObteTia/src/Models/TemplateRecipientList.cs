/*
 * Represents one recipient row of a template and raises change notices for the fields a view
 * edits. Setting RecipientTypeID drives the other fields. A prefill type fills in the current
 * user's name and email and turns prefill off, while any other type strips the prefill marker and
 * turns prefill back on. Order is clamped according to the type held at the moment Order is set.
 */
using ObteTia.Helpers;
using ObteTia.ViewModels;
using System;

namespace ObteTia.Models
{
    class TemplateRecipientList : BaseViewModel
    {
        private string _recipientNametype;
        private string _recipientEmail;
        private int? _order;
        private string _roletype;
        private string _actionStatus;
        private bool? _isRowEnable;
        private bool? _isPrefillEnabled;
        public int RowId { get; set; }
        public Guid ID { get; set; }
        public Guid RoleID { get; set; }
        public Guid TemplateID { get; set; }

        public string RecipientName
        {
            get { return _recipientNametype; }
            set 
            {
                _recipientNametype = value;
                OnPropertyChanged("RecipientName");
            }
        }

        public string RecipientEmail
        {
            get { return _recipientEmail; }
            set 
            {
                _recipientEmail = value;
                OnPropertyChanged("RecipientEmail");
            }
        }

        private Guid _recipientTypeID { get; set; }
        public Guid RecipientTypeID 
        {
            get { return _recipientTypeID; }
            set 
            {
                _recipientTypeID = value;
                OnPropertyChanged("RecipientTypeID");
                // The change notice for the type goes out before these follow-on assignments, and
                // each of those assignments raises its own notice.
                if (value == Constants.RecipientTypes.Prefill) //if it's Prefill, force to use current user info.
                {
                    IsPrefillEnabled = false;
                    // Marks the name with "(P)", so a user name "user" becomes "user(P)". The else
                    // branch removes the marker again.
                    RecipientName = App.RegistryService.GetUsername()+"(P)";
                    RecipientEmail = App.RegistryService.GetUserEmail();
                }
                else //since it might have set the (P) for prefill, remove it, and set the IsPrefillEnabled to true
                {
                    // Replace removes every "(P)" in the name, not only a trailing one. Null or
                    // empty names are left as they are.
                    RecipientName = !string.IsNullOrEmpty(RecipientName)? RecipientName.Replace("(P)", string.Empty): RecipientName;
                    IsPrefillEnabled = true;
                }
            }
        }

        public int? Order
        {
            get { return _order; }
            set 
            { 
                // Only signers are clamped: a signer's 0 or -2 becomes 1, other types keep their
                // value, and null stays null because a lifted comparison with null is false. Set
                // RecipientTypeID first, because changing the type later does not revisit Order.
                _order = value < 1 && RecipientTypeID == Constants.RecipientTypes.Signer? 1: value; //sets value to 1, if roletype is signer and order is less than 1
                OnPropertyChanged("Order"); 
            }
        }

        public string RoleType
        {
            get { return _roletype; }
            set 
            {
                _roletype = value;
                OnPropertyChanged("RoleType");
            }
        }

        public DateTime? CreatedDateTime { get; set; }

        public string RoleName { get; set; }
        public string ActionStatus
        {
            get { return _actionStatus; }
            set 
            {
                _actionStatus = value;
                OnPropertyChanged("ActionStatus");
            }
        }

        public bool? IsRowEnable
        {
            get { return _isRowEnable; }
            set 
            {
                _isRowEnable = value;
                OnPropertyChanged("IsRowEnable");
            }
        }

        public bool? IsPrefillEnabled
        {
            get { return _isPrefillEnabled; }
            set
            {
                _isPrefillEnabled = value;
                OnPropertyChanged("IsPrefillEnabled");
            }
        }
    }
}
