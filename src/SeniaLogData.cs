/*
 * Takes a snapshot of app and player state when constructed, collects extra log lines, and
 * serializes itself to JSON. SendToServer starts a coroutine that wraps this JSON with the
 * player's ranking ID, posts it, and writes the outcome only to the Unity log. Values are copied
 * once at construction, so later player-data changes need a new instance.
 */
using UnityEngine;
using MovementEffects;
using Newtonsoft.Json;
using UnityEngine.Networking;
using System.Text;
using System;
using System.Collections.Generic;

/// <summary>
/// 課金情報。
/// </summary>
public class SeniaLogData {
    //--------------------------------------------------
    // 定数。
    //--------------------------------------------------
    /// <summary>
    /// 課金情報送信先。
    /// </summary>
    public const string API_LOG_PAYMENTINFO = "https://payment-log.example/prodSavePaymentInfo";

    //--------------------------------------------------
    // メンバー変数。
    //--------------------------------------------------
    /// <summary>
    /// アプリバージョン。
    /// </summary>
    public string AppVersion;
    /// <summary>
    /// ログ取得UTC時間。
    /// </summary>
    public long LogUtcTick;
    /// <summary>
    /// ジェニュイン。
    /// </summary>
    public bool IsGenuine;
    /// <summary>
    /// セーブファイルのバージョン。
    /// </summary>
    public int SaveFileVersion;
    /// <summary>
    /// プレイヤーID。
    /// </summary>
    public string PlayerID;
    /// <summary>
    /// チート判定。
    /// </summary>
    public bool IsCheater;
    /// <summary>
    /// 追加ログ。
    /// </summary>
    public List<string> ListAppendLog = new List<string>();

    //--------------------------------------------------
    // メンバーメソッド。
    //--------------------------------------------------
    public SeniaLogData()
    {
        // IsGenuine is false wherever the platform cannot check genuineness, because the && stops
        // before reading Application.genuine.
        SeniaPlayerData playerData = SeniaPlayerData.instance;
        //アプリバージョン。
        AppVersion = Application.version;
        //UTC時間。
        LogUtcTick = System.DateTime.UtcNow.Ticks;
        //ジェニュイン判定。
        IsGenuine = Application.genuineCheckAvailable && Application.genuine;
        //セーブファイルバージョン。
        SaveFileVersion = playerData.version;
        //プレイヤーID。
        PlayerID = playerData.PlayerID;
        //チート判定。
        IsCheater = playerData.IsCheater;
    }
    /// <summary>
    /// 追加ログ。
    /// </summary>
    /// <param name="log"></param>
    public void AppendLog(string log)
    {
        // Entries keep call order and become a JSON array; duplicates and null are stored as
        // given.
        ListAppendLog.Add(log);
    }
    /// <summary>
    /// JSON文字列化。
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Public instance fields become JSON properties; the constant URL is static, so it is left
        // out.
        return JsonConvert.SerializeObject(this);
    }
    /// <summary>
    /// サーバーへ送信。
    /// </summary>
    public void SendToServer()
    {
        // Returns at once; the upload continues over later frames and its result never reaches the
        // caller.
        Timing.RunCoroutine(StartSendLog());
    }
    /// <summary>
    /// ログ送信通信開始。
    /// </summary>
    /// <returns></returns>
    IEnumerator<float> StartSendLog()
    {
        //サーバー送信用データ。
        ServerLogData serverLogData = new ServerLogData();
        serverLogData.uid = SeniaPlayerData.GetRankingUniqueID();
        // The log is encoded twice: this object's JSON becomes a string value inside the outer
        // JSON, so the receiver must parse it again.
        serverLogData.log = JsonConvert.SerializeObject(this);
        //通信用アップロードハンドル。
        UnityWebRequest webRequest = new UnityWebRequest(API_LOG_PAYMENTINFO, "POST");
        webRequest.SetRequestHeader("Content-Type", "application/json");
        //送信ログ変換。
        byte[] log_byte = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(serverLogData));
        // No download handler is set, so the response body is not kept and only the status code is
        // logged.
        webRequest.uploadHandler = new UploadHandlerRaw(log_byte);
        //成功失敗というかレスポンスが来ないなら待機。
        yield return Timing.WaitUntilDone(webRequest.SendWebRequest());
        // An HTTP error status such as 500 also takes this branch, not only a failed connection.
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {
            Debug.Log(webRequest.error);
        }
        else
        {
            Debug.Log("log upload complete! " + webRequest.responseCode);
        }
        yield break;

    }
}
