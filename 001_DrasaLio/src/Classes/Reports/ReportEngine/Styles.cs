namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// A class to carry paragraph styles that can be modified by a report
    /// </summary>
    public class Styles
    {
        /// <summary>
        /// Default paragraph style for the report
        /// </summary>
        public string StyleName { get; set; }

        /// <summary>
        /// Odd numbered paragraph style for the report
        /// </summary>
        public string OddStyleName { get; set; }

        /// <summary>
        /// Even numbered paragraph style for the report
        /// </summary>
        public string EvenStyleName { get; set; }

        public Styles()
        {
            this.StyleName = "";
            this.OddStyleName = "";
            this.EvenStyleName = "";
        }
    }
}
