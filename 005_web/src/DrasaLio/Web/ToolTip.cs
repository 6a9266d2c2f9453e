namespace DrasaLio.Web {
    /// <summary>
    /// A tooltip for a field of a configuration page, taken from the description of the property behind it
    /// </summary>
    public class ToolTip {
        /// <summary>
        /// The name of the field the tooltip belongs to
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// The text shown in the tooltip
        /// </summary>
        public string Text { get; set; }
    }
}
