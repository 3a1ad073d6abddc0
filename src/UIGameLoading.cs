/*
 * Loading screen that fetches a song's note-chart json and mp3, keeps both in a cache under the
 * persistent music folder, and then hands off to the game form for the current course type. OnOpen
 * normalizes the two URLs and calls StartToLoadFile, which goes to LoadFromLocal when both cached
 * files exist and to LoadFromNet otherwise. LoadFromNet downloads into the cache and then runs
 * LoadFromLocal, so parsing, mp3-to-wav conversion and form routing all happen in one place.
 * Results reach the game forms through GameEntry.Data.Cache (CurrNoteData and CurrClip), and the
 * progress field carries the bar position from the download into the local stage.
 */
using PridaVia;
using System;
using System.Collections;
using System.IO;
using DG.Tweening;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class UIGameLoading : UIFormBase
{
    /// <summary>
    /// Remote URLs taken from OnOpen; an empty urlMp3 means no audio is fetched or loaded.
    /// </summary>
    private string urlMp3 = "";
    private string urlJson = "";
    /// <summary>
    /// Cache file names, taken as the last path segment of each URL in StartToLoadFile; both
    /// loaders rebuild full paths from them.
    /// </summary>
    private string fileMp3 = "";
    private string fileJson = "";
    [SerializeField]
    Text TxtCourse;
    [SerializeField]
    Text TxtName;
    [SerializeField]
    Text TxtProgress;
    [SerializeField]
    Text TxtMessage;
    string musicName = "";
    /// <summary>
    /// Percent already shown on the bar; LoadFromNet sets it to 90 so the progress loop in
    /// LoadFromLocal starts there instead of at 0.
    /// </summary>
    int progress = 0;
    /// <summary>
    /// Number of LoadFromNet attempts since the form opened, shown in the retry message.
    /// </summary>
    int retryCount = 0;
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        progress = 0;
        // userData is expected to be a BaseParams: StringParam1 is the json URL and StringParam2
        // the mp3 URL.
        BaseParams baseParams = userData as BaseParams;
        urlJson = baseParams.StringParam1;
        urlMp3 = baseParams.StringParam2;
        if (!urlJson.StartsWith("http",StringComparison.OrdinalIgnoreCase))
        {
            urlJson = "http://" + urlJson;
        }
        // The mp3 URL may be empty, so it is only prefixed when present.
        if (!string.IsNullOrEmpty(urlMp3) && !urlMp3.StartsWith("http",StringComparison.OrdinalIgnoreCase))
        {
            urlMp3 = "http://" + urlMp3;
        }

        TxtName.SetText(GameEntry.Data.Cache.MusicName);


        Debug.Log("urlJson:" + urlJson);
        Debug.Log("GameEntry.Data.Cache.MusicName:" + GameEntry.Data.Cache.MusicName);
        Debug.Log("urlMp3:" + urlMp3);
        retryCount = 0;
        // Course label per course type; any other type leaves the label unchanged.
        if(GameEntry.Data.Cache.CurrCourseType == Course.CourseTypeCustomsClearance)
        {   //关卡模式
            TxtCourse.SetText(GameEntry.Localization.GetString("Main.Course"));
        }
        else if(GameEntry.Data.Cache.CurrCourseType == Course.CourseTypePk)
        {   //PK模式
            TxtCourse.SetText(GameEntry.Localization.GetString("Main.PKCourse"));
        }
        else if(GameEntry.Data.Cache.CurrCourseType == Course.CourseTypePerson)
        {   //个性化谱
            TxtCourse.SetText(GameEntry.Localization.GetString("Main.PersonCourse"));
        }
        else if(GameEntry.Data.Cache.CurrCourseType == Course.CourseTypeHitNail)
        {   //节奏挑战者
            TxtCourse.SetText("节奏挑战者");
        }
       
        StartToLoadFile();
    }

    protected override void OnBeforeDestroy()
    {

    }

    /// <summary>
    /// Cache folder for the downloaded json and mp3 files and for the converted wav.
    /// </summary>
    private string SavePath()
    {
        return Application.persistentDataPath + "/music";
    }

    private void StartToLoadFile()
    {
        // Creates the cache folder on first use so the later FileInfo.Create and WaveFileWriter
        // calls have a directory to write into.
        if (!Directory.Exists(SavePath()))
        {
            Directory.CreateDirectory(SavePath());
        }
        fileMp3 = Path.GetFileName(urlMp3);
        fileJson = Path.GetFileName(urlJson);

        string pathMp3 = SavePath() + "/" + fileMp3;
        string pathJson = SavePath() + "/" + fileJson;

        // The cache is used only when both files are present; if either is missing, both go
        // through LoadFromNet again.
        if (File.Exists(pathMp3) && File.Exists(pathJson))
        {
            StartCoroutine(LoadFromLocal());
        }
        else
        {
            StartCoroutine(LoadFromNet());
        }
    }

    private IEnumerator LoadFromLocal()
    {
        GameEntry.Log(LogCategory.RESOURCE, "load from cache " + musicName);

        var musicPath = "file://" + SavePath() + "/" + fileMp3;
        var jsonPath = "file://" + SavePath() + "/" + fileJson;

        // PK Speed and PkSpeed courses play without a note chart, so the json step is skipped for
        // them.
        var loadNotationJson = true;
        if (GameEntry.Data.Cache.CurrCourseType == Course.CourseTypePk && GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Speed)
        {
            loadNotationJson = false;
        }
        else if (GameEntry.Data.Cache.CurrCourseType == Course.CourseTypePk && GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkSpeed)
        {
            loadNotationJson = false;
        }
        if (loadNotationJson)
        {
            var uwrJson = UnityWebRequest.Get(jsonPath);

            uwrJson.SendWebRequest();
            // Spins until the file request is done instead of yielding, so the read finishes
            // within the current frame and blocks it until then.
            do { } while (!uwrJson.isDone);

            var dataEncrypt = uwrJson.downloadHandler.text;
            uwrJson.Dispose();
            // The cached json is stored encrypted; decodeSuccess reports whether FileUtil.Decrypt
            // could recover it.
            var dataAsJson = FileUtil.Decrypt(dataEncrypt, out var decodeSuccess);

            // A bad cache entry is deleted in full so the restarted download cannot reuse either
            // file; the message stays up for 2 seconds before LoadFromNet starts fresh.
            if (!decodeSuccess)
            {
                TxtMessage.SetText(GameEntry.Localization.GetString("GameLoading.DecodeFailed"));
                TxtMessage.gameObject.SetActive(true);
                if (File.Exists(SavePath() + "/" + fileMp3))
                {
                    File.Delete(SavePath() + "/" + fileMp3);
                }
                if (File.Exists(SavePath() + "/" + fileJson))
                {
                    File.Delete(SavePath() + "/" + fileJson);
                }

                yield return new WaitForSeconds(2);

                StartCoroutine(LoadFromNet());
                TxtMessage.gameObject.SetActive(false);

                yield break;

            }

            yield return new WaitForSeconds(0.1f);

            if (GameEntry.Data.Cache.CurrCourseType == Course.CourseTypeHitNail)
            {
                GameEntry.Data.Cache.CurrNoteData = Json2NotationV3.JsonToData(dataAsJson);
            }
            else
            {
                GameEntry.Data.Cache.CurrNoteData = Json2NotationV3.JsonToData(dataAsJson);
            }
        }

        //加载本地音频
        if (!string.IsNullOrEmpty(urlMp3))
        {
            var mp3Request = UnityWebRequest.Get(musicPath);

            mp3Request.SendWebRequest();
            do { } while (!mp3Request.isDone);

            // Progress steps from progress to 90 by 3 every 0.01 seconds; from 0 that shows 0, 3,
            // ..., 90, while after a download (progress 90) it shows 90 once.
            for (int i = progress; i <= 90; i += 3)
            {
                var fraction = i * 1.0f / 100;
                TxtProgress.SetText(string.Format("{0:F0}% " + GameEntry.Localization.GetString("GameLoading.GameLoading"), (fraction) * 100));
                yield return new WaitForSeconds(0.01f);
            }
            // The output path swaps the mp3 extension for .wav, e.g. song.mp3 becomes song.wav in
            // the cache folder; this Substring needs a dot in the file name.
            string targetPath = SavePath() + "/" + fileMp3.Substring(0, fileMp3.LastIndexOf("."))+".wav";
            // NAudio decodes the mp3 bytes from memory and writes them out as a WAV file, which is
            // then loaded as an AudioClip with AudioType.WAV.
            using (MemoryStream mp3Stream = new MemoryStream(mp3Request.downloadHandler.data))
            using (Mp3FileReader reader = new Mp3FileReader(mp3Stream))
            {
                WaveFileWriter.CreateWaveFile(targetPath, reader);
            }
            mp3Request.Dispose();


            TxtProgress.SetText(string.Format("{0:F0}% " + GameEntry.Localization.GetString("GameLoading.GameLoading"), (95)));
            var uwrMp3Clip = UnityWebRequestMultimedia.GetAudioClip("file://" + targetPath, AudioType.WAV);

            uwrMp3Clip.SendWebRequest();
            do { } while (!uwrMp3Clip.isDone);

            var clip = DownloadHandlerAudioClip.GetContent(uwrMp3Clip);
            uwrMp3Clip.Dispose();
            // The clip is handed to the game forms through the shared cache.
            GameEntry.Data.Cache.CurrClip = clip;

            TxtProgress.SetText(string.Format("{0:F0}% " + GameEntry.Localization.GetString("GameLoading.GameLoading"), (100)));
        }

        // The loading form is closed before the next form opens; in clearance mode, every mode
        // except Spectrum also switches the procedure to GameLevel, while Spectrum only opens its
        // form.
        if (GameEntry.Data.Cache.CurrCourseType == Course.CourseTypeCustomsClearance)
        {   
            //关卡模式
            GameEntry.Log(LogCategory.NORMAL, GameEntry.Localization.GetString("Main.Course"));
            GameEntry.UI.CloseUIForm(UIFormId.UIGameLoading);
            if (GameEntry.Data.Cache.Mode == MusicMode.ListenMode)
            {
                GameEntry.Procedure.ChangeState(ProcedureState.GameLevel);
                GameEntry.UI.OpenUIForm(UIFormId.UIAlienMain);
            }
            else if (GameEntry.Data.Cache.Mode == MusicMode.SpectrumMode)
            {
                GameEntry.UI.OpenUIForm(UIFormId.UI_SpectrumMode);
            }
            else
            {
                GameEntry.Procedure.ChangeState(ProcedureState.GameLevel);
                GameEntry.UI.OpenUIForm(UIFormId.UI_KingMode);
            }
        }
        else if(GameEntry.Data.Cache.CurrCourseType == Course.CourseTypePk)
        { 
            //PK模式
            GameEntry.Log(LogCategory.NORMAL, GameEntry.Localization.GetString("Main.PKCourse"));
            GameEntry.UI.CloseUIForm(UIFormId.UIGameLoading);
            // Speed and PkSpeed share one form, as do Rhythm and PkRhythm.
            if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Speed)
            {
                GameEntry.UI.OpenUIForm(UIFormId.UI_PkSpeed);
            }
            else if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Rhythm ||
                GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkRhythm)
            {
                GameEntry.UI.OpenUIForm(UIFormId.UI_PkRhythm);
            }
            else if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Endurance)
            {
                GameEntry.UI.OpenUIForm(UIFormId.UI_PkEndurance);
            }
            else if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkSpeed)
            {
                GameEntry.UI.OpenUIForm(UIFormId.UI_PkSpeed);
            }
        }
        else if(GameEntry.Data.Cache.CurrCourseType == Course.CourseTypePerson)
        {  
            //个性化谱
            GameEntry.Log(LogCategory.NORMAL, GameEntry.Localization.GetString("Main.PersonCourse"));
            GameEntry.UI.CloseUIForm(UIFormId.UIGameLoading);
            GameEntry.UI.OpenUIForm(UIFormId.UI_PersonGame);
        }
        else if(GameEntry.Data.Cache.CurrCourseType == Course.CourseTypeHitNail)
        { 
            //节奏挑战者
            GameEntry.UI.CloseUIForm(UIFormId.UIGameLoading);
            GameEntry.UI.OpenUIForm(UIFormId.UI_HitNailGame);
        }
        
    }

    private IEnumerator LoadFromNet()
    {
        // retryCount grows on every call, including the restarts below, so the message shows the
        // attempt number.
        retryCount++;

        GameEntry.Log(LogCategory.RESOURCE, "load from net; name:" + musicName);
        var loadNotationJson = true;
        if (GameEntry.Data.Cache.CurrCourseType == Course.CourseTypePk && GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.Speed)
        {
            loadNotationJson = false;
        }
        else if (GameEntry.Data.Cache.CurrCourseType == Course.CourseTypePk && GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkSpeed)
        {
            loadNotationJson = false;
        }
        if (loadNotationJson)
        {
            using (var uwr = UnityWebRequest.Get(urlJson))
            {
                uwr.SendWebRequest();

                do
                {
                    // Yields each frame while the json downloads so the UI keeps updating.
                    yield return null;
                } while (!uwr.isDone);

                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    GameEntry.LogError(uwr.error);
                }

                // The file is written only when the request succeeded with data; otherwise the
                // whole download restarts, including the json if it had already been saved.
                if (uwr.isDone && !uwr.isNetworkError && !uwr.isHttpError && uwr.downloadHandler != null && uwr.downloadHandler.data != null)
                {
                    var fileInfo = new FileInfo(SavePath() + "/" + fileJson);
                    // FileInfo.Create overwrites any existing file of that name.
                    var fileStream = fileInfo.Create();

                    fileStream.Write(uwr.downloadHandler.data, 0, uwr.downloadHandler.data.Length);
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream.Dispose();
                }
                else
                {
                    // The new LoadFromNet is started before the message is hidden, and this
                    // coroutine then ends.
                    TxtMessage.SetText("网络错误，正在重试第" + retryCount + "次");
                    TxtMessage.gameObject.SetActive(true);
                    yield return new WaitForSeconds(2);
                    StartCoroutine(LoadFromNet());
                    TxtMessage.gameObject.SetActive(false);
                    yield break;
                }
            }
        }

        if (!string.IsNullOrEmpty(urlMp3))
        {
            // The mp3 is requested as an audio clip, but only the raw downloaded bytes are saved;
            // decoding happens later in LoadFromLocal.
            using (var uwr = UnityWebRequestMultimedia.GetAudioClip(urlMp3, AudioType.MPEG))
            {
                uwr.SendWebRequest();

                do
                {
                    // Download progress maps onto 0–90 percent, e.g. downloadProgress 0.5 shows
                    // 45%; the last 10 percent belongs to the conversion in LoadFromLocal.
                    TxtProgress.SetText(string.Format("{0:F0}% " + GameEntry.Localization.GetString("GameLoading.GameLoading"), (uwr.downloadProgress * 90)));
                    yield return null;
                } while (!uwr.isDone);
                TxtProgress.SetText(string.Format("90% " + GameEntry.Localization.GetString("GameLoading.GameLoading")));
                // Hands the bar position to LoadFromLocal so its progress loop does not jump back
                // to 0.
                progress = 90;
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    GameEntry.LogError(uwr.error);
                }
                if (uwr.isDone && !uwr.isNetworkError && !uwr.isHttpError && uwr.downloadHandler != null && uwr.downloadHandler.data != null)
                {
                    var fileInfo = new FileInfo(SavePath() + "/" + fileMp3);
                    var fileStream = fileInfo.Create();

                    fileStream.Write(uwr.downloadHandler.data, 0, uwr.downloadHandler.data.Length);
                    fileStream.Flush();
                    fileStream.Close();
                    fileStream.Dispose();
                }
                else
                {
                    TxtMessage.SetText("网络错误，正在重试第" + retryCount + "次");
                    TxtMessage.gameObject.SetActive(true);
                    yield return new WaitForSeconds(2);
                    StartCoroutine(LoadFromNet());
                    TxtMessage.gameObject.SetActive(false);
                    yield break;
                }
            }
        }

        GameEntry.Log(LogCategory.RESOURCE, "load from net " + musicName + " done");

        // Both files are now cached, so the shared local path does the parsing, conversion and
        // form routing.
        StartCoroutine(LoadFromLocal());
    }
}
