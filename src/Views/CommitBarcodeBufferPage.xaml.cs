/*
 * Builds its own view model when constructed and binds the page to it; each time the page appears,
 * it refreshes mode info and then awaits location determination.
 */
using IXLANO.GALTAZO.Scanner.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXLANO.GALTAZO.Scanner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommitBarcodeBufferPage : ContentPage
    {
        CommitBarcodeBufferViewModel viewModel;

        public CommitBarcodeBufferPage()
        {
            InitializeComponent();

            viewModel = new CommitBarcodeBufferViewModel();

            BindingContext = viewModel;
        }

        /// <summary>
        /// Runs on every appearance, not just the first, so both refreshes repeat each time the
        /// page is shown.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            viewModel.UpdateModeInfo();

            await viewModel.DetermineLocation();
        }
    }
}
