/*
 * Caches join trees by ID, filled from the database context's JoinTrees on construction and
 * reloadable on demand. Each tree, loaded or made by New, gets the localizer, evaluator factory,
 * table and join collections through SetReferences, and queries run over the cached items, not the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.EFModels;
using Microsoft.Extensions.Configuration;

namespace DrasaLio.DataDictionary;

public class JoinTreeTreeCollectionEF : MetaDataCollectionEF<JoinTree>, IJoinTreeCollection
{
    ITableCollection _tables;
    IJoinCollection _joins;

    public JoinTreeTreeCollectionEF(DrasaLioContext db, IProjectSettings projectSettings, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ITableCollection tables, IJoinCollection joins, IConfiguration config) : base(db, projectSettings, localizer, evaluatorFactory)
    {
        // If the CurrentProject setting is missing, GetValue returns 0.
        db.CurrentProj = config.GetValue<int>("CurrentProject");
        _joins = joins;
        _tables = tables;

        // This runs last because SetReferences needs the table and join collections assigned
        // above.
        LoadCollection();
    }

    /// <summary>
    /// Load the join tree collection and set their references.
    /// </summary>
    public void LoadCollection()
    {
        // Clearing first makes a reload replace the cache instead of merging into it.
        _items.Clear();
        foreach (var t in _db.JoinTrees)
        {
            _items.TryAdd(t.ID, t);
            t.SetReferences(_localizer, _evaluatorFactory, _tables, _joins);
        }
    }

    public bool UsingRoles => false;

    public bool Any(Func<JoinTree, bool> predicate)
    {
        return _items.Values.Any(predicate);
    }

    public JoinTree New()
    {
        return New("");
    }

    public JoinTree New(string Name)
    {
        var t = new JoinTree();
        t.ID = Guid.NewGuid();
        t.Name = Name;
        // The as cast leaves Project null when the settings object is not a ProjectInstance.
        t.Project = _projectSettings as ProjectInstance;
        t.SetReferences(_localizer, _evaluatorFactory, _tables, _joins);
        _items.TryAdd(t.ID, t);
        return t;
    }

    public IEnumerable<JoinTree> Where(Func<JoinTree, bool> predicate)
    {
        return _items.Values.Where(predicate);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _items.Values.GetEnumerator();
    }
}
