/*
 * Builds a list of label styles once, from an XML resource, and serves lookups by name and copies
 * of the list. Each detail row is linked to its product and paper-kind rows before it is loaded.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Holds collection of LabelStyle objects. Data is read from a DataSet
/// that is embedded as a resource in the Assembly
/// </summary>
public static class LabelStyles
{
    private static readonly List<LabelStyle> _collection;

    static LabelStyles()
    {
        _collection = new List<LabelStyle>();

        var assembly = Assembly.GetExecutingAssembly();
        var stream = assembly.GetManifestResourceStream( "DrasaLio.Resources.labels.xml" );
 
        var ds = new DataSet();
        ds.ReadXml( stream!, XmlReadMode.InferSchema );

        var labelProducts = ds.Tables[ "LabelProducts" ]!;
        var labelDetails = ds.Tables[ "LabelDetails" ]!;
        var paperKinds = ds.Tables[ "PaperKinds" ]!;
        
        // Rows.Find needs these primary keys to look up product and paper-kind rows by ID in the
        // loop below.
        labelProducts.PrimaryKey = new[] { labelProducts.Columns[ "LabelProductID" ]! };
        paperKinds.PrimaryKey = new[] { paperKinds.Columns[ "PaperKindID" ]! };
 
        foreach ( DataRow row in labelDetails.Rows )
        {
            var style = new LabelStyle();
            var vendor = labelProducts.Rows.Find( row[ "LabelProductID" ] );
            var pkind  = paperKinds.Rows.Find( row[ "PaperKind" ] );
            style.Load( row, vendor! , pkind! );
            _collection.Add( style );
        }
    }

    public static LabelStyle? GetStyle( string name )
    {
        // Matches names exactly and returns the first match, or null when no style has that name.
        return _collection.Where( l => l.Name == name ).FirstOrDefault();
    }

    public static List<LabelStyle> GetStyles()
    {
        // Only the list is new, so callers can add or remove entries freely, but the LabelStyle
        // objects are still shared.
        return new List<LabelStyle>( _collection );    // Return a Copy of the list
    }            
}
