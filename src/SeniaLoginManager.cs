/*
 * Signs a player in with Google, exchanges the Google ID token for a Firebase credential, then
 * stores and reads the player's JSON save under users/<UserId> in the Firebase database; it also
 * calls HTTP endpoints for user info and rankings. A single MonoBehaviour instance persists across
 * scenes. Login runs LoginFirebaseWithGoogle or CheckGoogleIsLogin, then
 * OnGoogleAuthenticationFinished, InitFirebaseAndLogin, InitializeFirebaseAuth with
 * LoginFirebaseWithGoogle_1, InitializeFirebaseDatabase, and finally OnLoginResult. One pending
 * login callback and one pending save callback are held in fields, each raced by a 30-second
 * timeout coroutine, and async continuations run on the Unity main thread through
 * mainThreadScheduler.
 */
using Facebook.Unity;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using Google;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

using MovementEffects;

public class SeniaLoginManager : MonoBehaviour
{
    /// <summary>
    /// {0} is filled with the user id by StartCheckDateChange.
    /// </summary>
    const string API_CHECKDDATECHANGE = "https://functions.example/prodCheckDateChange?userId={0}";
    const string API_UPDATE_USER_INFO = "https://functions.example/prodUpdateUserInfo";
    /// <summary>
    /// {0} is the user id, {1} is "desc" or "asc", and {2} is the day offset, all filled by
    /// StartGetRankingData.
    /// </summary>
    const string API_GETRANKING = "https://functions.example/prodGetRanking?userId={0}&order={1}&dayOffset={2}";
    /// <summary>
    /// PlayerPrefs key holding the UTC tick count of the last successful SaveData, as a string;
    /// GetLastSaveTime parses it back.
    /// </summary>
    public const string KEY_LAST_SAVE_TIME = "senia_last_save_time";

    #region Variable

    /// <summary>
    /// Cleared at the start of each login attempt and on Logout, and set true only in
    /// InitializeFirebaseDatabase after Firebase sign-in succeeds.
    /// </summary>
    public bool IsLogined { get; private set; }
    private static SeniaLoginManager m_instance;
    /// <summary>
    /// Lazily creates a GameObject carrying this component when none is registered; AddComponent
    /// runs Awake, which sets m_instance and marks the object persistent.
    /// </summary>
    public static SeniaLoginManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject("SeniaLoginManager").AddComponent<SeniaLoginManager>();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Handle of the 30-second login timeout; OnLoginResult kills it so the timeout cannot report
    /// after a real result.
    /// </summary>
    private CoroutineHandle coroutineStartWaitTimeout_1;
    /// <summary>
    /// Handle of the 30-second save timeout, killed by OnSaveResult.
    /// </summary>
    private CoroutineHandle coroutineStartWaitTimeout_2;
    /// <summary>
    /// Only one login callback is pending at a time; a new attempt overwrites it, and OnLoginResult
    /// clears it after one call, so only the first of result or timeout reaches the caller.
    /// </summary>
    private Action<bool, string, ReturnCode> onLoginResultCallback;
    private Action<bool, string> onSaveResultCallback;
    /// <summary>
    /// Captured in Awake on the main thread; every ContinueWith in this class passes it so
    /// continuations can use Unity APIs such as PlayerPrefs.
    /// </summary>
    private TaskScheduler mainThreadScheduler;

    #region Google Play Games
    const string WEB_CLIENT_ID = "YOUR_WEB_CLIENT_ID";
    private string currentGoogleToken;
    /// <summary>
    /// Ensures InitGoogleSignIn writes the GoogleSignIn configuration only once per instance.
    /// </summary>
    private bool isGoogleIsInitialized;
    #endregion

    #region Firebase & Database
    /// <summary>
    /// PlayerPrefs key set to 1 after a successful Firebase sign-in; its presence enables silent
    /// sign-in in CheckGoogleIsLogin, and Logout deletes it.
    /// </summary>
    const string KEY_AUTO_LOGIN = "senia_enable_auto_login";
    const string FIREBASE_DATABASE_URL = "https://database.example/";

    private FirebaseAuth auth;
    private FirebaseUser user;
    private DatabaseReference userDatabaseRef;
    private DatabaseReference lastLoadTimeDatabaseRef;
    /// <summary>
    /// Stays UnavailableOther until InitFirebaseAndLogin checks the dependencies.
    /// </summary>
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    #endregion

