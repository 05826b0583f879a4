/*
 * Runs the game's banner and interstitial ads from server-bound settings, and keeps a
 * server-synced clock that drives ad limits and alert dialogs. Start keeps one persistent
 * instance. Init waits for the server and the ad components, reads rates and counters, requests
 * the start interstitial, queues a time request, and then hands off to the endless IUpdate loop.
 * Each frame, Update works on the head of a request queue, counts down the banner-pause and
 * interstitial-delay timers, and re-rolls the banner on a timed interval. Interstitials are picked
 * by weighted random choice per trigger and shown by Update after a short delay.
 * ConfirmLimitAction caps how often they appear, using counters kept in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Security.Cryptography;

/// <summary>
/// Receives the "Close" message through OnRecieve, which closes any interstitial and runs the
/// pending callback.
/// </summary>
public class AdManager : MonoBehaviour,IRecieverMessage
{
    //時刻同期用URL
    private readonly string URL_TIME = "https://time-api.example/library/login_api/time.php";

    //初期状態で起動することが前提とした広告
    //admob,amoad,amoad_webview,noah,adstir,adstir_googleadx
    private readonly string[] bannerTypeNames = new string[] {
        "admob",
        "amoad",
        "amoad_webview",
        "noah",
        "adstir",
        "adstir_googleadx"
    };

    //必要時に動的に作られた広告コンポーネントで呼び出せばいい
    //admob,amoad,amoad_webview,chartboost,chartboost_video,adstir,adstir_video,adstir_googleadx
    private readonly string[] interTypeNames = new string[] {
        "admob",
        "amoad",
        "amoad_webview",
        "chartboost",
        "chartboost_video",
        "adstir",
        "adstir_video",
        "adstir_googleadx"
    };

    /// <summary>
    /// This is a value type, so RetryRequest can replace www on its own copy without touching the
    /// entry that was already removed and disposed.
    /// </summary>
    public struct RequestData
    {
        public WWW www;
        /// <summary>
        /// Invoked by ProcessRequest with the response text and param, and only once the download
        /// finishes without error.
        /// </summary>
        public Action<string, Dictionary<string, string>> action;
        /// <summary>
        /// May be null. When set, it is logged, and it is handed to the action so the action can
        /// read values captured when the request was queued.
        /// </summary>
        public Dictionary<string, string> param;
    }
    //リクエストしたいだけキューに追加して連鎖させる仕様に変更
    //遅くてもいいのでキューに追加
    private List<RequestData> requestQueue = new List<RequestData>();

    /// <summary>
    /// Written by ShowInterstitial and read later, when Update fires the delayed show. A newer
    /// ShowInterstitial call before then changes the key that the show methods use.
    /// </summary>
    [NonSerialized]
    public string interstitial_type = "start_inter";

    /// <summary>
    /// Becomes true when the start interstitial's callback runs. That happens at once if the ad is
    /// skipped, or later through HideInterstitial.
    /// </summary>
    public bool isInited = false;

    /// <summary>
    /// The first instance created. Later instances destroy themselves in Start.
    /// </summary>
    public static AdManager ins = null;
    public static AdManager instance { get { return ins; } }

    /// <summary>
    /// Filled with the app root, the language directory and the platform folder name, in that
    /// order.
    /// </summary>
    private readonly string PATH_MASTER_TOTAL_PROD_INTER = "{0}/{1}/{2}/MasterTotalProdInter.csv";
    /// <summary>
    /// Passed as the callback of the total-production interstitial, so DelayInterCallback runs it
    /// when that ad is skipped or closed.
    /// </summary>
    public Action OnShowTotalProdInter = null;//広告消した時に受け取るコールバック

    /// <summary>
    /// Filled with the language file and a banner name, for example banner_rate_{lang}_admob.
    /// </summary>
    private readonly string BANNER_RATE_KEY = "banner_rate_{0}_{1}";
    /// <summary>
    /// Filled with the language file, the trigger key without "_inter" and a network name, for
    /// example inter_rate_{lang}_tap_chartboost.
    /// </summary>
    private readonly string INTER_RATE_KEY = "inter_rate_{0}_{1}_{2}";
    private readonly string BANNER_AD_SWITCHING_SECONDS_KEY = "banner_ad_switching_seconds";
    private readonly string AI_RANGE_KEY = "autoprod_interstitial_range";
    private readonly string AI_CNT_KEY = "autoprod_interstitial_cnt";
    private readonly string PAUSE_CNT_KEY = "pause_interstitial_cnt";
    public bool ableShowNoahBanner = true;
    private bool isShowBanner = true;
    /// <summary>
    /// Server time in seconds from the last sync.
    /// </summary>
    public long baseTime = 0;
    /// <summary>
    /// Current synced time in seconds. It is advanced by SyncTimer and reset on each time response.
    /// </summary>
    public long gameTime = 0;
    /// <summary>
    /// The realtimeSinceStartup value that gameTime was last aligned to.
    /// </summary>
    public float deviceTime = 0f;
    private int bannerAdSwitchingSeconds = 0;
    /// <summary>
    /// Starts at 1 while gameTime starts at 0, so the first banner roll waits until gameTime passes
    /// 1.
    /// </summary>
    private long oldBannerTime = 1;
    /// <summary>
    /// Index into bannerTypeNames of the banner currently up. -1 means none, and HideBanner then
    /// does nothing.
    /// </summary>
    private int oldShowBannerID = -1;
    private int nowShowBannerID = -1;
    /// <summary>
    /// Set while ShowBanner is hiding or showing. Overlapping rolls exit at once instead of racing.
    /// </summary>
    private bool isBannerChangeTransaction = false;
    //インタースティシャルディレイ
    private Action delayCallback = null;
    //インタースティシャルポーズのときはバナーを消さなければならない
    private float interDeactiveTimer = 0f;
    /// <summary>
    /// Holds the min/max pairs of the autoprod ranges. Pair i sits at 2i and 2i+1.
    /// </summary>
    private int[] autoProdRange = null;
    /// <summary>
    /// Per-range number of hits needed before an autoprod interstitial is shown.
    /// </summary>
    private int[] autoProdCntMAX = null;
    /// <summary>
    /// Per-range hit counters. They are reset to 0 when their range fires.
    /// </summary>
    private int[] autoProdCnt = null;
    private int pauseCnt = 0; //ポーズ中のポーズ回数
    /// <summary>
    /// Overwritten in Init. If the bind does not parse, TryParse writes 0, and every resume then
    /// reaches the count.
    /// </summary>
    private int pauseCntMAX = 1;

    private bool initedTotalProdInter = false;
    private double totalProdOld = 0;
    /// <summary>
    /// Ascending score thresholds loaded from the CSV. It stays null until the response arrives.
    /// </summary>
    private double[] totalProdTarget = null;
    /// <summary>
    /// Index of the next threshold to reach.
    /// </summary>
    private int totalProdLv = 0;
    private int totalProdMax = 0; //必ずTotalProdTargetのサイズと同じ

    private int tapCnt = 0;
    /// <summary>
    /// Overwritten in Init by the "tap_interstitial_cnt" bind. A failed parse leaves 0, and then
    /// every tap reaches the count.
    /// </summary>
    private int tap_interstitial_cnt = 50;

    /// <summary>
    /// Index into interTypeNames picked by ShowInterstitial and consumed by Update when delayInter
    /// runs out.
    /// </summary>
    private int selectAdInter = -1;
    private string selectAdInterType = string.Empty;
    /// <summary>
    /// Set from "delay_inter_time" in Init, so the first pick waits that long. Later picks reuse it
    /// as a 0.1-second countdown.
    /// </summary>
    private float delayInter = 0f;

    private string careward_key = string.Empty;

    private string tapjoy_stage_cpe = string.Empty;

    /// <summary>
    /// The alert fields hold absolute gameTime values. ShowInterval is the time until which IUpdate
    /// keeps re-opening the dialog; AutoExit is the time to quit, and 0 disables it.
    /// </summary>
    public long cheatAlertShowInterval = 0;
    public long cheatAlertAutoExit = 0;
    public long oldCheatAlertDialogTime = 0;

    public long limitAlertShowInterval = 0;
    public long limitAlertAutoExit = 0;
    public long oldLimitAlertDialogTime = 0;

    /// <summary>
    /// Dialog handle while open, -1 otherwise. It is reset inside the dialog callbacks.
    /// </summary>
    private int limitAlertID = -1;
    private int cheatAlertID = -1;
    /// <summary>
    /// Used only by ConfirmLimitAction to turn second counts into comparable yyyyMMddHHmmss
    /// numbers.
    /// </summary>
    private readonly DateTime UNIX_EPOCH = new DateTime(1970,1,1,9,0,0,DateTimeKind.Utc);

    /// <summary>
    /// Singleton setup. A duplicate destroys its own GameObject before starting anything, so only
    /// the surviving instance runs Init.
    /// </summary>
    void Start()
    {
        if(ins != null)
        {
            Destroy(this.gameObject);
            return;
        }
        ins = this;
        DontDestroyOnLoad(this.gameObject);
        this.gameObject.name = "AdManager";
        Screen.fullScreen = false;
        StartCoroutine(Init());
    }

    /// <summary>
    /// Setup happens in waits. First the server, then a non-empty switching-seconds bind as a sign
    /// that settings have arrived, then the three ad components that HideBanner and
    /// ShowBannerByType use.
    /// </summary>
    IEnumerator Init()
    {
        while(!ServerManager.instance.isServerInited)
        {
            yield return null;
        }

        while(SylaRiaFramework.Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY) == string.Empty)
        {
            yield return null;
        }

        int.TryParse(SylaRiaFramework.Server.GetBind(BANNER_AD_SWITCHING_SECONDS_KEY), out bannerAdSwitchingSeconds);
        // TryParse writes 0 on failure, replacing the default of 1.
        int.TryParse(SylaRiaFramework.Server.GetBind(PAUSE_CNT_KEY), out pauseCntMAX);

        float.TryParse(SylaRiaFramework.Server.GetBind("delay_inter_time"),out delayInter);

        //AUTO PROD INTERSTITIAL CNT
        string[] parse = SylaRiaFramework.Server.GetBind(AI_RANGE_KEY).Split('|');
        // Split always returns at least one element, even for an empty string. An empty bind gives
        // one empty part, which is skipped and leaves a 0-0 pair.
        if(parse.Length >= 1)
        {
            //area -> 400-600|950-1000 = 2ペア分必要
            autoProdRange = new int[parse.Length * 2];
            for(int i = 0;i < parse.Length;i++)
            {
                if(parse[i] == string.Empty)
                {
                    continue;
                }
                string[] parse2 = parse[i].Split('-');
                autoProdRange[i * 2] = int.Parse(parse2[0]);
                autoProdRange[i * 2 + 1] = int.Parse(parse2[1]);
            }
        }
        parse = SylaRiaFramework.Server.GetBind(AI_CNT_KEY).Split('|');
        if(parse.Length >= 1)
        {
            // autoProdCnt gets its length from the count bind, while ShowAutoProdInter indexes
            // autoProdRange by that length times two. So both binds need the same number of '|'
            // parts.
            autoProdCntMAX = new int[parse.Length];
            autoProdCnt = new int[parse.Length];
            for(int i = 0;i < parse.Length;i++)
            {
                if(parse[i] == string.Empty)
                {
                    continue;
                }
                autoProdCntMAX[i] = int.Parse(parse[i]);
            }
        }     
     
        while(AD_AdMob.ins == null)
        {
            yield return null;
        }
      
        while(AD_AMoAdManager.ins == null)
        {
            yield return null;
        }

        while(AD_NoahManager.instance == null)
        {
            yield return null;
        }

        // The video reward component is initialised before the start interstitial, which may pick
        // the video type.
        AdstirVideoReward.instance.Init("inter_spot_ids");

        //開始時に起動
        ins.ShowInterstitial("start_inter",delegate 
        {
            isInited = true;
        });

        int.TryParse(SylaRiaFramework.Server.GetBind("tap_interstitial_cnt"),out tap_interstitial_cnt);
        careward_key = SylaRiaFramework.Server.GetBind("careward_key");

        tapjoy_stage_cpe = SylaRiaFramework.Server.GetBind("tapjoy_stage_cpe");

        //時刻はキューに入れない限りは別にFPS依存しないので別コルーチンで走る
        var reqdata = new RequestData();
        // This is the first time sync. Until its response arrives, gameTime counts seconds since
        // startup, because deviceTime starts at 0.
        reqdata.www = new WWW(URL_TIME);
        reqdata.action += delegate (string text, Dictionary<string, string> param) {
            long.TryParse(text,out baseTime);
            gameTime = baseTime;
            deviceTime = Time.realtimeSinceStartup;
        };
        requestQueue.Add(reqdata);
        // IUpdate never ends, so this coroutine stays alive for the life of the object.
        yield return StartCoroutine(IUpdate());
    }

    /// <summary>
    /// Runs one frame after another. It advances the clock, keeps the alert dialogs open while
    /// their intervals last, and quits the app once an auto-exit time is reached.
    /// </summary>
    IEnumerator IUpdate()
    {
        while(true)
        {
            yield return null;

            SyncTimer();

            //リミットアラート
            if(limitAlertShowInterval >= gameTime)
            {
                // Throttles to one attempt per second of gameTime. Each attempt also re-applies
                // the zero time scale.
                if(oldLimitAlertDialogTime < gameTime)
                {
                    oldLimitAlertDialogTime = gameTime + 1;
                    LimitAlertDialog();
                }
            }
            else
            {
                // Once the interval has passed, any open limit dialog is dismissed.
                if(limitAlertID >= 0)
                {
                    DialogManager.instance.DissmissDialog(limitAlertID);
                }
            }
            //チート入力アラート
            if(cheatAlertShowInterval >= gameTime)
            {
                if(oldCheatAlertDialogTime < gameTime)
                {
                    oldCheatAlertDialogTime = gameTime + 1;
                    CheatAlertDialog();
                }
            }
            else
            {
                if(cheatAlertID >= 0)
                {
                    DialogManager.instance.DissmissDialog(cheatAlertID);
                }
            }
            //自動終了
            if(limitAlertAutoExit > 0 && limitAlertAutoExit <= gameTime)
            {
                // Quits once the absolute time set by LimitAlert is reached. A value of 0 never
                // triggers.
                Application.Quit();
            }
            if(cheatAlertAutoExit > 0 && cheatAlertAutoExit <= gameTime)
            {
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// Nothing runs until the server is ready. Without a network connection, the whole frame's ad
    /// work is skipped.
    /// </summary>
    void Update()
    {
        if (!ServerManager.instance.isServerInited)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            //表示してはいけない理由があるのでネットに問い合わせしない
            ServerManager.instance.ServerErrorDialog();
            return;
        }
        // Handles at most the head request per frame.
        ProcessRequest();

        //インタースティシャルを出しているときはバナーを消す
        if(interDeactiveTimer > 0f)
        {
            // Counts down the banner pause set by DeactiveInterstitial. When it reaches zero,
            // banners come back.
            interDeactiveTimer -= Time.deltaTime;
            if(interDeactiveTimer <= 0f)
            {
                ResumeShowingBanner();
            }          
        }

        //インタースティシャルディレイ
        if(delayInter > 0f)
        {
            // The actual interstitial show happens here, one countdown after ShowInterstitial
            // picked the network, and the loading indicator it raised is cleared.
            delayInter -= Time.deltaTime;
            if(delayInter <= 0f)
            {
                ShowInterByType(selectAdInter,selectAdInterType);
                IndicatorManager.instance.Hide(this.gameObject);
            }
        }

        // Re-rolls the banner every bannerAdSwitchingSeconds of synced time. Example: at gameTime
        // 1000 with 30, the next roll comes when gameTime reaches 1031. With 0, it re-rolls each
        // time gameTime advances.
        if(oldBannerTime < gameTime)
        {
            oldBannerTime = gameTime + bannerAdSwitchingSeconds;
            StartCoroutine(ShowBanner());
        }
    }

    //リミットアラート表記
    private void LimitAlertDialog()
    {
        //以下ダイアログ
        Time.timeScale = 0f;

        // The time scale is zeroed before this check, so repeated calls from IUpdate keep the game
        // paused while the dialog is already open.
        if(limitAlertID >= 0)
        {
            return;
        }

        DialogManager.instance.SetLabel("YES","NO","CLOSE");
        // The close callback restores the time scale. Depending on the
        // "admob_limit_alert_close_exit" bind, it either quits or clears the interval and shows a
        // substitute ad.
        limitAlertID = DialogManager.instance.ShowSubmitDialog(string.Empty,SylaRiaFramework.Server.GetBind("admob_limit_alert_mes"), delegate (bool b) {
            limitAlertID = -1;
            Time.timeScale = 1f;
            //ここにAppQuitを書いとくと間違ってボタンを押したときにリセットされてしまう

            if(SylaRiaFramework.Server.GetBind("admob_limit_alert_close_exit") == "1")
            {
                Application.Quit();
            }
            else
            {
                // A zero interval makes IUpdate's check false, so the dialog stops reappearing.
                limitAlertShowInterval = 0;
                //リジェクトする為表示はしない。
                //代替えタイミングで広告を表示する。
                SwitchAdMobToAdStir();
            }
        });     
    }

    //チート入力アラート表記
    private void CheatAlertDialog()
    {
        // The time scale is zeroed first, for the same reason as in LimitAlertDialog.
        Time.timeScale = 0f;

        if(cheatAlertID >= 0)
        {
            return;
        }

        DialogManager.instance.SetLabel("YES","NO","CLOSE");
        cheatAlertID = DialogManager.instance.ShowSubmitDialog(string.Empty,
            SylaRiaFramework.Server.GetBind("cheat_alert_mes"), delegate (bool b) {
            cheatAlertID = -1;
            Time.timeScale = 1f;

            // "1" quits. Anything else clears the interval so IUpdate stops re-opening the dialog.
            if(SylaRiaFramework.Server.GetBind("cheat_alert_close_exit") == "1")
            {
                Application.Quit();
            }
            else
            {
                cheatAlertShowInterval = 0;
            }
        });    
       
    }

    #region インタースティシャルエラー対応
    //アドモブのインタースティシャル広告改修が急務
    //とにかくアドモブのインタースティシャルを統括する必要があるので代替広告でカバー
    private void SwitchAdMobToAdStir()
    {
        // The video flag is checked first. If neither flag is "1", nothing is shown.
        if(SylaRiaFramework.Server.GetBind("urgent_switch_admob_to_adstir_video") == "1")
        {
            Debug.Log("Switch To Adstir Video");
            ShowInterAdStirVideo();
        }
        else if(SylaRiaFramework.Server.GetBind("urgent_switch_admob_to_adstir_inter") == "1")
        {
            Debug.Log("Switch To Adstir Inter");
            ShowInterAdStir();
        }
    }
    #endregion

    /// <summary>
    /// Works strictly in order. A download still in progress blocks every request behind it until
    /// it finishes or errors.
    /// </summary>
    private void ProcessRequest()
    {
        //遅くてもいいから全請求をキュー管理
        if(requestQueue.Count == 0)
        {
            return;
        }
        var data = requestQueue[0];
        
        if(data.www.error != null)
        {
            StringBuilder logger = new StringBuilder();
            logger.AppendLine("url:" + data.www.url);
            logger.AppendLine("param:");
            if(data.param != null)
            {
                foreach(KeyValuePair<string,string> pair in data.param)
                {
                    logger.AppendLine(pair.Key + " = " + pair.Value);
                }
            }
            logger.AppendLine("err:" + data.www.error);
            Debug.LogError(logger.ToString());
            // A failed request is sent again a second later from the back of the queue; its action
            // runs only when it succeeds, so gameTime stays as it is until then.
            StartCoroutine(RetryRequest(data,data.www.url));
            // The retry coroutine already holds the URL string, so disposing the failed download
            // here does not affect the new one.
            data.www.Dispose();
        	requestQueue.RemoveAt(0);
            return;
        }

        if(data.www.isDone)
        {
            StringBuilder logger = new StringBuilder();
            logger.AppendLine("url:" + data.www.url);
            logger.AppendLine("param:");
            if(data.param != null)
            {
                foreach(KeyValuePair<string,string> pair in data.param)
                {
                    logger.AppendLine(pair.Key + " = " + pair.Value);
                }
            }
            logger.AppendLine("result:" + data.www.text);
            if(data.action != null)
            {
              data.action(data.www.text,data.param);
            }
            data.www.Dispose();
            requestQueue.RemoveAt(0);
            return;
        }
    }

    /// <summary>
    /// The wait runs through WaitForSeconds, so the request is re-added to the back of the queue a
    /// second later. Each failure schedules another retry.
    /// </summary>
    IEnumerator RetryRequest(RequestData data,string url)
    {
        yield return new WaitForSeconds(1f);
        data.www = new WWW(url);
        requestQueue.Add(data);
    }

    /// <summary>
    /// Run every frame from IUpdate. Only whole seconds move gameTime, so it advances in one-second
    /// steps or larger.
    /// </summary>
    private void SyncTimer()
    {
        // gameTime and deviceTime move by the same whole seconds, so the fraction of a second
        // carries over to the next step. Example: 1.7 s adds 1 and keeps 0.7.
        if (Time.realtimeSinceStartup - deviceTime >= 1.0f)
        {
            long seconds = (long)(Time.realtimeSinceStartup - deviceTime);
            gameTime += seconds;
            deviceTime += seconds;
        }
    }

    /// <summary>
    /// Queues a fresh time sync both when the app is paused and when it resumes, so gameTime is
    /// corrected after time spent in the background.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(!ServerManager.instance.isServerInited)
        {
            return;
        }

        var reqdata = new RequestData();
        reqdata.www = new WWW(URL_TIME);
        reqdata.action += delegate (string text, Dictionary<string, string> param) {
            long.TryParse(text,out baseTime);
            gameTime = baseTime;
            deviceTime = Time.realtimeSinceStartup;
        };
        requestQueue.Add(reqdata);

        //再開に入ったらリングタイムが走りだす
        if(!pauseStatus)
        {
            // Counts resumes only. Example: with pauseCntMAX 3, every third resume shows the pause
            // interstitial.
            pauseCnt++;
            if(pauseCnt >= pauseCntMAX)
            {
                pauseCnt = 0;
                ShowInterstitial("pause_inter");                
            }           
        }
    }

    //showbannerやshowinterの前に表示してるかなど確認した方がいい
    public IEnumerator ShowBanner()
    {
        // Returns at once while banners are paused by PauseShowingBanner.
        if (!isShowBanner)
        {
            yield break;
        }

        //順次処理
        if(isBannerChangeTransaction)
        {
            yield break;
        }

        isBannerChangeTransaction = true;

        // Recomputed on every roll. It stays true if the Noah manager has no instance.
        ableShowNoahBanner = true;
        if(AD_NoahManager.instance != null)
        {
            if(!AD_NoahManager.isConnected || AD_NoahManager.instance.isHideForClose)
            {
                ableShowNoahBanner = false;
            }
        }

        // Index 3 is left out when Noah is unusable. Its rate then stays 0 and adds nothing to the
        // total.
        float[] rates = new float[bannerTypeNames.Length];
        float totalRate = 0f;
        for(int i = 0;i < rates.Length;i++)
        {
            //ノアが使えない環境である場合
            if(i == 3 && !ableShowNoahBanner)
            {
                continue;
            }

            float.TryParse(SylaRiaFramework.Server.GetBind(string.Format(
                BANNER_RATE_KEY,SylaRiaFramework.User.languageFile,bannerTypeNames[i]
            )),out rates[i]);
            totalRate += rates[i];
        }

        // With a total of 0 the range collapses to 0, so no banner is chosen. An exact 0 roll on a
        // positive total is also treated as none.
        float rnd = UnityEngine.Random.Range(0f,totalRate);
        if(rnd <= 0f)
        {
            isBannerChangeTransaction = false;
            yield break;
        }
        
        // Weighted pick over cumulative ranges [min, max). Example: rates 2 and 1 for indices 0
        // and 1 give a total of 3. A roll of 2.5 misses [0,2), then lands in [2,3), so index 1 is
        // chosen.
        float minRange = 0f;
        float maxRange = 0f;
        //クリティカルセクション
        for(int i = 0;i < rates.Length;i++)
        {
            //ノアが使えない環境である場合
            if(i == 3 && !ableShowNoahBanner)
            {
                continue;
            }

            maxRange += rates[i];
            if(minRange <= rnd && rnd < maxRange)
            {
                // If the same banner wins again, it is left up without a hide/show cycle.
                nowShowBannerID = i;
                //表示してるのが異なっている場合のみ
                if(nowShowBannerID != oldShowBannerID)
                {                                  
                    //画面更新動かさないので順次呼び出し
                    yield return StartCoroutine(HideBanner());
                    // Banners paused during the hide wait stay hidden until ResumeShowingBanner.
                    if(!isShowBanner)
                    {
                        break;
                    }
                    // Recorded before showing, so the next HideBanner targets this banner even
                    // while its show coroutine runs.
                    oldShowBannerID = nowShowBannerID;
                    //画面更新を走らせる
                    yield return StartCoroutine(ShowBannerByType(i));
                }
                break;
            }
            minRange += rates[i];
        }

        // Cleared on every exit path after the flag is set, so later rolls can run.
        isBannerChangeTransaction = false;
        yield break;
    }

    /// <summary>
    /// The flag is set before hiding, so a ShowBanner that is mid-hide stops instead of showing a
    /// new banner.
    /// </summary>
    public void PauseShowingBanner()
    {
        isShowBanner = false;
        StartCoroutine(HideBanner());
    }

    /// <summary>
    /// Resets the flag and rolls a banner immediately rather than waiting for the switching
    /// interval.
    /// </summary>
    public void ResumeShowingBanner()
    {
        isShowBanner = true;
        StartCoroutine(ShowBanner());
    }

    /// <summary>
    /// Hides banners for interDeactiveTime seconds, and Update resumes them when the timer ends.
    /// While it runs, ShowInterstitial closes ads instead of picking, and ShowTotalProdInter
    /// returns early.
    /// </summary>
    public void DeactiveInterstitial(float interDeactiveTime = 1f)
    {
        PauseShowingBanner();
        interDeactiveTimer = interDeactiveTime;
    }

    /// <summary>
    /// Checks run in this order: deactivation window, the global "admode_inter" switch, the start
    /// switch, the target check, then the weighted pick. Each early exit runs the pending callback.
    /// </summary>
    public void ShowInterstitial(string interstitialType,Action callback = null)
    {
        if(callback != null)
        {
            // A null callback keeps any earlier pending one. A new callback replaces it.
            delayCallback = callback;
        }

        // A second request inside the window closes the ads and fires the callback instead of
        // stacking another interstitial.
        if(interDeactiveTimer > 0f)
        {
            HideInterstitial();
            return;
        }

        if(SylaRiaFramework.Server.GetBind("admode_inter") != "1")
        {
            DelayInterCallback();
            return;
        }

        if(SylaRiaFramework.Server.GetBind("is_start_interstitial") == "0" &&
           interstitialType == "start_inter")
        {
            DelayInterCallback();
            return;
        }

#region (暫定)ターゲットインタースティシャル対策      
        //ターゲットインタースティシャルを検知した場合はインタースティシャルの表示を行わない
        if(AD_AMoAdManager.ins.targetSID != string.Empty)
        {
            DelayInterCallback();
            return;
        }
#endregion

        interstitial_type = interstitialType;

        // Removes "_inter", so "tap_inter" becomes "tap". This key builds the rate keys and is the
        // action key for the limit check.
        string key = interstitial_type.Replace("_inter",string.Empty);

        float[] rates = new float[interTypeNames.Length];
        float totalRate = 0f;
        for(int i = 0;i < rates.Length;i++)
        {
            float.TryParse(SylaRiaFramework.Server.GetBind(string.Format(
                INTER_RATE_KEY,SylaRiaFramework.User.languageFile,key,interTypeNames[i]
            )),out rates[i]);
            totalRate += rates[i];
        }

        // Same weighted scheme as ShowBanner, over all eight interstitial types with no
        // exclusions.
        float rnd = UnityEngine.Random.Range(0f,totalRate);
        if(rnd <= 0f)
        {
            DelayInterCallback();
            return;
        }

        //インタースティシャルの非アクティブ化
        //他の広告が押せない感じにしているだけで裏ではガンガン動いてる
        DeactiveInterstitial(5f);

        // Banners are paused for 5 seconds from the pick, whether or not the chosen ad actually
        // appears.
        float minRange = 0f;
        float maxRange = 0f;
        //クリティカルセクション
        for(int i = 0;i < rates.Length;i++)
        {
            maxRange += rates[i];
            if(minRange <= rnd && rnd < maxRange)
            {
                //ここでは呼び出すだけにして
                selectAdInter = i;
                // The index matches the cases in ShowInterByType, which follow the order of
                // interTypeNames.
                selectAdInterType = key;
                if(delayInter <= 0f)
                {
                    // A delay still running, such as the server delay set in Init, is kept instead
                    // of being shortened.
                    delayInter = 0.1f;
                }
                //下で使った後にhide
                IndicatorManager.instance.Show(this.gameObject);
                break;
            }
            minRange += rates[i];
        }
    }

    //リワード動画の表示
    public void ShowRewardVideo()
    {
        // Starts the Chartboost reward video coroutine directly, without going through the rate
        // table or limits.
        Debug.Log("chartboost reward video");
        StartCoroutine(AD_Chartboost.instance.ShowRewardVideo());
    }

    /// <summary>
    /// Hides whichever banner oldShowBannerID names. For the AdMob and Noah banners it waits until
    /// they report hidden. Then it pauses half a second before marking that no banner is shown.
    /// </summary>
    public IEnumerator HideBanner()
    {
        if(oldShowBannerID == -1)
        {
            yield break;
        }
        if(oldShowBannerID == 0)
        {
            if(AD_AdMob.ins != null)
            {
                AD_AdMob.ins.HideBanner();
                //バナー削除待ち
                while(AD_AdMob.ins.isBannerShow)
                {
                    yield return null;
                }
            }
        }
        else if(oldShowBannerID == 1)
        {
            if(AD_AMoAdManager.ins != null)
            {
                AD_AMoAdManager.ins.HideBanner();
            }
        }
        else if(oldShowBannerID == 2)
        {
            if(AD_AMoAdManager.ins != null)
            {
                AD_AMoAdManager.ins.HideWebviewBanner();
            }
        }
        else if(oldShowBannerID == 3)
        {
            if(AD_NoahManager.instance != null)
            {
                AD_NoahManager.instance.HideBanner();
                //バナー削除待ち
                while(AD_NoahManager.instance.isShowingBanner)
                {
                    yield return null;
                }
            }
        }
        else if(oldShowBannerID == 4)
        {
            if(AdstirPlugin.instance != null)
            {
                AdstirPlugin.instance.HideAd();
            }
        }
        else if(oldShowBannerID == 5)
        {
            AD_AdMob.ins.HideBannerADX();
        }

        // The ID is cleared only after this pause, so a ShowBanner call during it still sees the
        // old banner.
        yield return new WaitForSeconds(0.5f);
        oldShowBannerID = -1;
    }

    public void HideInterstitial()
    {
        // The pending callback runs first, then each interstitial component is asked to close.
        DelayInterCallback();
        if(AD_AdMob.ins != null)
        {
            AD_AdMob.ins.HideInterstitial();
        }
        if(AD_AdMob.ins != null)
        {
            AD_AdMob.ins.HideInterstitialADX();
        }
        if(AD_AMoAdManager.ins != null)
        {
            AD_AMoAdManager.ins.HideWebviewInterstitial();
        }
        if(AD_AMoAdManager.ins != null)
        {
            AD_AMoAdManager.ins.HideInterstitial();
        }
        if(AdstirPlugin.instance != null)
        {
            AdstirPlugin.instance.HideAd();
        }
    }

    /// <summary>
    /// リーサル帯インタースティシャル出現
    /// あらかじめ設定したリーサルの間隔にインタースティシャルを配置させる
    /// </summary>
    /// <param name="n">best_count</param>
    public void ShowAutoProdInter(int n)
    {
        // The first range containing n wins, with both bounds inclusive. Example: ranges 400-600
        // and 950-1000 with counts 3 and 5. Three calls with n=500 show one autoprod interstitial
        // and reset that counter.
        for(int i = 0;i < autoProdCnt.Length;i++)
        {
            if(autoProdRange[i * 2] <= n && n <= autoProdRange[i * 2 + 1])
            {
                //あらかじめ設定していたカウント数で
                autoProdCnt[i]++;
                if(autoProdCnt[i] >= autoProdCntMAX[i])
                {
                    autoProdCnt[i] = 0;
                    ShowInterstitial("autoprod_inter");
                }
                break;
            }
        }
    }

    /// <summary>
    /// The thresholds load on the first allowed call and arrive later through the queue. Calls
    /// before then return at the null check.
    /// </summary>
    public void ShowTotalProdInter(double x)
    {
        if(interDeactiveTimer > 0f || SylaRiaFramework.Server.GetBind("admode_inter") != "1")
        {
            return;
        }

        // Loading is started only once. A failed download is retried by the queue rather than by a
        // new call here.
        if(!initedTotalProdInter)
        {
            initedTotalProdInter = true;
            _InitTotalProdInter(x);
        }

        if(totalProdTarget == null)
        {
            return;
        }

        // At most one level per call, even if x has passed several thresholds. Example: targets
        // 100, 500, 2000 with x=600 reach level 1 on one call and level 2 on the next.
        if(totalProdLv < totalProdMax && x >= totalProdTarget[totalProdLv])
        {
            // Remembers the threshold just crossed, which GetTotalProdAfterShowInter returns
            // rounded down.
            totalProdOld = totalProdTarget[totalProdLv];
            totalProdLv++;
            ShowInterstitial("total_prod_inter",OnShowTotalProdInter);
        }
    }

    /// <returns>The total prod after show inter.</returns>
    public double GetTotalProdAfterShowInter()
    {
        // Returns 0 until a threshold has been crossed.
        return Math.Floor(totalProdOld);
    }

    public void ShowInterTap()
    {
        tapCnt++;
        Debug.Log("TAP:" + tapCnt + ">=" + tap_interstitial_cnt);
        // Shows the tap interstitial every tap_interstitial_cnt taps, then starts counting again.
        if(tapCnt >= tap_interstitial_cnt)
        {
            tapCnt = 0;
            ShowInterstitial("tap_inter");
        }
    }

    /// <summary>
    /// Each campaign is gated by its own bind. The incoming key is compared with the key read in
    /// Init.
    /// </summary>
    public void CheckCampaignPoint(string key)
    {
        //careward campaign setting check
        if(SylaRiaFramework.Server.GetBind("is_careward_cpa") == "1")
        {
            Debug.Log("CAR:" + careward_key + "=" + key);
            if(careward_key == key)
            {
                AD_IGAWorks.instance.FirstTimeExperience("NotifyPid");
                
            }
        }
        //tapjoy campaign setting check
        if(SylaRiaFramework.Server.GetBind("is_tapjoy_cpe") == "1")
        {
            Debug.Log("TAPJOY:" + tapjoy_stage_cpe + "=" + key);
            if(tapjoy_stage_cpe == key)
            {
                TapjoyLib.instance.NotifyPid(SylaRiaFramework.Server.GetBind("tapjoy_stage_cpe_id"));
            }
        }
    }

    /// <summary>
    /// Per-action state lives in PlayerPrefs: a call count, an expiry time and two flags marking
    /// whether the spend window or the recovery window is running. If any of the three limit binds
    /// is empty, the action is always allowed.
    /// </summary>
    public void ConfirmLimitAction(string actionKey,Action<bool> callback)
    {
        string KEY_LIMIT_CNT = actionKey + "_limit_cnt";
        string KEY_LIMIT_INTERVAL = actionKey + "_limit_interval";
        string KEY_LIMIT_RECOVERY_INTERVAL = actionKey + "_limit_recovery_interval";
        string KEY_LIMIT_RECOVERY_FLAG = actionKey + "_limit_recovery_flag";
        string KEY_LIMIT_INTERVAL_FLAG = actionKey + "_limit_interval_flag";
        string KEY_ACTION_CNT = "callcnt_" + actionKey;
        string KEY_OLD_TIME = "oldtime_" + actionKey;
        //制限無しならばスルー
        if(SylaRiaFramework.Server.GetBind(KEY_LIMIT_CNT) == string.Empty ||
           SylaRiaFramework.Server.GetBind(KEY_LIMIT_INTERVAL) == string.Empty ||
           SylaRiaFramework.Server.GetBind(KEY_LIMIT_RECOVERY_INTERVAL) == string.Empty)
        {
            callback(true);
            return;
        }

        //回復時間開始フラグ
        if(!PlayerPrefs.HasKey(KEY_LIMIT_RECOVERY_FLAG))
        {
            PlayerPrefs.SetInt(KEY_LIMIT_RECOVERY_FLAG,0);
        }
        //消化時間開始フラグ
        if(!PlayerPrefs.HasKey(KEY_LIMIT_INTERVAL_FLAG))
        {
            PlayerPrefs.SetInt(KEY_LIMIT_INTERVAL_FLAG,0);
        }

        
        //制限回数に使われる変数
        int actionCnt = 0;
        if(PlayerPrefs.HasKey(KEY_ACTION_CNT))
        {
            actionCnt = PlayerPrefs.GetInt(KEY_ACTION_CNT);
        }
        long oldTime = 0; //消化時間のインターバルか回復時間インターバル どちらもExpire時刻をセットしている
        if(PlayerPrefs.HasKey(KEY_OLD_TIME))
        {
            long.TryParse(PlayerPrefs.GetString(KEY_OLD_TIME),out oldTime);
        }
        int actionLimit = 0;
        int.TryParse(SylaRiaFramework.Server.GetBind(KEY_LIMIT_CNT),out actionLimit);

        long gameTimei = 0;
        long oldTimei = 0;
        // Both times become yyyyMMddHHmmss numbers. A stored time of 0 still formats to a non-zero
        // number, so a first call passes the check below and is treated as expired.
        long.TryParse(UNIX_EPOCH.AddSeconds(gameTime).ToString("yyyyMMddHHmmss") , out gameTimei);
        long.TryParse(UNIX_EPOCH.AddSeconds(oldTime).ToString("yyyyMMddHHmmss") , out oldTimei);
        if(gameTimei == 0 || oldTimei == 0)
        {
            Debug.LogError("データの取得に失敗");
            // The callback is not invoked on this path.
            return;
        }

        // Once the stored expiry has passed, the count and both flags start over.
        if(gameTimei >= oldTimei)
        {
            //時間を満たしていた場合
            //回数をリセットしてフラグをリセット
            actionCnt = 0;
            PlayerPrefs.SetInt(KEY_LIMIT_RECOVERY_FLAG,0);
            PlayerPrefs.SetInt(KEY_LIMIT_INTERVAL_FLAG,0);
        }

        long t = 0;
        string timeStr = string.Empty;
        // Example: with a limit of 3 and a spend interval of 600, the first call at time T sets
        // the expiry to T+600; the second and third pass; the fourth is refused, the spend flag
        // is cleared, and the expiry moves to the time of the refusal plus the recovery interval.
        if(actionCnt < actionLimit)
        {
            actionCnt++;
            PlayerPrefs.SetInt(KEY_LIMIT_RECOVERY_FLAG,0); //回復中の場合は強制的に解除
            //回数内
            callback(true);
            //消化時間カウンタがセットされていなければ
            if(PlayerPrefs.GetInt(KEY_LIMIT_INTERVAL_FLAG) == 0)
            {
                // The spend window starts only on the first allowed call. The flag stops later
                // calls from pushing the expiry forward.
                long.TryParse(SylaRiaFramework.Server.GetBind(KEY_LIMIT_INTERVAL),out t);
                timeStr = (gameTime + t).ToString();
                PlayerPrefs.SetString(KEY_OLD_TIME,timeStr);
                PlayerPrefs.SetInt(KEY_LIMIT_INTERVAL_FLAG,1);
            }
        }
        else
        {
            //出せなかった時
            PlayerPrefs.SetInt(KEY_LIMIT_INTERVAL_FLAG,0); //消化時間カウンタの解除
            // The spend flag is cleared before the callback, and the recovery window starts only
            // on the first refusal.
            callback(false);
            //回復時間カウンタがセットされていなければ
            if(PlayerPrefs.GetInt(KEY_LIMIT_RECOVERY_FLAG) == 0)
            {
                long.TryParse(SylaRiaFramework.Server.GetBind(KEY_LIMIT_RECOVERY_INTERVAL),out t);
                timeStr = (gameTime + t).ToString();
                PlayerPrefs.SetString(KEY_OLD_TIME,timeStr);
                PlayerPrefs.SetInt(KEY_LIMIT_RECOVERY_FLAG,1);
            }
        }
        // The count is saved on both branches, so refusals leave it at the limit until the expiry
        // passes.
        PlayerPrefs.SetInt(KEY_ACTION_CNT,actionCnt);
        PlayerPrefs.Save();


        // Debug trace of the decision. timeStr stays empty when no new expiry was set.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("------------------");
        sb.AppendLine("old time:" + oldTime);
        sb.AppendLine("now time:" + gameTime);
        sb.AppendLine("next time:" + timeStr);
        sb.AppendLine("count:" + actionCnt);
        sb.AppendLine("limit:" + actionLimit);
        sb.AppendLine("------------------");
        Debug.Log(sb.ToString());
    }

#region バナー広告
    /// <summary>
    /// The index follows bannerTypeNames. The first three cases wait for their show coroutines; the
    /// others return at once.
    /// </summary>
    IEnumerator ShowBannerByType(int type)
    {
        switch(type)
        {
            case 0:
                yield return StartCoroutine(AD_AdMob.ins.ShowBanner());
                break;
            case 1:
                yield return StartCoroutine(AD_AMoAdManager.ins.ShowBanner());
                break;
            case 2:
                yield return StartCoroutine(AD_AMoAdManager.ins.ShowWebviewBanner());
                break;
            case 3:
                AD_NoahManager.instance.ShowBanner();
                break;
            case 4:
                AdstirPlugin.instance.Show("adstir_banner");
                break;
            case 5:
                AD_AdMob.ins.ShowBannerADX(SylaRiaFramework.Server.GetBind("adstir_banner_googleadx"));
                break;
        }
    }
#endregion


#region アラート処理
    /// <summary>
    /// AdMobが返上した日付を記録する
    /// </summary>
    public void LimitAlert()
    {
        //とりあえずデフォルトで30日置いていおく
        limitAlertShowInterval = gameTime + 2592000;
        // The bind holds a number of seconds. It is made absolute below unless it is "0" or empty,
        // which both leave 0 and so disable auto-exit.
        long.TryParse(SylaRiaFramework.Server.GetBind("admob_limit_alert_auto_exit"),out limitAlertAutoExit);
        if(SylaRiaFramework.Server.GetBind("admob_limit_alert_auto_exit") == "0" ||
           SylaRiaFramework.Server.GetBind("admob_limit_alert_auto_exit") == string.Empty)
        {
            //0は自動終了しない
            return;
        }
        limitAlertAutoExit += gameTime; //+N秒間
    }

    /// <summary>
    /// Both values are read as second counts and made absolute by adding gameTime. A "0" or empty
    /// interval leaves 0, which IUpdate treats as expired.
    /// </summary>
    public void CheatAlert()
    {
        long.TryParse(SylaRiaFramework.Server.GetBind("cheat_alert_show_interval"),out cheatAlertShowInterval);
        if(SylaRiaFramework.Server.GetBind("cheat_alert_show_interval") != "0" &&
           SylaRiaFramework.Server.GetBind("cheat_alert_show_interval") != string.Empty)
        {
            cheatAlertShowInterval += gameTime;//+N秒間
        }

        long.TryParse(SylaRiaFramework.Server.GetBind("cheat_alert_auto_exit"),out cheatAlertAutoExit);
        if(SylaRiaFramework.Server.GetBind("cheat_alert_auto_exit") == "0" ||
           SylaRiaFramework.Server.GetBind("cheat_alert_auto_exit") == string.Empty)
        {
            //0は自動終了しない
            return;
        }
        cheatAlertAutoExit += gameTime; //+N秒間
    }
#endregion

#region インター広告

    /// <summary>
    /// limiting is ConfirmLimitAction's answer. When refused, the count stored under
    /// "admob_limit_alert" decides the outcome. Example: with a max of 2, the first two refusals
    /// raise the limit alert, and later ones switch to the substitute ad.
    /// </summary>
    private void ShowInterAdMob(bool limiting)
    {
        if(!limiting)
        {
            //リミット超えました(停止中)
            if(!PlayerPrefs.HasKey("admob_limit_alert"))
            {
                PlayerPrefs.SetInt("admob_limit_alert",0);
            }
            //表示回数
            int max = 0;
            int.TryParse(SylaRiaFramework.Server.GetBind("admob_limit_alert_limit_cnt"),out max);
            
            if(PlayerPrefs.GetInt("admob_limit_alert") >= max)
            {
                SwitchAdMobToAdStir();
            }
            else
            {
                PlayerPrefs.SetInt("admob_limit_alert",PlayerPrefs.GetInt("admob_limit_alert") + 1);
                PlayerPrefs.Save();
                LimitAlert();
            }

            if(SylaRiaFramework.Server.GetBind("cheat_alert_enable_hide_admob") == "1")
            {
                CheatAlert();
            }
        }
        else
        {
            StartCoroutine(AD_AdMob.ins.ShowInterstitial());
            if(AppAnalyticsManager.instance != null && AD_AdMob.ins.interstitialID.ContainsKey(interstitial_type))
            {
                // Uses the first '/'-separated part of the configured ID, or the second if the
                // first is empty, as the analytics event suffix.
                string[] arr = AD_AdMob.ins.interstitialID[interstitial_type].Split('/');
                string title = string.Empty;
                if(arr[0] != string.Empty)
                {
                    title = arr[0];
                }
                else
                {
                    title = arr[1];
                }
                AppAnalyticsManager.instance.Count("admob_inter_" + title,"ad");
            }
        }
    }

    private void ShowInterAMoAd()
    {
        StartCoroutine(AD_AMoAdManager.ins.ShowInterstitial());
        if(AppAnalyticsManager.instance != null)
        {
            // Counted as soon as the show coroutine starts, not when the ad is actually displayed.
            AppAnalyticsManager.instance.Count("amoad_inter","ad");
        }
    }

    private void ShowInterAMoAdWebView()
    {
        StartCoroutine(AD_AMoAdManager.ins.ShowWebviewInterstitial());
         
        if(AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("admoad_webview","ad");
        }
    }

    private void ShowInterChartboost()
    {
        StartCoroutine(AD_Chartboost.instance.ShowInterstitial());
        if(AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("chartboost_inter","ad");
        }
    }

    private void ShowInterChartboostVideo()
    {
        
        StartCoroutine(AD_Chartboost.instance.ShowRewardVideo());

        if(AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("chartboost_video","ad");
        }
    }

    private void ShowInterAdStir()
    {
        // The spot name is built from the trigger key. Example: "tap_inter" gives
        // "adstir_tap_interstitial".
        string key = interstitial_type.Replace("_inter",string.Empty);
        AdstirInterstitialPlugin.instance.Show("adstir_" + key + "_interstitial");       
        if(AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("adstir_inter","ad");
        }
    }

    private void ShowInterAdStirADX()
    {
        AD_AdMob.ins.ShowInterstitialADX(SylaRiaFramework.Server.GetBind("adstir_inter_googleadx"));
        if(AppAnalyticsManager.instance != null)
        {
            AppAnalyticsManager.instance.Count("adstir_googleadx","ad");
        }
    }

    /// <summary>
    /// Gated by SNSManager.LimitCall under "RewardVideo". Only an allowed call loads the video,
    /// using a spot id read from "adstir_{key}_reward_video". A failed parse leaves 0.
    /// </summary>
    private void ShowInterAdStirVideo()
    {
        //ファイナルの時の広告と無制限の広告を組み合わせる時は使用しないがリミットあり広告を組み合わせる時は使用する
        //また、動画広告なのでメッセージ一つでいいはず
        //ここでリミットを刺しとけば報酬も許可する

        StartCoroutine(SNSManager.instance.LimitCall("RewardVideo",delegate (bool res)
        {
            if(res)
            {
                int spot_id = 0;
                string key = interstitial_type.Replace("_inter",string.Empty);
                int.TryParse(SylaRiaFramework.Server.GetBind("adstir_" + key + "_reward_video"),out spot_id);
                AdstirVideoReward.instance.Load(spot_id);

                if(AppAnalyticsManager.instance != null)
                {
                    AppAnalyticsManager.instance.Count("adstir_video","ad");
                }
            }
            
        },false));
    }

    /// <summary>
    /// 使用するインタースティシャルの表示
    /// </summary>
    private void ShowInterByType(int type,string inter_type)
    {
        // Only type 0 goes through ConfirmLimitAction, with the trigger key as the action key.
        // Example: "tap" reads tap_limit_cnt, tap_limit_interval and tap_limit_recovery_interval.
        // An index outside 0–7, such as the initial -1, does nothing.
        switch(type)
        {
            case 0:
                //admob表記制限(admob以外のインタースティシャルにもつける)
                ConfirmLimitAction(inter_type,ShowInterAdMob);
                break;
            case 1:
                ShowInterAMoAd();
                break;
            case 2:
                ShowInterAMoAdWebView();
                break;
            case 3:
                ShowInterChartboost();
                break;
            case 4:
                ShowInterChartboostVideo();
                break;
            case 5:
                ShowInterAdStir();
                break;
            case 6:
                ShowInterAdStirVideo();
                break;
            case 7:
                ShowInterAdStirADX();
                break;
        }
    }
#endregion
#region 関連アプリ紹介
    /// <summary>
    /// Queues the threshold CSV download. The current x goes into param, so the callback can set
    /// the starting level from the value at request time.
    /// </summary>
    private void _InitTotalProdInter(double x)
    {
        string link = string.Empty;

        link = string.Format(PATH_MASTER_TOTAL_PROD_INTER,SylaRiaFramework.Server.APP_ROOT,SylaRiaFramework.User.languageDir,"CSVAndroid");

        var reqParam = new Dictionary<string,string>();
        reqParam.Add("x",string.Empty + x);

        var reqdata = new RequestData();
        reqdata.www = new WWW(link);
        reqdata.action +=delegate(string text,Dictionary<string,string> param)
        {
            // Values that fail to parse are skipped, and the parsed ones are packed to the front.
            // Example: "100,500,x,2000" with x=600 gives targets 100, 500, 2000, a max of 3 and a
            // level of 2.
            string[] arr = text.Split(',');
            totalProdTarget = new double[arr.Length];
            int index = 0;

            double x2 = 0;
            double.TryParse(param["x"],out x2);

            for(int i = 0;i < arr.Length;i++)
            {
                if(double.TryParse(arr[i],out totalProdTarget[index]))
                {
                    if(x2 >= totalProdTarget[index])
                    {
                        totalProdLv = index + 1;
                    }
                    index++;
                    continue;
                }
            }
            // This counts only parsed values, which can be fewer than the array length.
            // ShowTotalProdInter bounds its index by this count.
            totalProdMax = index;
        };

        reqdata.param = reqParam;
        requestQueue.Add(reqdata);
    }
#endregion
#region Utility
    /// <summary>
    /// Only "Close" is handled. Other messages are ignored.
    /// </summary>
    public void OnRecieve(string callFuncName,GameObject sender,string param)
    {
        if(callFuncName == "Close")
        {
            HideInterstitial();
        }
    }

    /// <summary>
    /// Runs the pending callback once. The field is cleared after the call returns, so a callback
    /// stored during that call is dropped too.
    /// </summary>
    public void DelayInterCallback()
    {
        if(delayCallback != null)
        {
            delayCallback();
            delayCallback = null;
        }
    }
#endregion
}
