namespace Browser.PrinterControl.Models
{
    /// <summary>
    /// The margins are kept as strings, and whatever reads them converts them to numbers.
    /// </summary>
    public class PrinterConfig
    {
        public string Name { get; set; }
        public string leftMargin { get; set; }
        public string TopMargin { get; set; }
        public bool isPreUse { get; set; }
        public string type { get; set; }
    }
}
