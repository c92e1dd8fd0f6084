// Stand-in for Google Sign-In for Unity (namespace Google): signs in only the local account named by
// the environment variable SENIA_GOOGLE_ACCOUNT; with none set, the sign-in task ends canceled.
using System;
using System.Threading;
using UnityEngine;

namespace Google
{
    public enum GoogleSignInStatusCode { Canceled }

    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestIdToken;
        public bool UseGameSignIn;
    }

    public class GoogleSignInUser
    {
        internal string m_account;
        public string IdToken { get; internal set; }
    }

    public class GoogleSignIn
    {
        const string AccountVariable = "SENIA_GOOGLE_ACCOUNT";
        static GoogleSignIn s_default;
        GoogleSignInUser m_user;

        static GoogleSignIn() { Host.Resetting += () => s_default = null; }

        public class SignInException : Exception
        {
            public SignInException(GoogleSignInStatusCode status, string message) : base(message) { Status = status; }
            public GoogleSignInStatusCode Status { get; private set; }
        }

        public static GoogleSignInConfiguration Configuration { get; set; }

        public static GoogleSignIn DefaultInstance { get { return s_default ?? (s_default = new GoogleSignIn()); } }

        public MainThreadTask<GoogleSignInUser> SignIn() { return SignInLocalAccount(); }

        public MainThreadTask<GoogleSignInUser> SignInSilently() { return SignInLocalAccount(); }

        public void SignOut() { m_user = null; }

        MainThreadTask<GoogleSignInUser> SignInLocalAccount()
        {
            string account = Environment.GetEnvironmentVariable(AccountVariable);
            if (string.IsNullOrEmpty(account))
            {
                Debug.Log("GoogleSignIn: no local account (" + AccountVariable + " is not set), sign-in canceled");
                return new MainThreadTask<GoogleSignInUser>(new CancellationToken(true));
            }
            // The id token is a random 32-digit hex string that only AccountOfToken recognises,
            // unlike Google Sign-In, whose IdToken is a signed OpenID Connect JWT issued by
            // Google.
            m_user = new GoogleSignInUser { m_account = account, IdToken = Guid.NewGuid().ToString("N") };
            var user = m_user;
            return new MainThreadTask<GoogleSignInUser>(() => user);
        }

        /// <summary>The account whose current sign-in issued this id token, or null (read by the Firebase Auth stand-in).</summary>
        internal static string AccountOfToken(string idToken)
        {
            var user = s_default == null ? null : s_default.m_user;
            return user != null && idToken != null && user.IdToken == idToken ? user.m_account : null;
        }
    }
}