    #region API
    /// <summary>
    /// Reported with the success flag and message to the login callback.
    /// </summary>
    public enum ReturnCode
    {
        Success, //完成
        User_Cancel, //取消
        Timeout, //連線逾時
        Facebook_Error, //FB連線失敗
        Google_Error, //Google連線失敗
        Firebase_Error, //Firebase連線失敗
    }
    #endregion

    #region Class
    /// <summary>
    /// Passed to the CheckDateChange callback; timestamp holds GGManager.GetTimeStamp(true) as a
    /// string.
    /// </summary>
    public class CheckDateChangeData
    {
        public bool isChange;
        public string timestamp;
    }

    /// <summary>
    /// Deserialized instead of RankingData when the ranking response has a top-level "block"
    /// property.
    /// </summary>
    public class Block
    {
        public string block;
    }

    public class RankingData
    {
        public string rankGroup;
        public List<RankingUserData> list;
    }

    /// <summary>
    /// Used both as an entry in RankingData.list and as the JSON body of UpdateUserInfo, which
    /// JsonUtility builds from these public fields.
    /// </summary>
    public class RankingUserData
    {
        public string userId;
        public string name;
        public string flagId;
        public int power;
        public int score;
        public bool cheater;
        public string playerId;
        public int violet;
        public int lv;
    }
    #endregion

    #endregion

    #region Collback	
    /// <summary>
    /// A duplicate instance destroys its own GameObject, and the first instance survives scene
    /// loads and registers itself as m_instance.
    /// </summary>
    void Awake()
    {
        // Done before the duplicate check so the scheduler is captured while Awake is on the main
        // thread.
        mainThreadScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        if (m_instance != null && m_instance != this)
        {
            Debug.LogWarning("SeniaLoginManager has been instantiated.");
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            m_instance = this;
            this.gameObject.name = "SeniaLoginManager";
        }
    }

    void Start()
    {
        FB.Init(OnFBInitComplete);
    }

    private void OnFBInitComplete()
    {
        string logMessage = string.Format(
				"OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
				FB.IsLoggedIn,
				FB.IsInitialized);
        Debug.Log(logMessage);

        // ActivateApp is called only when Facebook initialization succeeded.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }
    #endregion

    #region Public
    #region Login API

    #region Google
    /// <summary>
    /// Resets login state, stores the callback, starts the timeout, then begins the interactive
    /// Google sign-in whose result continues on the main thread.
    /// </summary>
    public void LoginFirebaseWithGoogle(Action<bool, string, ReturnCode> result)
    {
        IsLogined = false;
        currentGoogleToken = null;
        onLoginResultCallback = result;
        // Started before sign-in so a chain that stalls at any step ends with ReturnCode.Timeout
        // after 30 seconds.
        coroutineStartWaitTimeout_1 = Timing.RunCoroutine(StartWaitTimeout_1());

        InitGoogleSignIn();
        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnGoogleAuthenticationFinished, mainThreadScheduler);
    }

    /// <summary>
    /// Silent sign-in runs only when auto-login was enabled by an earlier success; no callback or
    /// timeout is set, so its outcome is only logged, and a failure logs the missing-callback
    /// warning.
    /// </summary>
    public void CheckGoogleIsLogin()
    {
        if (PlayerPrefs.HasKey(KEY_AUTO_LOGIN))
        {
            Debug.Log("CheckGoogleIsLogin");
            IsLogined = false;
            currentGoogleToken = null;
            onLoginResultCallback = null;

            InitGoogleSignIn();
            GoogleSignIn.DefaultInstance.SignInSilently().ContinueWith(OnGoogleAuthenticationFinished, mainThreadScheduler);
        }
    }
    /// <summary>
    /// Reports Timeout unless OnLoginResult kills this coroutine first.
    /// </summary>
    private IEnumerator<float> StartWaitTimeout_1()
    {
        yield return Timing.WaitForSeconds(30f);
        OnLoginResult(false, "Timeout", ReturnCode.Timeout);
    }
    /// <summary>
    /// Reports a save Timeout unless OnSaveResult kills this coroutine first.
    /// </summary>
    private IEnumerator<float> StartWaitTimeout_2()
    {
        yield return Timing.WaitForSeconds(30f);
        OnSaveResult(false, "Timeout");
    }
    #endregion

