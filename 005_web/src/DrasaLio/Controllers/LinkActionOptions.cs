using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// The link action a user clicked in a report: the plugin that runs it and the value clicked
    /// </summary>
    public class LinkActionOptions
    {
        /// <summary>
        /// The ID of the report the link is in
        /// </summary>
        public Guid ParentID { get; set; }

        /// <summary>
        /// The ID of the link action plugin
        /// </summary>
        public Guid PluginID { get; set; }

        /// <summary>
        /// The value of the field clicked
        /// </summary>
        public object Value { get; set; }
    }
}
