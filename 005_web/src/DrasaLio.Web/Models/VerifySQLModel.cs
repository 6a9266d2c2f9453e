/*
 * Checks SQL text each time SQL is assigned, including in the constructor. The data-dictionary
 * parser runs first. When it fails, statements starting with UPDATE, INSERT or DELETE get a
 * localized refusal, and EXEC is marked valid. Every failed text then goes through the ScriptDom
 * T-SQL parser, whose error messages are collected, with a default message when nothing else was
 * recorded. IsValid and ErrorMessages describe the last assigned text.
 */
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.SQLServices;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using System;
using System.Collections.Generic;
using System.IO;

namespace DrasaLio.Web
{
    public class VerifySQLModel
    {
        private readonly IDataDictionary _dataDictionary;
        private bool _isValid = false;
        private readonly Localization.ILocalizer _localizer;
        public string SQL
        { 
            get 
            {
                return _sql;
            }
            set
            {
                _sql = value;
                // Each assignment reruns the check and replaces the previous error list.
                TestSQL();
            }
        }

        private string _sql = String.Empty;
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
        }

        public List<string> ErrorMessages { get { return _errorMessages; } }
        private List<string> _errorMessages = new ();

        public VerifySQLModel(string sql, IDataDictionary dataDictionary, Localization.ILocalizer localizer)
        {
            _dataDictionary = dataDictionary;
            _localizer = localizer;
            // The dictionary and localizer are stored before SQL is set, because the setter's
            // TestSQL uses both.
            SQL = sql;
        }

        private void TestSQL()
        {
            _isValid = true;
            _errorMessages = new List<string>();
            try
            {
                // Any exception from the data-dictionary parser counts as invalid, and the parsed
                // statement itself is discarded.
                var testStatement = SQLStatement.ParseSQL(_sql, _dataDictionary);
            } catch(System.Exception)
            {
                _isValid = false;
            }

            if(!_isValid)
            {
                // The prefix test runs on the upper-cased text with no trimming, so " update t"
                // with a leading space matches none of these branches.
                if (_sql.ToUpper().StartsWith("UPDATE", StringComparison.Ordinal))
                {
                    _errorMessages.Add(_localizer.LanguageResources["SQL_PARSE_UPDATE_NOT_ALLOWED"]);
                }
                else if (_sql.ToUpper().StartsWith("INSERT", StringComparison.Ordinal))
                {
                    _errorMessages.Add(_localizer.LanguageResources["SQL_PARSE_INSERT_NOT_ALLOWED"]);
                }
                else if (_sql.ToUpper().StartsWith("DELETE", StringComparison.Ordinal))
                {
                    _errorMessages.Add(_localizer.LanguageResources["SQL_PARSE_DELETE_NOT_ALLOWED"]);
                }
                else if (_sql.ToUpper().StartsWith("EXEC", StringComparison.Ordinal))
                {
                    // EXEC is marked valid, but the ScriptDom pass below still runs and can add
                    // messages.
                    _isValid = true;
                }


                // The false argument starts the SQL Server 2008 grammar parser with quoted
                // identifiers off.
                TSql100Parser sqlTest = new (false);
                sqlTest.Parse(new StringReader(_sql), out var errors);
                if (errors != null && errors.Count > 0)
                {
                    foreach (ParseError error in errors)
                    {
                        _errorMessages.Add(error.Message);
                    }
                }

                // For example, text that neither parser accepts, has no recognised prefix and gets
                // no ScriptDom errors still ends up with one default message.
                if (_errorMessages.Count == 0)
                {
                    _errorMessages.Add(_localizer.LanguageResources["SQL_PARSE_DEFAULT_ERROR"]);
                }

            }
        }
    }
}
