/*
 * Backs a login form with a saved history of user names and API URL choices. The constructor loads
 * LoginHistory settings from the folder of the REST client's token file, wraps the stored names in
 * an observable collection and restores the last choices. Each change to that collection writes
 * the current URL choices back and saves the XML. A successful login moves the user name to the
 * front.
 */
using BradeLia.Fab.Authentication;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace BradeLia.UI.Extensions
{
    public class LoginHistory : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public bool UseCustomApiUrl { get; set; }
        
        public List<string> History { get; set; } = new List<string>();

        public string CustomApiUrl { get; set; } = string.Empty;

        public string LastedUsedApiUrl { get; set; }
    }

    public class LoginDataModel : ILoginDataModel
    {
        SettingsXML<LoginHistory> _xmlLoginHistory;
        
        public override ObservableCollection<string> LoginHistory { get; }

        public LoginDataModel()
        {
            _xmlLoginHistory = new SettingsXML<LoginHistory>(BradeLiaFabRestClient.Instance.TokenFile.DirectoryName);
            LoginHistory = new ViewModelCollection<string>(_xmlLoginHistory.XMLSettings.History);
            LoginHistory.CollectionChanged += LoginHistory_CollectionChanged;

            // The history is kept most recent first, so this is the last user who authenticated;
            // an empty history gives null.
            UserName = LoginHistory.FirstOrDefault();
            CustomApiUrl = _xmlLoginHistory.XMLSettings.CustomApiUrl;

            // The custom URL flag is read from settings only in debug runs.
            if (RunningInDebug)
                UseCustomApiUrl = _xmlLoginHistory.XMLSettings.UseCustomApiUrl;

            // With no saved last URL the default wins even if the custom flag is on; otherwise the
            // custom URL is chosen when the flag is on, else the saved last URL.
            SelectedOverride = string.IsNullOrWhiteSpace(_xmlLoginHistory.XMLSettings.LastedUsedApiUrl)
                                ? BradeLiaFabRestClient.Instance.DefaultApiUrl
                                : UseCustomApiUrl ? CustomApiUrl : _xmlLoginHistory.XMLSettings.LastedUsedApiUrl;
        }

        private void LoginHistory_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _xmlLoginHistory.XMLSettings.UseCustomApiUrl = UseCustomApiUrl;
            _xmlLoginHistory.XMLSettings.CustomApiUrl = CustomApiUrl;
            _xmlLoginHistory.XMLSettings.LastedUsedApiUrl = SelectedOverride;
            _xmlLoginHistory.SerializeToXML();
        }

        public override bool Authenticate()
        {
            bool authenticated = BradeLiaFabRestClient.Instance.Authenticate(this.UserName, this.Password, this.UrlOverride);
            
            if (authenticated)
                saveAuthenticatedUserName();

            return authenticated;
        }

        public override void DeAuthenticate()
        {
            BradeLiaFabRestClient.Instance.DeAuthenticate();
        }

        private void saveAuthenticatedUserName()
        {
            if (LoginHistory == null)
                return;

            // A new name is inserted at index 0 and saved; a known name is moved to index 0, so
            // each name appears once.
            if (!LoginHistory.Contains(this.UserName))
            {
                LoginHistory.Insert(0, this.UserName);
                _xmlLoginHistory.SerializeToXML();
                return;
            }

            LoginHistory.Move(this.UserName, 0);
        }
    }
}
