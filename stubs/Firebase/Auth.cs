// Stand-in for Firebase Authentication (Firebase.Auth): signs in with a Google credential only when
// it comes from the Google Sign-In stand-in's current sign-in; the user id is derived from the account.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Google;
using UnityEngine;

namespace Firebase.Auth
{
    public interface IUserInfo
    {
        string DisplayName { get; }
        string Email { get; }
        string ProviderId { get; }
        string UserId { get; }
    }

    public class Credential
    {
        internal string m_idToken;
    }

    public static class GoogleAuthProvider
    {
        /// <summary>
        /// The access token is dropped: the real provider builds its credential from both tokens,
        /// while this stub keeps only the id token, which SignInWithCredentialAsync looks up
        /// through GoogleSignIn.AccountOfToken.
        /// </summary>
        public static Credential GetCredential(string idToken, string accessToken) { return new Credential { m_idToken = idToken }; }
    }

    public class FirebaseUser : IUserInfo
    {
        sealed class ProviderInfo : IUserInfo
        {
            public string DisplayName { get; set; }
            public string Email { get; set; }
            public string ProviderId { get { return "google.com"; } }
            public string UserId { get; set; }
        }

        internal FirebaseUser(string account)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("firebase-user:" + account));
            // Firebase assigns the uid on its servers; here it is the first 28 hex digits of a
            // SHA-256 of the account string, so one account gets the same id in every run.
            UserId = Convert.ToHexString(hash).Substring(0, 28);
            DisplayName = account;
            Email = account.Contains("@") ? account : null;
            ProviderData = new IUserInfo[] { new ProviderInfo { DisplayName = account, Email = Email, UserId = Convert.ToHexString(hash).Substring(28, 21) } };
        }

        public string DisplayName { get; private set; }
        public string Email { get; private set; }
        public string ProviderId { get { return "firebase"; } }
        public string UserId { get; private set; }
        public bool IsAnonymous { get { return false; } }
        public bool IsEmailVerified { get { return Email != null; } }
        public IEnumerable<IUserInfo> ProviderData { get; private set; }
    }

    public class FirebaseAuth : IDisposable
    {
        static FirebaseAuth s_default;
        static FirebaseUser s_user;

        static FirebaseAuth() { Host.Resetting += () => { s_default = null; s_user = null; }; }

        public static FirebaseAuth DefaultInstance { get { return s_default ?? (s_default = new FirebaseAuth()); } }

        public event EventHandler StateChanged;

        public FirebaseUser CurrentUser { get { return s_user; } }

        public MainThreadTask<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            string account = credential == null ? null : GoogleSignIn.AccountOfToken(credential.m_idToken);
            if (account == null)
                return new MainThreadTask<FirebaseUser>(() => { throw new InvalidOperationException("The supplied auth credential is malformed or has expired."); });
            var user = s_user = new FirebaseUser(account);
            NextFrame.Run(RaiseStateChanged);
            return new MainThreadTask<FirebaseUser>(() => user);
        }

        public void SignOut()
        {
            if (s_user == null) return;
            s_user = null;
            NextFrame.Run(RaiseStateChanged);
        }

        void RaiseStateChanged() { if (StateChanged != null) StateChanged(this, EventArgs.Empty); }

        /// <summary>Drops this instance and its listeners; the signed-in user stays with the app.</summary>
        public void Dispose()
        {
            StateChanged = null;
            if (s_default == this) s_default = null;
        }
    }
}
