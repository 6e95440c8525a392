/*
 * Lists the history. A HistoryViewModel made with the page is its binding context, and its load
 * command runs each time the page appears, so the list reloads whenever the page is shown again. A
 * selected row opens that item's detail page on the navigation stack.
 */
using IXLANO.GALTAZO.Scanner.Models;
using IXLANO.GALTAZO.Scanner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXLANO.GALTAZO.Scanner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryPage : ContentPage
    {
        HistoryViewModel viewModel;

        public HistoryPage()
        {
            InitializeComponent();

            viewModel = new HistoryViewModel();
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            viewModel.LoadItemsCommand.Execute(null);
        }

        async void OnItemSelected(object sender, SelectionChangedEventArgs args)
        {
            // Empty selections are skipped, including the one raised when SelectedItem is cleared
            // below.
            if (args.CurrentSelection.Count > 0 && args.CurrentSelection[0] is HistoryItem item)
            {
                // Cleared, so the same row can be opened again.
                ((CollectionView)sender).SelectedItem = null;

                await Navigation.PushAsync(new HistoryItemDetailPage(new HistoryItemDetailViewModel(item)));
            }
        }
    }
}
