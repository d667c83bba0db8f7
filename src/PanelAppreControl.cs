/*
 * Runs the appreciation screen: taking a photo with the Android camera plugin, previewing it,
 * uploading it as a PNG with the stored UID, and opening the writings list page in an in-app
 * browser. Camera results arrive through CameraShotEventListener events, which are attached only
 * while the component is enabled. OnImageLoad fills byt and upLoadFile posts it, so a photo has to
 * load before an upload. The Animator bool MSubPanelOn slides the camera and works sub-panels in
 * and out.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using BestHTTP;
using CameraShot;
using TheNextFlow.UnityPlugins;

public class PanelAppreControl : MonoBehaviour
{

    public string deviceName;
    public GameObject camPanel;
    public GameObject worksPanel;
    public RawImage rawImage;
    public Button UploadBtn;
    private Animator camAni;
    private Animator worksAni;
    private WWW www;
    private WWWForm form;
    private string uploadUrl;
    private byte[] byt;
    /// <summary>
    /// The server URL is read when the component is created; the uid is appended each time
    /// BtnAppreOnclick runs.
    /// </summary>
    private string AppreUrl = GlobalVar.UserID.serverURL + "writingListPage&uid=";

    /// <summary>
    /// Paired with OnDisable, so each handler is attached once per enable and never fires on a
    /// disabled component.
    /// </summary>
    private void OnEnable()
    {
        CameraShotEventListener.onImageSaved += OnImageSaved;
        CameraShotEventListener.onImageLoad += OnImageLoad;
        CameraShotEventListener.onError += OnError;
        CameraShotEventListener.onCancel += OnCancel;
        Debug.Log("赏析界面的uid = " + PlayerPrefs.GetString("UID"));
        
    }

    private void OnDisable()
    {
        CameraShotEventListener.onImageSaved -= OnImageSaved;
        CameraShotEventListener.onImageLoad -= OnImageLoad;
        CameraShotEventListener.onError -= OnError;
        CameraShotEventListener.onCancel -= OnCancel;
    }

    private void Start()
    {

        camAni = camPanel.GetComponent<Animator>();
        worksAni = worksPanel.GetComponent<Animator>();
        Debug.Log("赏析界面的uid = " + PlayerPrefs.GetString("UID"));
    }

    private void OnImageSaved(string path)
    {
    }

    private void OnImageLoad(string path, Texture2D tex)
    {
        // Keeps the PNG bytes for upLoadFile, then opens the camera sub-panel with the photo as
        // preview.
        byt = tex.EncodeToPNG();
        if (byt != null)
        {
            camAni.SetBool("MSubPanelOn", true);
            rawImage.GetComponent<RawImage>().texture = tex;
        }

    }

    public void upLoadFile()
    {
        // Stays disabled until a network error in WaitForRequestUploadFile or the next TakePhoto,
        // so a successful upload cannot be sent twice.
        UploadBtn.enabled = false;

        var uploadUrl = GlobalVar.UserID.serverURL + "uploadWriting";

        form = new WWWForm();
        form.AddField("uid", PlayerPrefs.GetString("UID"));
        Debug.Log("上传图片的uid=" + PlayerPrefs.GetString("UID"));
        // Sent as a multipart file field named "image" with the file name "uploadImg.png".
        form.AddBinaryData("image", byt, "uploadImg.png", "image");
        www = new WWW(uploadUrl, form);
        StartCoroutine(WaitForRequestUploadFile(www));
    }

    /// <summary>
    /// BestHTTP handler for an upload reply. On success it closes the camera sub-panel only after
    /// the dialog's OK is pressed.
    /// </summary>
    private void OnUploadRequestFinished(HTTPRequest uploadRequest, HTTPResponse uploadResponse)
    {
        if (uploadResponse == null)
        {
            return;
        }
        JsonData jd = JsonMapper.ToObject(uploadResponse.DataAsText);

        string msg = (string)jd["msg"];
        if (msg == "请求成功")
        {
            //成功
            Debug.Log("上传图片成功" + www.error);
            MobileNativePopups.OpenAlertDialog(string.Empty, "上传图片成功", "OK", () =>
            {
                camAni.SetBool("MSubPanelOn", false);
            });
        }
    }

    private void OnError(string errorMsg)
    {
    }

    private void OnCancel()
    {
    }

    public void startCam()
    {
        Debug.Log("这是赏析页面的拍照->进入拍照页面按钮。");
    }

    public void MyWorks()
    {
        worksAni.SetBool("MSubPanelOn", true);
    }

    public void TakePhoto()
    {
        // Re-enables upload for the new photo; the image comes back through the onImageLoad event.
        UploadBtn.enabled = true;
        AndroidCameraShot.GetTexture2DFromCamera(true, 1, 1);
    }

    public void BackToPanel()
    {
        worksAni.SetBool("MSubPanelOn", false);
        camAni.SetBool("MSubPanelOn", false);
    }

    //POST 请求上传文件
    private System.Collections.IEnumerator WaitForRequestUploadFile(WWW www)
    {
        print("调 用了WaitForRequestUploadFile");
        yield return www;

        print(www.text);
        if (www.error != null)
        {
            Debug.Log("上传文件失败" + www.error);
            UploadBtn.enabled = true;
        }
        else
        {
            print(www.text);
            JsonData jd = JsonMapper.ToObject(www.text);
            string msg = (string)jd["msg"];
            if (msg == "请求成功")
            {
                //成功
                Debug.Log("上传图片成功" + www.error);
                MobileNativePopups.OpenAlertDialog(string.Empty, "上传图片成功", "OK", () =>
                {
                });
                // Unlike the BestHTTP handler, this closes the sub-panel at once, without waiting
                // for the dialog to be dismissed.
                camAni.SetBool("MSubPanelOn", false);
            }
        }
    }

    public void BtnAppreOnclick()
    {
        InAppBrowser.DisplayOptions mDisplayOptions;
        mDisplayOptions = new InAppBrowser.DisplayOptions();
        mDisplayOptions.displayURLAsPageTitle = false;
        mDisplayOptions.backButtonText = "返回";
        mDisplayOptions.pageTitle = "赏析列表";
        mDisplayOptions.barBackgroundColor = "#F7F3E7";
        mDisplayOptions.textColor = "#000000";
        // Opens the writings list for the stored UID, with a "返回" back button and a fixed title
        // and colours.
        InAppBrowser.OpenURL(AppreUrl + PlayerPrefs.GetString("UID"), mDisplayOptions);
    }
}
