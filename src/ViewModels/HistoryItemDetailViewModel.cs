/*
 * Holds one history item for a detail page and uses its Text as the title; both may be null.
 */
using IXLANO.GALTAZO.Scanner.Models;

namespace IXLANO.GALTAZO.Scanner.ViewModels
{
    public class HistoryItemDetailViewModel : BaseViewModel
    {
        public HistoryItem Item { get; set; }
        public HistoryItemDetailViewModel(HistoryItem item = null)
        {
            Title = item?.Text;
            Item = item;
        }
    }
}
