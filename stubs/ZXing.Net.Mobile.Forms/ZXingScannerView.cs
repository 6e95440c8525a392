// Stand-in for ZXing.Net.Mobile.Forms' camera scanner view: no camera here, so the host
// delivers the decoded text through ScanText.
using System;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public event Action<Result> OnScanResult;

        /// <summary>
        /// What the camera would report on decoding text; ignored unless scanning.
        /// </summary>
        public void ScanText(string text)
        {
            if (IsScanning)
            {
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.CODE_128));
            }
        }
    }
}
