using DrasaLio.Collections;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DrasaLio.Security
{
    public class Role : SecurityObject, IRole
    {
        private string _displayName = "";

        public new string DisplayName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_displayName))
                {
                    if (_localizer != null)
                    {
                        _displayName = _localizer.LanguageResources[this.Name];
                    }
                    else
                    {
                        _displayName = this.Name;
                    }
                }
                return _displayName;
            }
        }

        public override string Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                base.Name = value;
                _displayName = null;
            }
        }

       
        public bool Internal { get;set; }

        /// <summary>
        /// Services can query the security fabric for user rolls only.
        /// </summary>
        public bool MetaData { get; set; }

        public Tenant Tenant { get; set; }

        public Role()
        {
        }

        public Role(string name, Guid id)
        {
            this.Name = name;
            this.ID = id;
        }
    }
}
