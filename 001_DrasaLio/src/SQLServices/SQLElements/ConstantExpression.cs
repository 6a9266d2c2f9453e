/*
 * Holds a literal SQL constant for the statement tree, with Accept handing it to the visitor, and
 * parses ODBC-style or quote-delimited date strings into an invariant-culture DateTime, setting
 * HasTime when the text has a time part.
 */
using System;
using System.Globalization;

namespace DrasaLio.SQLServices;

public class ConstantExpression : IExpression, ISQLElement
{
	private const char _timeseparatorlowercase = 't';
	private const char _timeseparatoruppercase = 'T';
	private const char _timepartseparator = ':';
	private const char _datedelimiter = '\'';
	private const char _space = ' ';
	public bool Bracketed { get; set; }
    public OperatorType Operator { get; set;}
    public OperatorType UnaryOperator { get; set;}
	public object Constant { get; set; }
	public bool HasTime { get; set; }

	public ConstantExpression()
	{
		Constant = null;
		HasTime = false;
	}

	public ConstantExpression(object constant)
	{
		Constant = constant;
		HasTime = false;
	}

	public ConstantExpression(object constant, bool hastime)
	{
		Constant = constant;
		HasTime = hastime;
	}

	public void Accept(SQLStatementVisitor visitor)
	{
		visitor.Visit(this);
	}

	public void ParseOdbcDateTime(string datestring)
	{
		// Takes the text between the first two single quotes, as in an ODBC {ts '...'} literal.
		ParseDateTime(datestring.Split(_datedelimiter)[1]);
	}

	public void ParseDelimitedDateTime(string datestring)
	{
		// Strips the first and last delimiter characters and turns a 'T' or 't' date/time
		// separator into a space before parsing.
		ParseDateTime(datestring.Substring(1, datestring.Length - 2).Replace(_timeseparatoruppercase, _space).Replace(_timeseparatorlowercase, _space));
	}

	private void ParseDateTime(string datestring)
	{
		// A colon marks a time part; HasTime is only ever set here, never cleared.
		if(datestring.Contains(_timepartseparator))
		{
			HasTime = true;
		}
		Constant = DateTime.Parse(datestring, CultureInfo.InvariantCulture);
	}
}
