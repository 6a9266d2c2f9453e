using DevExpress.Drawing;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// The export, e-mail and upload settings of a report or batch report
    /// </summary>
    public class ReportExportOptionsModel : WrapperBase<IReportExportOptions>
    {
        public ReportExportOptionsModel()
        {
            this.Recipients = new List<string>();
            this.CCRecipients = new List<string>();
            this.BCCRecipients = new List<string>();
        }

        public ReportExportOptionsModel(IReportExportOptions underlyingmodel, IReportBase report, ISecurity security) : base(underlyingmodel)
        {
            this.ReportID = report.ID.ToString();
            this.ReportName = report.Name;
            this.FileType = underlyingmodel.Type;
            this.Type = underlyingmodel.Type.ToString();
            this.FileNameNoType = (underlyingmodel as ReportExportOptions)?.FileNameNoType ?? underlyingmodel.FileName;
            this.Recipients = underlyingmodel.Recipients.ToList();
            this.CCRecipients = underlyingmodel.CCRecipients.ToList();
            this.BCCRecipients = underlyingmodel.BCCRecipients.ToList();
        }

        public override void SetModelProperties(IReportExportOptions underlyingmodel)
        {
            base.SetModelProperties(underlyingmodel);
            underlyingmodel.Type = string.IsNullOrEmpty(this.Type) ? this.FileType : (FileTypes)Enum.Parse(typeof(FileTypes), this.Type);
            underlyingmodel.FileName = this.FileNameNoType;

            underlyingmodel.Recipients.Clear();
            this.Recipients?.Where(x => !string.IsNullOrEmpty(x)).ToList().ForEach(x => underlyingmodel.Recipients.Add(x));
            underlyingmodel.CCRecipients.Clear();
            this.CCRecipients?.Where(x => !string.IsNullOrEmpty(x)).ToList().ForEach(x => underlyingmodel.CCRecipients.Add(x));
            underlyingmodel.BCCRecipients.Clear();
            this.BCCRecipients?.Where(x => !string.IsNullOrEmpty(x)).ToList().ForEach(x => underlyingmodel.BCCRecipients.Add(x));
        }

        public string ReportID { get; set; }

        public string ReportName { get; set; }

        /// <summary>
        /// Set when the options are to be saved with the report, not only used for this export
        /// </summary>
        public bool NeedSave { get; set; }

        public FileTypes FileType { get; set; }

        /// <summary>
        /// The name of the file type (a <see cref="FileTypes" /> member)
        /// </summary>
        public string Type { get; set; }

        public DXFileType? DXFileType { get; set; }

        public string FileNameNoType { get; set; }

        public bool AddTimestamp { get; set; }

        public string Author { get; set; }

        public List<string> Recipients { get; set; }

        public List<string> CCRecipients { get; set; }

        public List<string> BCCRecipients { get; set; }

        public bool CreateTabbedDocument { get; set; }

        public bool DisplayAfterCreation { get; set; }

        public string EmailBody { get; set; }

        public string FTPFolder { get; set; }

        public string FTPPassword { get; set; }

        public string FTPServer { get; set; }

        public string FTPUserName { get; set; }

        public Guid? GetEmailAddressFrom { get; set; }

        public string GroupName { get; set; }

        public DXImageFormat ImageFormat { get; set; }

        public string Keywords { get; set; }

        public bool OutputEachGroupToSeparateFile { get; set; }

        public string Password { get; set; }

        public string PrinterName { get; set; }

        public string Producer { get; set; }

        public string SeparatorCharacter { get; set; }

        public string Subject { get; set; }

        public string Title { get; set; }
    }
}
