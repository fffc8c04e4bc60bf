using System.Collections.ObjectModel;
using BradeLia.ViewModels;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// What the sign-in dialog binds to: the user name and password, the users signed in before,
    /// and the service address to sign in at (the client's default, the last one used, or a custom
    /// one).
    /// </summary>
    public abstract class ILoginDataModel : IViewModel
    {
        public string UserName { get => Get<string>(); set => SetNotify(value); }

        public string Password { get => Get<string>(); set => SetNotify(value); }

        public string CustomApiUrl { get => Get<string>(); set => SetNotify(value, nameof(UrlOverride)); }

        public bool UseCustomApiUrl { get => Get<bool>(); set => SetNotify(value, nameof(UrlOverride)); }

        /// <summary> The address picked from the known ones. </summary>
        public string SelectedOverride { get => Get<string>(); set => SetNotify(value, nameof(UrlOverride)); }

        /// <summary> The address to sign in at: the custom one when it is used, else the one picked. </summary>
        public string UrlOverride => UseCustomApiUrl && !string.IsNullOrWhiteSpace(CustomApiUrl) ? CustomApiUrl : SelectedOverride;

        /// <summary> True in a debug build, where the custom address choice is kept between sign-ins. </summary>
        public bool RunningInDebug
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        public abstract ObservableCollection<string> LoginHistory { get; }

        public abstract bool Authenticate();

        public abstract void DeAuthenticate();
    }
}
