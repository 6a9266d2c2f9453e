namespace DrasaLio
{
    public class HelpMapping : IHelpMapping
    {
        /// <summary>
        /// Gets or sets the name for the wizard.
        /// </summary>
        /// <value>The name of the wizard.</value>
        public string WizardName { get; set; }
        /// <summary>
        /// Gets or sets the step for the wizard.
        /// </summary>
        /// <value>The step.</value>
        public int Step { get; set; }
        /// <summary>
        /// Gets or sets the file name for the help file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }
    }
}
