using System.Reflection;

namespace BradeLia.Fab.Authentication
{
    /// <summary> What a signed-in application reports of itself: its version. </summary>
    public class LoginData
    {
        private LoginData(LoginApplication application)
        {
            Application = application;
            VersionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            ApplicationVersion = VersionNumber;
        }

        public LoginApplication Application { get; }

        /// <summary> The add-in's version, e.g. 1.0.0.0. </summary>
        public string VersionNumber { get; }

        /// <summary> The version shown to the user. </summary>
        public string ApplicationVersion { get; }

        /// <summary> The login data of application while a user is signed in; null otherwise. </summary>
        public static LoginData Instance(LoginApplication application)
            => BradeLiaFabRestClient.Instance.IsAuthenticated ? new LoginData(application) : null;
    }
}
