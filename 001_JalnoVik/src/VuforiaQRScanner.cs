/*
 * Decodes QR codes from Vuforia camera frames with ZXing and passes the text to the scene script.
 * Update first requests grayscale frames, then binarizes each frame for the reader.
 */
using System;
using UnityEngine;
using Vuforia;
using ZXing;
using ZXing.QrCode;

[AddComponentMenu("System/VuforiaQRScanner")]
public class VuforiaQRScanner : MonoBehaviour
{
  public VuforiaBehaviour vuforia;
  public QRSceneScript qrSceneScript;

  public string currQRCode = string.Empty;
  private QRCodeReader reader = new QRCodeReader();
  private bool initGray = false;
  private BinaryBitmap bitmap;
  private Result data;

  void Update()
  {
    if (vuforia == null) return;

    if (vuforia.enabled && !initGray)
    {
      // Set before queueing so the request is queued only once, and the queued call stores whether
      // it succeeded, so a failure lets a later frame retry.
      initGray = true;
      Loom.QueueOnMainThread(() =>
      {
        initGray = CameraDevice.Instance.SetFrameFormat(Vuforia.Image.PIXEL_FORMAT.GRAYSCALE, true);
      }, 0.25f);
    }

    if (vuforia.enabled && CameraDevice.Instance != null && initGray)
    {
      Vuforia.Image temp = CameraDevice.Instance.GetCameraImage(Vuforia.Image.PIXEL_FORMAT.GRAYSCALE);


      if (temp != null)
      {
        try
        {
          bitmap = new BinaryBitmap(new ZXing.Common.HybridBinarizer(new ZXing.RGBLuminanceSource(
                  temp.Pixels, temp.BufferWidth, temp.BufferHeight, true)));


          data = reader.decode(bitmap);
          if (data != null)
          {
            Result found = data;
            Loom.QueueOnMainThread(() =>
            {
              // Only QR results update currQRCode and reach the scene script.
              if (found.BarcodeFormat == ZXing.BarcodeFormat.QR_CODE)
              {
                currQRCode = found.Text;
                qrSceneScript.QRCodeFound(currQRCode);
              }
            });
          }
        }
        catch (Exception e)
        {
          Debug.Log("error " + e.Message);
        }
      }
    }
  }
}
