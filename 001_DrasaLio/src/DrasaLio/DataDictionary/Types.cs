using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.DataDictionary
{
	#region ConnectionTypes

    /// <summary>
    /// Specifies the type of connection for a Database.
    /// </summary>
    public enum ConnectionTypes : int
    {
        [Display(Name = "Use Default Connection")]
        UseDefaultConnection = 0x00000000,
        [Display(Name = "Share Connection")]
        ShareConnection = 0x00000001,
        [Display(Name = "User Can Manage DSN")]
        UserCanManage = 0x00000002,
        [Display(Name = "Use Plugin")]
        Scripted = 0x00000003,
        [Display(Name = "User Can Manage Connection String")]
        UserCanManageConnectionString = 0x00000004,
        ODBC = UserCanManage,
        ADO_NET = UserCanManageConnectionString
}

    #endregion

	#region ContentTypes

    /// <summary>
    /// Used to specify the type of information that the content of the column contains.
    /// </summary>
    public enum ContentTypes
    {
            [Display(Name = "Normal")]
            Normal = 0x00000000,
            [Display(Name = "HTML")]
            HTML = 0x00000001,
            [Display(Name = "RTF")]
            RTF = 0x00000002,
            [Display(Name = "Image")]
            Image = 0x00000003,
            [Display(Name = "Image Path")]
            ImagePath = 0x00000004
    }

    #endregion

	#region ExpressionTypes

    /// <summary>
    /// Used to determine what type of value the Expression of a CalculatedField contains.
    /// </summary>
    public enum ExpressionTypes
    {
            [Display(Name = "Field")]
            Field = 0x00000000,
            Regular = Field,
            FieldExpression = Field,
            [Display(Name = "Database Expression")]
            DatabaseExpression = 0x00000001,
            [Display(Name = "Expression")]
            Expression = 0x00000002
    }

    #endregion

	#region FilterUnfavoredTableLocation

	public enum FilterUnfavoredTableLocation
	{
		[Display(Name="Use Default")]
		[Description("ENUM_CAP_USEDEFAULT")]
		UseDefault,
		ComputeAutomatically = UseDefault,
		[Display(Name = "Include in Where")]
		[Description("ENUM_CAP_INCLUDEINWHERE")]
		IncludeInWhere,
		[Display(Name = "Include in Join")]
		[Description("ENUM_CAP_INCLUDEINJOIN")]
		IncludeInJoin,
		[Display(Name = "Use Subquery")]
		[Description("ENUM_CAP_USESUBQUERY")]
		UseSubquery
	}
	#endregion
}
