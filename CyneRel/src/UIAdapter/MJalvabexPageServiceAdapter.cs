/*
 * Declares the page adapter's callbacks, one reporting a service result with state and error
 * object and one reporting cache completion, plus three refresh strategies.
 */
using System;
using Newtonsoft.Json;
using System.Windows;
using CyneRel.Service;
using CyneRel.ViewModel;
using System.Windows.Controls;


namespace CyneRel.UIAdapter
{
    #region Delegate

    public delegate void AdapterDelegate(NetDefine.ServiceType type, bool success, AdapterState state, object errObject);

    public delegate void CacheComplete(NetDefine.ServiceType type, bool success);

    public enum RefleshType
    {
        BY_SINCEID,
        BY_PAGE,
        BY_CURSOR
    };

    #endregion
}
