/*
 * Shows one history item. The caller supplies the view model, as HistoryPage does for the selected
 * item.
 */
using IXLANO.GALTAZO.Scanner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXLANO.GALTAZO.Scanner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryItemDetailPage : ContentPage
    {
        public HistoryItemDetailPage(HistoryItemDetailViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;
        }
    }
}