    #region Logout
    /// <summary>
    /// Does nothing unless logged in; signs out of Firebase and Google and removes the auto-login
    /// key so the next CheckGoogleIsLogin skips silent sign-in.
    /// </summary>
    public void Logout()
    {
        if (IsLogined)
        {
            IsLogined = false;

            if (auth != null)
            {
                auth.SignOut();
            }
            GoogleSignIn.DefaultInstance.SignOut();
            PlayerPrefs.DeleteKey(KEY_AUTO_LOGIN);
        }
    }
    #endregion

    #region CheckDateChange
    public void CheckDateChange(string userId, Action<bool, CheckDateChangeData> callback = null)
    {
        Timing.RunCoroutine(StartCheckDateChange(userId, callback));
    }
    /// <summary>
    /// The URL is only built and logged; the callback gets true with data from GGManager.isNewDay
    /// and GGManager.GetTimeStamp(true).
    /// </summary>
    private IEnumerator<float> StartCheckDateChange(string userId, Action<bool, CheckDateChangeData> callback)
    {
        string url = string.Format(API_CHECKDDATECHANGE, userId);

        GGManager.Log("SeniaLoginManager StartCheckDateChange url:" + url);

        if (!callback.IsNullOrDestroyed())
        {
            callback(true, new CheckDateChangeData
            {
                isChange = GGManager.isNewDay(),
                timestamp = GGManager.GetTimeStamp(true).ToString()
            });
        }
        yield break;
    }

    #endregion

    #region UpdateUserInfo
    /// <summary>
    /// POSTs the user data as JSON; the callback receives true with the raw response text, or false
    /// with null on network or HTTP error.
    /// </summary>
    public void UpdateUserInfo(RankingUserData p_RankingUserData, Action<bool, string> callback = null)
    {
        Timing.RunCoroutine(StartUpdateUserInfo(p_RankingUserData, callback));
    }

    private IEnumerator<float> StartUpdateUserInfo(RankingUserData p_RankingUserData, Action<bool, string> callback = null)
    {
        string url = API_UPDATE_USER_INFO;

        GGManager.Log("SeniaLoginManager StartUpdateUserInfo url:" + url);

        UnityWebRequest www = new UnityWebRequest(url, "POST");
        string jsonString = JsonUtility.ToJson(p_RankingUserData);
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonString);
        Debug.Log(jsonString.ToString());
        www.uploadHandler = new UploadHandlerRaw(bodyRaw);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("Content-Type", "application/json");

        // Yields until the request completes without blocking the frame.
        yield return Timing.WaitUntilDone(www.SendWebRequest());

