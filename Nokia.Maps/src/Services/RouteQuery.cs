/*
 * Runs one asynchronous routing request at a time. StartAsync builds the request from
 * Configuration and starts it, OnRequestCompleted parses the JSON reply and reports the first
 * route or the error, and CancelAsync aborts the request. The request field marks the query as
 * running, and a compare-exchange in the completion callback decides whether the callback or a
 * cancellation cleared it last.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Net;
using System.Runtime.Serialization.Json;

namespace Nokia.Maps.Services
{
    public class RouteQuery:Query<Route>
  {
        /// <summary>
        /// Non-null while a query is running. The completion callback compares it by reference to
        /// detect cancellation.
        /// </summary>
        private WebRequest request;
        
        ///<summary>gets or sets route configuration</summary>
        public RouteConfiguration Configuration { get; set; }

      /// <summary>
    /// Starts query in asynchronous mode
    /// </summary>
        public override void StartAsync()
    {
      if (null != request)
        {
        throw new InvalidOperationException("Query already running.");
        }
        if (this.Configuration == null)
        {
            throw new InvalidOperationException("Configuration must be set to a valid value.");
        }
        RoutingRequestURL url = new RoutingRequestURL();
        url.Configuration = Configuration;
        try
        {
            request = url.CreateRequest();
        }
        catch (KeyNotFoundException)
        {
            // A missing key while building the request is reported as a configuration error.
            throw new InvalidOperationException("Error authenticating with server: Configuration.ApplicationId and Configuration.AuthenticationToken must be set to valid values.");
        }
        // The request itself is passed as the callback state, so the callback can tell which
        // request finished even if the field has changed since.
        request.BeginGetResponse(OnRequestCompleted, request);
    }
    /// <summary>
    /// cancels async query
    /// </summary>
        public override void CancelAsync()
    {
        if(null != request)
        {
            request.Abort();
          // Clearing the field lets StartAsync run again and makes the pending callback see the
          // query as cancelled.
          request = null;
            base.CancelAsync();
        }
        
    }
    private void OnRequestCompleted(IAsyncResult handle)
    {
      Route result = null;
      Exception exception = null;
      var current = (WebRequest)handle.AsyncState;
      bool cancelled = false;
      try
      {
        using (var response = current.EndGetResponse(handle))
        {
          using (var stream = response.GetResponseStream())
          {
            var routeResult = SupportClass.DeserialiseJSON<RoutingResultTemplate>(stream);
            // If the reply contains no routes, the result stays null and OnCompleted receives
            // null.
            if (routeResult.routes.Count > 0)
            {
              result = routeResult.routes[0].ToRoute();
            }
          }
        }
      }
      catch (System.Exception e)
      {
        exception = e;
      }
      finally
      {
        // Clears the field only if it still holds this request. If CancelAsync has already cleared
        // it, the reply or error is discarded and no completion or exception is raised.
        cancelled = System.Threading.Interlocked.CompareExchange(ref request, null, current) != current;
      }

      if (cancelled) {
        return;
      }

      if (null == exception) {
        OnCompleted(result);
      } else {
        OnException(exception);
      }
    }
  }
}
