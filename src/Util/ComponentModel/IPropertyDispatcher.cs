/*
 * Disposable object that carries a property name, which can be read and set.
 */
using System;

namespace EVLAZA.Util.ComponentModel
{
    public interface IPropertyDispatcher : IDisposable
    {
        string PropertyName { get; set; }
    }
}
