// Stand-in for the QR scanner asset (DeviceCameraController, QRCodeDecodeController): the camera
// is the WebCamTexture stand-in; frames are decoded with the ZXing.Net package. Not the asset.
using System.Collections;
using UnityEngine;
using ZXing;
using ZXing.Common;

public class DeviceCameraController : MonoBehaviour
{
    public WebCamTexture cameraTexture = new WebCamTexture();

    public IEnumerator CamCon()
    {
        cameraTexture.Play();
        while (!cameraTexture.didUpdateThisFrame) yield return null;
    }

    public void StopWork()
    {
        if (cameraTexture != null && cameraTexture.isPlaying) cameraTexture.Stop();
    }
}

public class QRCodeDecodeController : MonoBehaviour
{
    public delegate void QRScanFinished(string str);
    public event QRScanFinished onQRScanFinished;
    public DeviceCameraController e_DeviceController;
    bool decoded;

    void Start()
    {
        if (e_DeviceController == null) e_DeviceController = FindObjectOfType<DeviceCameraController>();
    }

    void Update()
    {
        if (decoded || e_DeviceController == null) return;
        var cam = e_DeviceController.cameraTexture;
        if (cam == null || !cam.didUpdateThisFrame) return;
        var text = Decode(cam);
        if (text == null) return;
        decoded = true;
        onQRScanFinished?.Invoke(text);
    }

    public void Reset() { decoded = false; }

    static string Decode(Texture tex)
    {
        var src = new RGBLuminanceSource(Texture.FlipRows(tex.rgba, tex.width, tex.height), tex.width, tex.height, RGBLuminanceSource.BitmapFormat.RGBA32);
        var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { TryHarder = true, PossibleFormats = new[] { BarcodeFormat.QR_CODE } } };
        return reader.Decode(src)?.Text;
    }

    public static string DecodeByStaticPic(Texture2D tex) { return tex == null ? null : Decode(tex); }
}
