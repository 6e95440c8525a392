using IXLANO.GALTAZO.Scanner.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace IXLANO.GALTAZO.Scanner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(ModeID), "mode")]
    public partial class ScannerPage : ContentPage
    {
        private ScannerViewModel m_ViewModel;

        public string ModeID { get; set; }

        public Entry BarcodeEntry { get { return barcodeEntry; } }

        public ScannerPage()
        {
            InitializeComponent();

            m_ViewModel = new ScannerViewModel(this);
            this.BindingContext = m_ViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The mode comes from the "mode" query, so mode info is refreshed on every appearance
            // before the buffer is loaded.
            m_ViewModel.UpdateModeInfo();
            m_ViewModel.UpdateBarcodeScanner();
            m_ViewModel.LoadBarcodeBuffer();
            m_ViewModel.UpdateBufferInfo();

            App.GlobalState.IsScannerPageActive = true;
            // The scan tab and a page pushed from the main menu are separate instances; scans go
            // to the one shown.
            ((App)App.Current).ScannerPage = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            App.GlobalState.IsScannerPageActive = false;
        }

        private async void BarcodeEntry_Unfocused(object sender, FocusEventArgs e)
        {
        }

        public void AddBarcodeToBuffer(string barcode)
        {
            m_ViewModel.Barcode = barcode;
            m_ViewModel.AddBarcodeToBufferCommand.Execute(null);
        }

        /// <summary>
        /// The camera decodes off the UI thread; Barcode is set and the command run on the main
        /// thread because they change bound, UI-visible state, and so a quick second scan cannot
        /// overwrite Barcode before the first command runs.
        /// </summary>
        private async void Handle_OnScanResult(Result result)
        {
            if (result != null)
            {
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        m_ViewModel.Barcode = result.Text;
                        m_ViewModel.AddBarcodeToBufferCommand.Execute(null);
                    });
                });
            }
        }

        void barcodeEntry_Completed(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(barcodeEntry.Text))
            {
                // Queued rather than run inline so the Completed handler returns first; the
                // command reads Barcode, which the TwoWay binding on the entry keeps current.
                Device.BeginInvokeOnMainThread(() =>
                {
                    m_ViewModel.AddBarcodeToBufferCommand.Execute(null);
                });

                // Focus returns to the entry so the next code can be typed straight away.
                barcodeEntry.Focus();
            }
        }
    }
}
