/*
 * Describes a filter operator by a name that switches to a negated name while Not is set, and a
 * display name looked up lazily from a localizer by that name. The display name is cached until
 * Not or the localizer changes. The constructor fills WorksWith with string, numeric, DateTime and
 * TimeSpan types.
 */
using DrasaLio.Localization;
using System;
using System.Collections.Generic;

namespace DrasaLio.Filtering;

public class Operator : IOperator
{
    protected string _name = "";
    public string _notName = "";
    protected bool _hasNotVersion = true;
    protected int _maximumNumberOfValues = 1;

    /// <summary>
    /// Exposed as a mutable list through WorksWith, so callers can add or remove types after
    /// construction.
    /// </summary>
    private readonly IList<Type> _worksWith = new List<Type>();

    private ILocalizer? _localizer;

    private string _displayName;

    public string DisplayName
    {
        get
        {
            // An empty cache triggers a new lookup, and with no localizer the display name falls
            // back to Name.
            if (string.IsNullOrEmpty(_displayName))
            {
                _displayName = Name;
                if (_localizer != null)
                {
                    _displayName = _localizer.LanguageResources[Name];
                }
            }
            return _displayName;
        }
    }

    public string Name
    {
        get
        {
            return Not ? _notName : _name;
        }
    }

    public bool HasNotVersion
    {
        get
        {
            return _hasNotVersion;
        }
    }

    private bool _not;

    public int MaximumNumberOfValues
    {
        get
        {
            return _maximumNumberOfValues;
        }
    }

    public bool Not
    {
        get
        {
            return _not;
        }
        set
        {
            // Setting false is always accepted; setting true throws when _hasNotVersion is false.
            if (HasNotVersion || value == false)
            {
                _not = value;
                // Clearing the cache makes the next DisplayName read use the other name.
                _displayName = "";
            }
            else
            {
                throw new NotSupportedException("This operator doesn't support NOT.");
            }
        }
    }

    public IList<Type> WorksWith
    {
        get
        {
            return _worksWith;
        }
    }

    public Operator()
    {
        WorksWith.Add(typeof(string));

        WorksWith.Add(typeof(long));
        WorksWith.Add(typeof(int));
        WorksWith.Add(typeof(short));
        WorksWith.Add(typeof(decimal));
        WorksWith.Add(typeof(double));
        WorksWith.Add(typeof(byte));
        WorksWith.Add(typeof(float));

        WorksWith.Add(typeof(DateTime));
        WorksWith.Add(typeof(TimeSpan));
    }

    public void SetReferences(ILocalizer localizer)
    {
        _localizer = localizer;
        // Clears the cached text so the next read goes through the new localizer.
        _displayName = "";
    }
}
