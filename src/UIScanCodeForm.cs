/*
 * Reads a challenge QR code from the device camera or from an image picked from the gallery, using
 * one shared ZXing BarcodeReader. OnOpen starts the first webcam into the RawImage; Update decodes
 * a camera frame every twelfth call, and the gallery path loads the picked file through
 * UnityWebRequest and decodes it once. Any decoded text goes into url and then processUrl, which
 * asks the server which challenge it names. The processing flag acts as a shared lock: while it is
 * true, neither Update nor the gallery button starts a new decode.
 */
using System.Collections;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using ZXing;
using PridaVia;

public class UIScanCodeForm : UIFormBase
{
    IBarcodeReader barcodeReader = new BarcodeReader();
    public Camera QRCamera;
    WebCamTexture WebCameraTexture;
    public RawImage CameraTexture;
    int count;

    string url;
    /// <summary>
    /// Set when a decode or gallery pick starts; cleared on failure, after the ResetStates wait, or
    /// when a challenge is confirmed.
    /// </summary>
    bool processing;

    #region UIForm lifecycle


    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        // Cleared on every open so scanning can start even if the flag was left set when the form
        // last closed.
        processing = false;
        QRCamera.transform.localPosition = Vector3.zero;
        QRCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);

        var devices = WebCamTexture.devices;
        if (devices.Count() > 0)
        {
            // Only devices[0] is used; 1100 by 600 is the requested size, and Update passes the
            // texture's actual width and height to the decoder.
            WebCameraTexture = new WebCamTexture(devices[0].name, 1100, 600);
            CameraTexture.texture = WebCameraTexture;
            WebCameraTexture.Play();
        }
        else
        {
            PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Challenge.CameraNotFound"), 1.0f);
        }
        url = "";
    }

    private void processUrl()
    {
        if (string.IsNullOrEmpty(url)) return;
        processing = true;

        var infoProto = new ChallengeInfoProto();
        infoProto.Url = url;
        PridaVia.GameEntry.Http.SendProto(infoProto, (PridaVia.HttpCallBackArgs args) =>
        {
            RetValue.Pass(args, (value) =>
            {
                RetChallengeInfoProto.GetEntity(value, (proto) =>
                {
                    if (proto.CourseId > 0)   //识别到挑战课程
                    {
                        // Only Speed and Rhythm challenges go on; any other type shows a tip,
                        // clears url and starts the three-second ResetStates cooldown, so the same
                        // code is not decoded again at once.
                        if (proto.GameType != CourseType.Speed && proto.GameType != CourseType.Rhythm)
                        {
                            PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Challenge.GameTypeNotSupported"), 1);
                            url = "";
                            StartCoroutine(ResetStates());
                            return;
                        }

                        PridaVia.GameEntry.UI.OpenDialogForm(PridaVia.DialogFormType.Confirm, PridaVia.GameEntry.Localization.GetString("Challenge.StartChallengeInfo"), PridaVia.GameEntry.Localization.GetString("Dialog.Title"), () =>
                        {
                            // The cache is reset and filled only if the user confirms. TotalScore
                            // is set from TimeUnit for Speed challenges alone. processing is
                            // cleared before this form closes and the loading form opens with the
                            // MIDI and music URLs.
                            PridaVia.GameEntry.Data.Cache.CurrentPkData.Reset();
                            if (proto.GameType == CourseType.Speed)
                                PridaVia.GameEntry.Data.Cache.CurrentPkData.PkCourseType = PkCourse.PkSpeed;
                            else
                                PridaVia.GameEntry.Data.Cache.CurrentPkData.PkCourseType = PkCourse.PkRhythm;

                            PridaVia.GameEntry.Data.Cache.CurrCourseType = Course.CourseTypePk;
                            PridaVia.GameEntry.Data.Cache.MusicId = proto.MusicId;
                            PridaVia.GameEntry.Data.Cache.ChallengeId = proto.Id;
                            PridaVia.GameEntry.Data.Cache.CurrentPkData.GameLevel = proto.Level;
                            if (proto.GameType == CourseType.Speed)
                                PridaVia.GameEntry.Data.Cache.CurrentPkData.TotalScore = proto.TimeUnit;
                            PridaVia.GameEntry.Data.Cache.MusicName = proto.MusicName;
                            PridaVia.GameEntry.Data.Cache.PlayingGame = true;
                            PridaVia.GameEntry.Data.Cache.CourseId = proto.CourseId;
                            PridaVia.GameEntry.Data.Cache.MidiFileUrl = proto.MidiFileUrl;
                            PridaVia.GameEntry.Data.Cache.MusicFileUrl = proto.MusicFileUrl;

                            processing = false;
                            PridaVia.GameEntry.UI.CloseUIForm(UIFormId.UI_ScanCode, null);
                            PridaVia.GameEntry.UI.OpenUIForm(UIFormId.UIGameLoading, PridaVia.GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetString(PridaVia.GameEntry.Data.Cache.MidiFileUrl, PridaVia.GameEntry.Data.Cache.MusicFileUrl));
                        }, () =>
                        {
                        });
                    }
                    else
                    {
                        PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Challenge.QRCodeInfoError"), 1.0f);
                        url = "";
                        StartCoroutine(ResetStates());
                    }

                });
            },()=> { StartCoroutine(ResetStates()); });
        });
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "ButtonGallery":
                OnGalleryClick();
                break;
        }
    }

    #region OnClick

    private void OnGalleryClick()
    {
        // Shares the lock with camera scanning: a pick cannot start while a camera result is being
        // checked, and camera decoding pauses while a pick is under way.
        if (processing) return;
        processing = true;

        NativeGallery.GetImageFromGallery((path) =>
        {
            if (path != null)
            {
                StartCoroutine(loadQrCode("file://" + path));
            }
            else
            {
                processing = false;
            }
        },"","image/*");
    }


    IEnumerator loadQrCode(string path)
    {
        // The using block disposes the request on every exit, including yield break. Each failure
        // branch below clears processing itself; only a decoded result keeps it set and hands over
        // to processUrl.
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(path))
        {
            yield return request.SendWebRequest();

            if (!request.isNetworkError && !request.isHttpError)
            {
                Texture2D tex = DownloadHandlerTexture.GetContent(request);
                if(tex==null)
                {
                   PridaVia.GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("Challenge.LoadImageFail"), 1.0f);
                    processing = false;
                    yield break;
                }

                var result = barcodeReader.Decode(tex.GetPixels32(), tex.width, tex.height);
                // GetPixels32 has already copied the pixels into the array passed to Decode, so
                // the texture can be destroyed right after decoding.
                Destroy(tex);
                if (result != null)
                {
                    url = result.Text;
                    processUrl();
                }
                else
                {
                    processing = false;
                }
            }
            else
            {
                processing = false;
            }
        }
    }

    IEnumerator ResetStates()
    {
        yield return new WaitForSeconds(3);
        processing = false;
    }
    #endregion
    void Update()
    {
        if (processing) return;
        // count++ compares the old value, so from 0 the test fails for old values 0 through 10 and
        // passes on the twelfth call, when the old value is 11. Resetting to 0 repeats the cycle,
        // giving one decode every 12 frames.
        if (count++ > 10)
        {
            count = 0;
            if (WebCameraTexture == null)
            {
                return;
            }
            // A failing GetPixels32 or Decode is only logged; the next attempt comes 12 frames
            // later.
            try
            {
                Color32[] pixels = WebCameraTexture.GetPixels32();
                var result = barcodeReader.Decode(pixels, WebCameraTexture.width, WebCameraTexture.height);
                if (result != null)
                {
                    url = result.Text;
                    processUrl();
                }
            }
            catch (Exception e)
            { Debug.Log("Error when capturing camera texture: " + e); }
        }

    }

    /// <summary>
    /// Stops and destroys the camera texture; OnOpen creates a new one on the next open.
    /// </summary>
    protected override void OnClose()
    {
        if (WebCameraTexture != null)
        {
            WebCameraTexture.Stop();
            Destroy(WebCameraTexture);
        }
    }
    #endregion
}
