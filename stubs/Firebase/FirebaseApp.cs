// Stand-in for the Firebase core SDK (Firebase, Firebase.Unity.Editor, Firebase.Analytics): the app
// object with its options; dependencies are always available here.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class AppOptions
    {
        public Uri DatabaseUrl { get; set; }
    }

    public sealed class FirebaseApp
    {
        static FirebaseApp s_default;

        static FirebaseApp() { Host.Resetting += () => s_default = null; }

        public static FirebaseApp DefaultInstance { get { return s_default ?? (s_default = new FirebaseApp()); } }

        public AppOptions Options { get; } = new AppOptions();

        public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }

        public static MainThreadTask FixDependenciesAsync() { return new MainThreadTask(null); }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl) { SetEditorDatabaseUrl(app, new Uri(databaseUrl)); }

        public static void SetEditorDatabaseUrl(this FirebaseApp app, Uri databaseUrl) { app.Options.DatabaseUrl = databaseUrl; }
    }
}

namespace Firebase.Analytics
{
    /// <summary>An analytics event parameter; the game only declares arrays of them.</summary>
    public class Parameter { }
}
