/*
 * Shows a challenge QR code fetched from the server and lets the player either save a cropped
 * screenshot of the panel or start the game. On open it localizes the labels and sends a request
 * built from the cached PK data, course and music. The reply stores the QR URL and challenge id
 * and loads the image into ImgQRCode. Saving first asks for a directory. A coroutine then captures
 * the screen after rendering, crops it to UIRect, writes a PNG to persistent storage and copies it
 * into the chosen directory. The Challenge button closes this form and opens game loading with the
 * cached MIDI and music URLs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeQRCodeForm : UIFormBase, ILoadSprite {
    [SerializeField] Button BtnSavePicture;
    [SerializeField] Button BtnChallenge;
    [SerializeField] Text TxtTitle;

    [SerializeField] Image ImgQRCode; //二维码图片
    [SerializeField] RectTransform UIRect; //界面区域
    /// <summary>
    /// Set from the server reply's QrCode; the same URL is passed to LoadSprite to fill ImgQRCode.
    /// </summary>
    string qrCodeUrl;

    protected override void OnOpen (object userData) {
        base.OnOpen (userData);
        TxtTitle.SetText (GameEntry.Localization.GetString ("Challenge.StartChallenge"));
        BtnSavePicture.GetComponentInChildren<Text> ().text = GameEntry.Localization.GetString ("Challenge.SavePicture");
        BtnChallenge.GetComponentInChildren<Text> ().text = GameEntry.Localization.GetString ("Challenge.ToChallenge");
        UpdateQRCodeGenerate ();
    }

    private void UpdateQRCodeGenerate () {
        // Game type defaults to speed and becomes rhythm only when the cached PK course is the
        // rhythm course; CourseType in the request is fixed at 2.
        int gameType = CourseType.Speed;
        if (GameEntry.Data.Cache.CurrentPkData.PkCourseType == PkCourse.PkRhythm) {
            gameType = CourseType.Rhythm;
        }
        GameEntry.Http.SendProto (new ChallengeQRCodeProto () {
            CourseType = 2,
            GameType = gameType,
            Level = GameEntry.Data.Cache.CurrentPkData.GameLevel,
            CourseId = GameEntry.Data.Cache.CourseId,
            MusicId = GameEntry.Data.Cache.MusicId
        }, args => {
            RetValue.Pass (args, jsonString => {
                RetChallengeQRCodeProto.GetEntity (jsonString, proto => {
                    qrCodeUrl = proto.QrCode;
                    // ChallengeId is cached only when this reply arrives, so anything reading it
                    // afterwards depends on the request having completed.
                    GameEntry.Data.Cache.ChallengeId = proto.Id;
                    this.LoadSprite (ImgQRCode, proto.QrCode);
                });
            });
        });
    }

    private void OnSavePictureClick () {
        OpenFileWindow.SelectDir (onSelectDir);
    }

    void onSelectDir (string dir) {
        // A null or empty directory, for example from a cancelled picker, shows the fail tip and
        // no capture is started.
        if (string.IsNullOrEmpty (dir)) {
            GameEntry.UI.OpenTipForm (GameEntry.Localization.GetString ("Challenge.AlbumSaveFail"), 1.0f);
            return;
        }
        StartCoroutine (CaptureByUI (UIRect, dir));
    }

    public IEnumerator CaptureByUI (RectTransform uiRect, string saveDir = "") {
        // ReadPixels must run after the frame has rendered, otherwise the back buffer would not
        // yet hold the finished UI.
        yield return new WaitForEndOfFrame ();
        Texture2D screenshotTexture = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
        screenshotTexture.Apply ();
        float scaleFactor = GameEntry.UI.MainCanvas ().scaleFactor;
        // The rect converts the UI rect and its anchored positions from canvas units to screen
        // pixels, assuming the parent's anchors sit at screen centre; the +1 trims the border
        // pixel. Example: scale 2, width 300 gives a 600-pixel-wide crop.
        Rect rect = new Rect (uiRect.anchoredPosition.x * scaleFactor + Screen.width / 2 + uiRect.rect.xMin * scaleFactor + 1, (uiRect.parent.GetComponent<RectTransform> ().anchoredPosition.y + uiRect.anchoredPosition.y) * scaleFactor + Screen.height / 2 + uiRect.rect.yMin * scaleFactor + 1,
            uiRect.sizeDelta.x / Screen.width * screenshotTexture.width * scaleFactor, uiRect.sizeDelta.y / Screen.height * screenshotTexture.height * scaleFactor);
        Texture2D croppedTexture = new Texture2D ((int) rect.width, (int) rect.height, TextureFormat.RGB24, false);
        // GetPixels counts from the bottom-left, which matches the screen-space origin of the rect
        // computed above.
        Color[] pixels = screenshotTexture.GetPixels ((int) rect.x, (int) rect.y, (int) rect.width, (int) rect.height);
        croppedTexture.SetPixels (pixels);
        croppedTexture.Apply ();
        byte[] bytes = croppedTexture.EncodeToPNG ();
        // The timestamp has one-second resolution, so two saves within the same second share a
        // name, and the overwrite flag on the copy below replaces the earlier file.
        string fileName = "Screenshot_" + System.DateTime.Now.ToString ("yyyy-MM-dd_HH-mm-ss") + ".png";
        string savePath = Path.Combine (Application.persistentDataPath, fileName);
        File.WriteAllBytes (savePath, bytes);
        Destroy (screenshotTexture);
        Destroy (croppedTexture);
        Debug.Log (saveDir);
        // Success is judged by the PNG existing in persistent storage; it is then copied into the
        // chosen directory before the success tip appears.
        if (File.Exists (savePath)) {
            File.Copy (savePath, Path.Combine (saveDir, fileName), true);
            GameEntry.UI.OpenTipForm (GameEntry.Localization.GetString ("Challenge.AlbumSaveSuccess"), 1.0f);
        } else {
            GameEntry.UI.OpenTipForm (GameEntry.Localization.GetString ("Challenge.AlbumSaveFail"), 1.0f);
        }
        yield return null;
    }

    protected override void OnBtnClick (GameObject go) {
        base.OnBtnClick (go);
        // The switch dispatches on the clicked object's name from the prefab; other names get only
        // the base handling.
        switch (go.name) {
            case "Challenge":
                GameEntry.UI.CloseUIForm (UIFormId.UI_ChallengeQRCode);
                //进入游戏
                GameEntry.Data.Cache.PlayingGame = true;
                // The pooled BaseParams is reset before its strings are set, so values left over
                // from its last use do not reach the loading form.
                GameEntry.UI.OpenUIForm (UIFormId.UIGameLoading, GameEntry.Pool.DequeueClassObject<BaseParams> ().Reset ().SetString (GameEntry.Data.Cache.MidiFileUrl, GameEntry.Data.Cache.MusicFileUrl));
                break;
            case "SavePicture":
                OnSavePictureClick ();
                break;
        }
    }
}
