/*
 * Loads the recent-operations list. The load command clears Items, fetches history from the data
 * store and adds each entry, with IsBusy guarding against overlapping loads.
 */
using IXLANO.GALTAZO.Scanner.Models;
using IXLANO.GALTAZO.Scanner.Views;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    public class HistoryViewModel : BaseViewModel
    {
        public ObservableCollection<HistoryItem> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public HistoryViewModel()
        {
            Title = "Recent Operations";
            Items = new ObservableCollection<HistoryItem>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        async Task ExecuteLoadItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Items is cleared before the fetch, so a failed fetch leaves the list empty, and
                // the error only goes to debug output.
                Items.Clear();
                var trackLog = await DataStore.GetHistoryAsync(true);
                foreach (var log in trackLog)
                {
                    Items.Add(log);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
