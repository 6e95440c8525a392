/*
 * One entry of the in-memory history, which HistoryPage opens on its own detail page.
 */
namespace IXLANO.GALTAZO.Scanner.Models
{
    public class HistoryItem
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
