/*
 * Abstract contract for per-entity data facades over T. Results come back through success
 * callbacks and failures through an optional bool callback, and no method returns a value to the
 * caller.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{

    public abstract class DMFacade<T>
    {
        public abstract void Get(string objID, Action<T> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null);

        public abstract void Set(T obj, Action<bool> p_callbackFailed = null);

        public abstract void Create(T obj, Action<bool> p_callbackFailed = null);

        public abstract void Remove(T obj, Action<bool> p_callbackFailed = null);

        public abstract void Search(Dictionary<string, object> searchParms, Action<bool> cancelMethod, Action<List<T>> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null);

        public abstract void Sync(T obj, Action<bool> p_callbackFailed = null);
    }
}
