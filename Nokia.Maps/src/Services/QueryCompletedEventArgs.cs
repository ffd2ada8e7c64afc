using System;
using System.ComponentModel;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// The outcome of a Query: an error, a cancellation, or the result, which travels as the typed
    /// UserState.
    /// </summary>
    public class QueryCompletedEventArgs<T> : AsyncCompletedEventArgs
    {
        public QueryCompletedEventArgs(Exception error, bool cancelled, T result)
            : base(error, cancelled, result)
        {
        }

        public new T UserState
        {
            get { return (T)base.UserState; }
        }
    }
}
