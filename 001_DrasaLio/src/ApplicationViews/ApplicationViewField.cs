using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;

namespace DrasaLio.DataDictionary
{
    public class ApplicationViewField : MetaDataObject, IApplicationViewField 
    {
        public string fieldID = "";
        private string _caption = "";
        private IFieldCollection? _fields;
        private string? _displayCaption;
        private string _heading = "";
        private string? _displayHeading;
        private Field? _field;
        private int _order;

        public string Caption
        {
            get => _caption;
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    OnPropertyChanged();
                }
            }
        }

        [DontAutomaticallyTest]
        public string? DisplayCaption
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Caption))
                {
                    string label = _evaluatorFactory == null ? Caption : _evaluatorFactory.EvaluateExpression(Caption, this);
                    if (_localizer != null)
                    {
                        _displayCaption = _localizer.LanguageResources[label];
                    }
                    else
                    {
                        _displayCaption = label;
                    }
                }
                return _displayCaption;
            }
        }
        
        public string? DisplayHeading
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Heading))
                {
                    string label = _evaluatorFactory == null ? Heading : _evaluatorFactory.EvaluateExpression(Heading, this);
                    if (_localizer != null)
                    {
                        _displayHeading = _localizer.LanguageResources[label];
                    }
                    else
                    {
                        _displayHeading = label;
                    }
                }
                return _displayHeading;
            }
        }

        [DontAutomaticallyTest]
        public Field? Field
        {
            get
            {
                _field ??= _fields?[Guid.Parse(fieldID)];
                return _field;
            }
            set
            {
                if (_field != value)
                {
                    _field = value;
                    if (_field == null)
                    {
                        this.fieldID = "";
                    }
                    else
                    {
                        this.fieldID = _field.ID.ToString();
                    }
                    OnPropertyChanged();
                }
            }
        }

        public string Heading
        {
            get => _heading == string.Empty ? Caption : _heading;
            set
            {
                if (_heading != value)
                {
                    _heading = value;
                    OnPropertyChanged();
                }
            }
        }
        public int Order
        {
            get => _order;
            set
            {
                if (_order != value)
                {
                    _order = value;
                    OnPropertyChanged();
                }
            }
        }

        public ApplicationViewField(Field field)
        {
            Loading = true;
            Field = field;
            Caption = field.Caption;
            Heading = field.Heading;
            Loading = false;
        }

        public ApplicationViewField()
        {
        }

        internal ApplicationViewField(string fieldGUID, IFieldCollection fields)
        {
            fieldID = fieldGUID;
            _fields = fields;
        }

        public void SetReferences(ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IFieldCollection fields)
        {
            base.SetReferences(localizer, evaluatorFactory);
            _fields = fields;
        }

        public override string ToString()
        {
            return Field.Name;
        }
    }
}