        // The response is examined only when the callback passes IsNullOrDestroyed.
        if (!callback.IsNullOrDestroyed())
        {
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogErrorFormat("isNetworkError={0}, isHttpError={1}", www.isNetworkError, www.isHttpError);
                callback(false, null);
            }
            else
            {
                try
                {
                    var result = www.downloadHandler.text;
                    callback(true, result);
                }
                catch
                {
                    Debug.LogError("parse failed");
                    callback(false, null);
                }
            }
        }
    }
    #endregion

    #region GetRankingData
    /// <summary>
    /// A null userId falls back to SeniaPlayerData.instance.RankUid; timeout is in seconds and goes
    /// to UnityWebRequest.timeout.
    /// </summary>
    public void GetRankingData(string userId, bool order = false, int dayOffset = 0, int timeout = 30, Action<bool, RankingData, Block> callback = null)
    {
        userId = userId ?? SeniaPlayerData.instance.RankUid;
        Timing.RunCoroutine(StartGetRankingData(userId, order, dayOffset, timeout, callback));
    }
    private IEnumerator<float> StartGetRankingData(string userId, bool order, int dayOffset, int timeout, Action<bool, RankingData, Block> callback)
    {
        // For example, userId "u1", order true and dayOffset -1 give
        // userId=u1&order=asc&dayOffset=-1; order false gives "desc".
        string getOrder = order == false ? "desc" : "asc";
        string url = string.Format(API_GETRANKING, userId, getOrder, dayOffset);

        GGManager.Log("SeniaLoginManager StartGetRankingData url:" + url);

        UnityWebRequest www = UnityWebRequest.Get(url);
        www.timeout = timeout;
        yield return Timing.WaitUntilDone(www.SendWebRequest());

        if (!callback.IsNullOrDestroyed())
        {
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogErrorFormat("isNetworkError={0}, isHttpError={1}", www.isNetworkError, www.isHttpError);
                callback(false, null, null);
            }
            else
            {
                // Any parse or deserialization exception reports false with both results null.
                try
                {
                    // The response is treated as a Block if its top-level object has a "block"
                    // property.
                    if (JObject.Parse(www.downloadHandler.text).Property("block") != null)
                    {
                        // On success exactly one of the ranking and block arguments is non-null.
                        var result = JsonConvert.DeserializeObject<Block>(www.downloadHandler.text);
                        callback(true, null, result);
                    }
                    else
                    {
                        var result = JsonConvert.DeserializeObject<RankingData>(www.downloadHandler.text);
                        callback(true, result, null);
                    }
                }
                catch
                {
                    Debug.LogError("parse failed");
                    callback(false, null, null);
                }
            }
        }
    }
    #endregion

    #region Database

    /// <summary>
    /// Overwrites any pending save callback, starts the save timeout, and replaces the node
    /// users/&lt;UserId&gt; with the given raw JSON; userDatabaseRef exists only after a successful
    /// login.
    /// </summary>
    public void SaveData(string jsonData, Action<bool, string> result = null)
    {
        onSaveResultCallback = result;
        coroutineStartWaitTimeout_2 = Timing.RunCoroutine(StartWaitTimeout_2());

        userDatabaseRef.SetRawJsonValueAsync(jsonData)
            .ContinueWith(task =>
            {
                if (!task.IsFaulted && !task.IsCanceled)
                {
                    // The same tick string is stored for GetLastSaveTime and returned as the
                    // message; for example 638000000000000000 parses back to a UTC DateTime.
                    string tickString = DateTime.UtcNow.Ticks.ToString();
                    PlayerPrefs.SetString(KEY_LAST_SAVE_TIME, tickString);
                    OnSaveResult(true, tickString);
                }
                else
                {
                    OnSaveResult(false, null);
                }
            }, mainThreadScheduler);
    }

    /// <summary>
    /// Writes the tick under users/&lt;UserId&gt;/LastLoadTime with no timeout; result is invoked
    /// directly and must be non-null.
    /// </summary>
    public void SaveLastLoadTime(long tick, Action<bool> result)
    {
        lastLoadTimeDatabaseRef.SetValueAsync(tick)
            .ContinueWith(task =>
            {
                // Only a write that neither faulted nor was canceled reports true.
                if (!task.IsFaulted && !task.IsCanceled)
                {
                    result(true);
                }
                else
                {
                    result(false);
                }
            }, mainThreadScheduler);
    }

    /// <summary>
    /// Reads users/&lt;UserId&gt;: an existing node gives true with its raw JSON, a missing node
    /// gives false with null, and a failed read gives false with the task's ToString text.
    /// </summary>
    public void LoadData(Action<bool, string> result)
    {
        userDatabaseRef.GetValueAsync().ContinueWith(task =>
        {
            // A faulted or canceled task goes to the else branch without reading task.Result.
            if (!task.IsFaulted && !task.IsCanceled)
            {
                DataSnapshot snapshot = task.Result;
                if (snapshot.Exists)
                {
                    result(true, snapshot.GetRawJsonValue());
                }
                else
                {
                    result(false, null);
                }
            }
            else
            {
                result(false, task.ToString());
            }
        }, mainThreadScheduler);
    }

    /// <summary>
    /// A missing key or non-numeric value fails TryParse and returns default(DateTime),
    /// DateTime.MinValue.
    /// </summary>
    public static DateTime GetLastSaveTime()
    {
        long saveTick;
        if (long.TryParse(PlayerPrefs.GetString(KEY_LAST_SAVE_TIME), out saveTick))
        {
            return new DateTime(saveTick, DateTimeKind.Utc);
        }
        return default(DateTime);
    }
    #endregion
    #endregion
    #endregion

    #region Private
    /// <summary>
    /// Kills the login timeout first, then logs and invokes the callback once; a later result, such
    /// as a timeout, only logs the missing-callback warning.
    /// </summary>
    private void OnLoginResult(bool isSuccess, string msg, ReturnCode returnCode)
    {
        Timing.KillCoroutines(coroutineStartWaitTimeout_1);

        if (isSuccess)
        {
            Debug.Log(msg);
        }
        else
        {
            Debug.LogError(msg);
        }

        if (onLoginResultCallback.IsNullOrDestroyed())
        {
            Debug.LogWarning("OnLoginResult: 沒有註冊onLoginResultCallback");
        }
        else
        {
            onLoginResultCallback(isSuccess, msg, returnCode);
            onLoginResultCallback = null;
        }
    }

    /// <summary>
    /// Same once-only rule as OnLoginResult for the save callback, without logging.
    /// </summary>
    private void OnSaveResult(bool isSuccess, string msg)
    {
        Timing.KillCoroutines(coroutineStartWaitTimeout_2);

        if (!onSaveResultCallback.IsNullOrDestroyed())
        {
            onSaveResultCallback(isSuccess, msg);
            onSaveResultCallback = null;
        }
    }

    #region Google login
    /// <summary>
    /// Requests an ID token, which LoginFirebaseWithGoogle_1 needs to build the Firebase
    /// credential, and disables game sign-in.
    /// </summary>
    private void InitGoogleSignIn()
    {
        if (!isGoogleIsInitialized)
        {
            isGoogleIsInitialized = true;
            GoogleSignIn.Configuration = new GoogleSignInConfiguration
            {
                WebClientId = WEB_CLIENT_ID,
                RequestIdToken = true
            };
            GoogleSignIn.Configuration.UseGameSignIn = false;
            GoogleSignIn.Configuration.RequestIdToken = true;
        }
    }

    /// <summary>
    /// Cancellation maps to User_Cancel and a fault to Google_Error; on success the ID token is
    /// kept and the Firebase step starts.
    /// </summary>
    private void OnGoogleAuthenticationFinished(Task<GoogleSignInUser> task)
    {
        if (task.IsCanceled)
        {
            OnLoginResult(false, "OnGoogleAuthenticationFinished: Canceled", ReturnCode.User_Cancel);
        }
        else if (task.IsFaulted)
        {
            using (IEnumerator<Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
            {
                string errorMsg = null;
                // The first inner exception is cast to SignInException to include its status; with
                // no inner exceptions the whole exception text is used.
                if (enumerator.MoveNext())
                {
                    GoogleSignIn.SignInException error = (GoogleSignIn.SignInException)enumerator.Current;
                    errorMsg = "OnGoogleAuthenticationFinished: " + error.Status + " " + error.Message;
                }
                else
                {
                    errorMsg = "OnGoogleAuthenticationFinished: Exception=" + task.Exception;
                }
                OnLoginResult(false, errorMsg, ReturnCode.Google_Error);
            }
        }
        else
        {
            currentGoogleToken = task.Result.IdToken;
            InitFirebaseAndLogin();
        }
    }
    #endregion

    #region Firebase login
    /// <summary>
    /// Checks Firebase dependencies and, when unavailable, tries FixDependenciesAsync and checks
    /// again; auth is always initialized before sign-in because LoginFirebaseWithGoogle_1 uses it.
    /// </summary>
    private void InitFirebaseAndLogin()
    {
        dependencyStatus = FirebaseApp.CheckDependencies();
        Debug.Log("InitFirebaseAndLogin: dependencyStatus=" + dependencyStatus);
        if (dependencyStatus != DependencyStatus.Available)
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                if (!task.IsFaulted && !task.IsCanceled)
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebaseAuth();
                        LoginFirebaseWithGoogle_1();
                    }
                    else
                    {
                        OnLoginResult(false, "Could not resolve all Firebase dependencies: " + dependencyStatus, ReturnCode.Firebase_Error);
                    }
                }
                else
                {
                    OnLoginResult(false, string.Format("FixDependenciesAsync failed: IsCanceled={0}, IsFaulted={1}, Exception={2}", task.IsCanceled, task.IsFaulted, task.Exception), ReturnCode.Firebase_Error);
                }

            }, mainThreadScheduler);
        }
        else
        {
            InitializeFirebaseAuth();
            LoginFirebaseWithGoogle_1();
        }
    }

    // Handle initialization of the necessary firebase modules:
    private void InitializeFirebaseAuth()
    {
        // The first call subscribes the handler; later calls unsubscribe, dispose the old object,
        // fetch DefaultInstance again and resubscribe, so one subscription stays attached.
        if (auth == null)
        {
            auth = FirebaseAuth.DefaultInstance;
            auth.StateChanged += OnFirebaseAuthStateChanged;
        }
        else
        {
            Debug.LogWarning("re InitializeFirebaseAuth");
            auth.StateChanged -= OnFirebaseAuthStateChanged;
            auth.Dispose();

            auth = FirebaseAuth.DefaultInstance;
            auth.StateChanged += OnFirebaseAuthStateChanged;
        }
        // Called by hand so the cached user matches auth.CurrentUser without waiting for an event.
        OnFirebaseAuthStateChanged(this, null);
    }

    /// <summary>
    /// Reads the user field kept by OnFirebaseAuthStateChanged; the editor database URL is set to
    /// the constant, then replaced by the app options URL when one is present.
    /// </summary>
    private void InitializeFirebaseDatabase()
    {
        Debug.Log("InitializeFirebaseDatabase: user.UserId=" + user.UserId);
        FirebaseApp app = FirebaseApp.DefaultInstance;
        app.SetEditorDatabaseUrl(FIREBASE_DATABASE_URL);
        if (app.Options.DatabaseUrl != null) app.SetEditorDatabaseUrl(app.Options.DatabaseUrl);

        userDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(user.UserId);
        lastLoadTimeDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(user.UserId).Child("LastLoadTime");
        IsLogined = true;
    }

    /// <summary>
    /// Detaches the auth handler so a destroyed component is not called back.
    /// </summary>
    void OnDestroy()
    {
        if (auth != null)
        {
            auth.StateChanged -= OnFirebaseAuthStateChanged;
            auth = null;
        }
    }

    /// <summary>
    /// Acts only when auth.CurrentUser differs from the cached user: a non-null new user counts as
    /// a sign-in and writes its UserId to SeniaPlayerData.PlayerID; changing from a user to null
    /// logs the sign-out and clears the cache.
    /// </summary>
    void OnFirebaseAuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        if (auth.CurrentUser != user)
        {
            bool signedIn = user != auth.CurrentUser && auth.CurrentUser != null;
            if (!signedIn && user != null)
            {
                Debug.Log("Signed out " + user.UserId);
            }
            user = auth.CurrentUser;
            if (signedIn)
            {
                SeniaPlayerData.instance.PlayerID = user.UserId;

                DisplayFirebaseUserInfo(user);

                Debug.Log("  Anonymous: " + user.IsAnonymous);
                Debug.Log("  Email Verified: " + user.IsEmailVerified);

                foreach (IUserInfo userInfo in user.ProviderData)
                {
                    DisplayFirebaseUserInfo(userInfo);
                }
            }
        }
        else
        {
            Debug.LogWarning("OnFirebaseAuthStateChanged: repeat auth");
        }
    }

    void DisplayFirebaseUserInfo(IUserInfo userInfo)
    {
        Debug.Log(
            "\nDisplay Name: " + userInfo.DisplayName +
            "\nEmail: " + userInfo.Email +
            "\nProvider ID: " + userInfo.ProviderId +
            "\nUser ID: " + userInfo.UserId
        );
    }

    /// <summary>
    /// Builds the credential from the stored ID token with no access token; cancellation reports
    /// User_Cancel and a fault reports Firebase_Error.
    /// </summary>
    private void LoginFirebaseWithGoogle_1()
    {
        Firebase.Auth.Credential credential = GoogleAuthProvider.GetCredential(currentGoogleToken, null);
        auth.SignInWithCredentialAsync(credential).ContinueWith(task =>
        {
            if (task.IsCanceled)
            {
                OnLoginResult(false, "SignInWithCredentialAsync was canceled.", ReturnCode.User_Cancel);
                return;
            }
            if (task.IsFaulted)
            {
                OnLoginResult(false, "SignInWithCredentialAsync encountered an error: " + task.Exception, ReturnCode.Firebase_Error);
                return;
            }

            // Runs before the callback so IsLogined and the database references are ready when the
            // caller is told of success.
            InitializeFirebaseDatabase();

            Firebase.Auth.FirebaseUser newUser = task.Result;
            OnLoginResult(true, "Google signed in successfully: UserId=" + newUser.UserId, ReturnCode.Success);

            // Written only after a successful sign-in, enabling silent sign-in on a later
            // CheckGoogleIsLogin.
            PlayerPrefs.SetInt(KEY_AUTO_LOGIN, 1);
        }, mainThreadScheduler);
    }
    #endregion
    #endregion
}
