using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using DrasaLio.DataDictionary;

namespace DrasaLio.Filtering {
    public interface IFilterConditions : ICollection<IFilterCondition>, INotifyCollectionChanged, INotifyPropertyChanged {
        string GetDescription();

        IFilterCondition New(Field field);
        IFilterCondition New(Guid fieldID);

        IFilterCondition this[Guid id] { get; }
        IFilterCondition this[int index] { get; }

        int IndexOf(IFilterCondition item);
        void LoadCollection(string xml);
        string SaveCollection();
        IFilterCondition GetConditionByField(string fieldName);
        IFilterConditions Clone();
    }
}
