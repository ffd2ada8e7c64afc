using System;
using System.ComponentModel;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// Base for asynchronous queries. Every outcome (error, cancellation or data) goes out through
    /// QueryCompleted, and the last one is kept in Result.
    /// </summary>
    public abstract class Query<T> where T : class
    {
        /// <summary>
        /// Adds or removes an handler that is called when the query result is available.
        /// </summary>
        /// <remarks>
        /// This handler can be called on a background thread because the query execution is asynchronous.
        /// Therefore, perform UI-related operations within an appropriate delegate.
        /// </remarks> 
        public event EventHandler<QueryCompletedEventArgs<T>> QueryCompleted;

        /// <summary>
        /// Adds or removes an handler that is called when the query execution state is periodically
        /// updated.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> QueryProgressChanged;

        protected QueryCompletedEventArgs<T> Result { get; private set; }

        /// <summary>
        /// Invokes an asynchronous execution of the query.
        /// </summary>
        public abstract void StartAsync();

        /// <summary>
        /// Cancels the ongoing query execution.
        /// </summary>
        public virtual void CancelAsync()
        {
            // A cancellation is reported at most once in a row. With no subscriber nothing is
            // raised and Result keeps its previous value.
            if ((Result == null || !Result.Cancelled) && this.QueryCompleted != null)
            {
                Result = new QueryCompletedEventArgs<T>(null, true, default(T));

                QueryCompleted(this, Result);
            }
        }

        /// <summary>
        /// With no subscriber the exception is dropped and Result is left unchanged; OnCompleted
        /// behaves the same way.
        /// </summary>
        protected internal virtual void OnException(Exception e)
        {
            if (QueryCompleted != null)
            {
                Result = new QueryCompletedEventArgs<T>(e, false, default(T));
                QueryCompleted(this, Result);
            }
        }

        protected internal void OnCompleted(T data)
        {
            if (QueryCompleted != null)
            {
                Result = new QueryCompletedEventArgs<T>(null, false, data);
                QueryCompleted(this, Result);
            }
        }

        /// <summary>
        /// The percentage is passed through unchecked.
        /// </summary>
        protected internal void OnProgressChanged(int percentage)
        {
            if (QueryProgressChanged != null)
                QueryProgressChanged(this, new ProgressChangedEventArgs(percentage, null));
        }
    }
}
