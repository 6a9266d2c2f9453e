using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DrasaLio.SQLServices;
using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.Storage;
using DrasaLio.Security;

namespace DrasaLio.ReportEngine
{
  public enum SortDirection
  {
    [Description("ENUM_CAP_SORT_DIRECTION_ASCENDING")]
    Ascending,
    [Description("ENUM_CAP_SORT_DIRECTION_DESCENDING")]
    Descending,
    None
  };
  public enum ReportTypes
  {
    QuickReport,
    CrossTabReport, 
    Label,
    Chart,
    Dashboard,
    BatchReport,
    Quick = QuickReport,
    CrossTab = CrossTabReport,
    Crosstab = CrossTabReport,
    LabelReport = Label,
    Batch = BatchReport
  }
  public enum SQControlTypes
  {
    [Description("ENUM_CAP_SQCONTROLTYPES_SQLABEL")]
    Label,
    [Description("ENUM_CAP_SQCONTROLTYPES_SQBARCODE")]
    BarCode,
    [Description("ENUM_CAP_SQCONTROLTYPES_SQCHECKBOX")]
    CheckBox,
    [Description("ENUM_CAP_SQCONTROLTYPES_SQPICTUREBOX")]
    PictureBox,
    [Description("ENUM_CAP_SQCONTROLTYPES_SQRICHTEXT")]
    RichText,
    [Description("ENUM_CAP_SQCONTROLTYPES_SQZIPCODE")]
    ZipCode
  }
  public enum SummaryTypes
  {
    [Display(Name ="None")]
    [Description("ENUM_CAP_SUMMARYTYPE_NONE")]    
    None,
    [Display(Name = "Count")]
    [Description("ENUM_CAP_SUMMARYTYPE_COUNT")]
    Count,
    [Display(Name ="Count Distinct")]
    [Description("ENUM_CAP_SUMMARYTYPE_COUNTDISTINCT")]
    CountDistinct,
    [Display(Name = "Sum")]
    [Description("ENUM_CAP_SUMMARYTYPE_SUM")]
    Sum,
    [Display(Name = "Max")]
    [Description("ENUM_CAP_SUMMARYTYPE_MAX")]
    Max,
    [Display(Name = "Min")]
    [Description("ENUM_CAP_SUMMARYTYPE_MIN")]
    Min,
    [Display(Name = "Average")]
    [Description("ENUM_CAP_SUMMARYTYPE_AVERAGE")]
    Average,
    [Display(Name = "Concatenate")]
    [Description("ENUM_CAP_SUMMARYTYPE_CONCATENATE")]
    Concatenate,
    [Display(Name = "First")]
    [Description("ENUM_CAP_SUMMARYTYPE_FIRST")]
    First,
    [Display(Name = "Last")]
    [Description("ENUM_CAP_SUMMARYTYPE_LAST")]
    Last,
    DistinctCount = CountDistinct,
    Minimum = Min,
    Maximum = Max,
    sum = Sum
  };
  public enum TotalLocations
  { 
    [Description("ENUM_CAP_TOTALLOCATION_BEFOREVALUES")]
    BeforeValues,
    [Description("ENUM_CAP_TOTALLOCATION_AFTERVALUES")]
    AfterValues
  }
  public enum PercentOfTotalTypes
  { 
    None,
    Row,
    Column
  }
  public enum OrientationType
  { 
    [Description("ENUM_CAP_ORIENTATIONTYPE_AUTOMATIC")]
    Automatic,
    [Description("ENUM_CAP_ORIENTATIONTYPE_PORTRAIT")]
    Portrait,
    [Description("ENUM_CAP_ORIENTATIONTYPE_LANDSCAPE")]
    Landscape
  }
  public enum TextAlignment
  {
    [Description("ENUM_CAP_TEXTALIGNMENT_LEFT")]
    Left,
    [Description("ENUM_CAP_TEXTALIGNMENT_CENTER")]
    Center,
    [Description("ENUM_CAP_TEXTALIGNMENT_RIGHT")]
    Right,
    [Description("ENUM_CAP_TEXTALIGNMENT_JUSTIFIED")]
    Justified,
    TopJustify = Justified
  }
  public enum OutputTypes
  {
    [Description("ENUM_CAP_OUTPUTTYPE_EMAIL")]
    Email,
    [Description("ENUM_CAP_OUTPUTTYPE_FILE")]
    File,
    [Description("ENUM_CAP_OUTPUTTYPE_FTP")]
    FTP,
    [Description("ENUM_CAP_OUTPUTTYPE_CUSTOMPLUGIN")]
    Plugin,
    [Description("ENUM_CAP_OUTPUTTYPE_OPEN")]
    OPEN,
    EMAIL = Email,
    Custom = Plugin
  }
  public enum TopTypes
  {
    [Description("ENUM_CAP_TOPTYPE_NONE")]
    None, 
    [Description("ENUM_CAP_TOPTYPE_COUNT")]
    Count, 
    [Description("ENUM_CAP_TOPTYPE_PERCENT")]
    Percent,
    Top = Count
  }
  public enum RenderPlatforms
  { 
    WinForms,
    WPF,
    Web,
    Live = Web,
    AspNetCore = Web,
    Advanced = Web
  }
  public enum LegendDisplayTypes
  { 
    Value,
    Category,
    Both,
    LabelOnly = Category,
    LabelAndTotals = Both
  }
  public enum MessageReportTypes
  { 
    Information,
    Error,
    Fail = Error
  }
  public enum LinkedReportLocation
  { 
    GroupHeader,
    GroupFooter,
    ReportHeader, 
    ReportFooter,
    Above = ReportHeader,
    Below = ReportFooter,
    AboveChildren = GroupHeader,
    BelowChildren = GroupFooter
  }
  public enum LinkedReportTypes
  { 
    [Description("ENUM_CAP_LINKEDREPORTTYPE_EMBEDDED")]
    Embedded,
    [Description("ENUM_CAP_LINKEDREPORTTYPE_DRILLDOWN")]
    Drilldown,
    [Description("ENUM_CAP_LINKEDREPORTTYPE_DRILLTHROUGH")]
    Drillthrough,
    [Description("ENUM_CAP_LINKEDREPORTTYPE_SIDEBYSIDE")]
    SideBySide,
    [Description("ENUM_CAP_LINKEDREPORTTYPE_HEADERORFOOTER")]
    HeaderOrFooter
  }
  public enum LinkedReportParameterTypes
  {
    [Description("ENUM_CAP_LINKEDREPORTPARAMETERTYPE_FILTERCONDITION")]
    FilterCondition,
    [Description("ENUM_CAP_LINKEDREPORTPARAMETERTYPE_FIELD")]
    Field,
    [Description("ENUM_CAP_LINKEDREPORTPARAMETERTYPE_IGNORE")]
    Ignore,
    ChartField = Field
  }
  public enum LinkedActionTypes
  { 
    [Description("ENUM_CAP_LINKEDACTIONTYPE_NONE")]
    None,
    [Description("ENUM_CAP_LINKEDACTIONTYPE_EMAIL")]
    Email,
    [Description("ENUM_CAP_LINKEDACTIONTYPE_URL")]
    URL,
    [Description("ENUM_CAP_LINKEDACTIONTYPE_ACTIONPLUGIN")]
    ActionPlugin
  }
  public enum ReportFontStyles
  {
    [Description("ENUM_CAP_REPORTFONTSTYLE_REGULAR")]
    Regular, 
    [Description("ENUM_CAP_REPORTFONTSTYLE_BOLD")]
    Bold, 
    [Description("ENUM_CAP_REPORTFONTSTYLE_ITALIC")]
    Italic, 
    [Description("ENUM_CAP_REPORTFONTSTYLE_STRIKEOUT")]
    Strikeout, 
    [Description("ENUM_CAP_REPORTFONTSTYLE_UNDERLINE")]
    Underline
  }
  public enum ReportResult
  {
    Success,
    ResultSetNotSet,
    NoRecords,
    UserNotLoggedIn,
    LicenseProblem,
    NoFields,
    NoRowFields,
    NoColumnFields,
    NoCategoryFields,
    NoDataFields,
    ErrorDuringRun,
    ReportHalted,
    ErrorUploading,
    DeliveryFailed = ErrorUploading
  }
}
