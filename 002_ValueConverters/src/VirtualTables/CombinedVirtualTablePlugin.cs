using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using DrasaLio;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;

namespace VirtualTables;

[Export]
[VirtualTablePlugin("{6FAD2902-3643-4647-91E7-8C195F4F3054}", "CombinedVirtualTablePlugin", PluginSource.Base, "CombinedVirtualTablePlugin",
    Version = "1.0.0.0", ExecutionPriority = 5)]
public class CombinedVirtualTablePlugin : IVirtualTablePlugin
{
     [Import]
    public IDrasaLioAppService Application { get; set; }

    
    public List<Parameter> GetParameters(Table table)
    {
        return new List<Parameter>();
    }

    public DataTable Select(IConnection connection, string datasource, string select, string tablename, IReport report, Table table)
    {
        
        var tableSQL = table.PluginData;
        var parts = tableSQL.Split(new[]{"\n","\r\n"}, StringSplitOptions.RemoveEmptyEntries);
        const string alias = "_TEMPALIASSUFFIX";
        DataTable dt = new DataTable();
        bool firstPart = true;
        foreach (string part in parts)
        {
            var newSQL = select.Replace("_" + tablename, alias);
            newSQL = Replace(newSQL, tablename, part);
            newSQL = newSQL.Replace(alias,"_" + tablename);
            var result = connection.ExecuteSQLStatement(newSQL, Array.Empty<string>(), part, report);
            if (firstPart)
            {
                dt = result;
            }
            else
            {
                dt.Merge(result);
            }
            
            firstPart = false;
        }

        return dt;
    }


    /// <summary>
    /// Replaces all occurrences of a substring with a new substring in the original text. Uses 
    /// a relatively fast method to run through the text and extract out the new string.
    /// </summary>
    /// <param name="text">The original text to be modified.</param>
    /// <param name="oldText">The text to look for in the original text.</param>
    /// <param name="newText">The text to replace occurrences of oldText with.</param>
    public static string Replace(string text, string oldText, string newText)
    {
        int resultIndex = 0;
        int lastIndex = 0;

        string upperText = text.ToUpper();
        string upperOldText = oldText.ToUpper();

        // This will leave out an extra capacity in the new string holder for as many times
        // as the replacing text is greater in length than the replaced text. But should be
        // a fine trade-off against the performance as it will still allow many replacements 
        // to run without re-allocating more space for new text.
        int capacity = (text.Length / oldText.Length) * (newText.Length - oldText.Length);

        // Create a character buffer for the new string that we will be creating to replace
        // the "old text" with the "new text".
        char[] result = new char[text.Length + Math.Max(0, capacity)];

        int index;
        while ((index = upperText.IndexOf(upperOldText, lastIndex)) != -1)
        {
            // Copy the beginning of the original string up to the text to replace into the
            // new string.
            for (int i = lastIndex; i < index; i++)
            {
                result[resultIndex++] = text[i];
            }

            // Copy the new string into the results
            for (int i = 0; i < newText.Length; i++)
            {
                result[resultIndex++] = newText[i];
            }

            // Set the lastIndex to the new index.
            lastIndex = index + oldText.Length;
        }

        // Nothing was found so we return the original string.
        if (lastIndex == 0)
        {
            return text;
        }

        // Copy the remainder of the original text to the result.
        for (int i = lastIndex; i < text.Length; i++)
        {
            result[resultIndex++] = text[i];
        }

        return new string(result, 0, resultIndex);
    }
}
