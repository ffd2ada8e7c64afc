/*
 * Sends queued requests one at a time on a single background thread. For each request it holds
 * back the next one until the response has been handled. Request enqueues data and pulses the
 * monitor. The worker dequeues an item, starts it with NetworkRequest and then waits on _syncQueue
 * until the response handler pulses. If the server answers with a captcha, a dialog is shown. The
 * request is resent with the entered code, or, if the dialog is closed, the original failure is
 * delivered. Application exit sets _exiting and pulses so the worker can leave its wait.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Threading;
using NetDefine;
using CyneRel.Common;
using CyneRel.Model;
using Utils;
using TalbeVo;
using System.Windows;
using TalbeVo.Model.JObjectDefine;
using System.Windows.Threading;

namespace CyneRel.Service
{
    /// <summary>
    /// Everything needed to send one request and the callback that receives its final outcome.
    /// </summary>
    public class RequestData
    {
        public ServiceType RequestType { get; set; }
        public CmdBase RequestArg { get; set; }
        public DataType RequestDataType { get; set; }
        public NetEngine.NetCallback CallBack { get; set; }
    }

    public static class VerifyRequestService
    {
        private static readonly Object _syncBlock = new object();
        private static readonly Object _syncQueue = new Object();
        private static readonly Thread _thread = new Thread(WorkerThreadProc);

        private static Queue<RequestData> pendingQueue = new Queue<RequestData>();
        private static bool _exiting = false;

        /// <summary>
        /// Runs on first use of the class: it hooks application exit on the UI thread and starts
        /// the worker.
        /// </summary>
        static VerifyRequestService()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                Application.Current.Exit += HandleApplicationExit;
            });
            _thread.Start();
        }

        /// <summary>
        /// The worker reads this flag only after it wakes from Wait, so the exit wakes it.
        /// </summary>
        private static void HandleApplicationExit(object sender, EventArgs e)
        {
            _exiting = true;
            lock (_syncQueue)
            {
                Monitor.Pulse(_syncQueue);
            }
        }

        /// <summary>
        /// The pulse wakes the worker if it is idle and waiting for work.
        /// </summary>
        public static void Request(RequestData data)
        {
            lock (_syncQueue)
            {
                pendingQueue.Enqueue(data);
                Monitor.Pulse(_syncQueue);
            }
        }

        private static void WorkerThreadProc(object unused)
        {
            while (!_exiting)
            {
                lock (_syncQueue)
                {
                    if (pendingQueue.Count == 0)
                    {
                        // Wait releases the lock until a pulse arrives, then the loop checks the
                        // exit flag and the queue again.
                        Monitor.Wait(_syncQueue);
                        if (_exiting)
                        {
                            break;
                        }
                        continue;
                    }
                    var pendingRequest = pendingQueue.Dequeue();
                    // The send is asynchronous, so this returns before the response arrives.
                    NetworkRequest(pendingRequest);
                    // Waiting releases the lock so the response handler can take it and pulse,
                    // which lets the worker move to the next item.
                    Monitor.Wait(_syncQueue);
                }
            }
        }
        private static Action pb;
        private static void NetworkRequest(RequestData pendingRequest)
        {
            // The first captcha error text becomes the dialog title and is kept for later retries
            // of the same request.
            string title = "";
            NetEngine net = new NetEngine();
            // The handler is assigned rather than added, so this engine has exactly one handler,
            // and captcha retries sent through it come back here.
            net.insideCallBack = new NetEngine.NetCallback((type, isSuccess, response, state) =>
            {
                if (isSuccess)
                {
                    lock (_syncQueue)
                    {
                        // The worker is released before the caller's callback runs, so the next
                        // request may start while the callback executes.
                        Monitor.Pulse(_syncQueue);
                    }

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ViewModelLocator.Instance.AccountAbnoamalVM.Reset();
                    });

                    pendingRequest.CallBack(type, isSuccess, response, state);
                }
                else
                {
                    ErrorRes error = response as ErrorRes;
                    // Without a captcha this is an ordinary failure, and an error page is shown
                    // only when ErrUrl is non-empty.
                    if (error == null || error != null && error.Captcha == null)
                    {
                        if (error != null && error.ErrUrl != "" && error.ErrUrl != null)
                        {
                            ErrorHandler.DisplayError(error, type);
                        }
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.Instance.AccountAbnoamalVM.Close();
                        });

                        lock (_syncQueue)
                        {
                            Monitor.Pulse(_syncQueue);
                        }

                        pendingRequest.CallBack(type, isSuccess, response, state);
                    }
                    else
                    {
                        // In the captcha branch the worker stays blocked until the dialog closes
                        // or a retry completes.
                        var cap = error.Captcha;
                        if (String.IsNullOrEmpty(title))
                        {
                            title = error.ErrInfo;
                        }
                        Deployment.Current.Dispatcher.BeginInvoke(delegate()
                        {
                            ViewModelLocator.Instance.AccountAbnoamalVM.Show(cap, title, true);
                            // Closing the dialog gives up and delivers the original failed
                            // response.
                            ViewModelLocator.Instance.AccountAbnoamalVM.ClosedEvent = () =>
                            {
                                lock (_syncQueue)
                                {
                                    pendingRequest.CallBack(type, isSuccess, response, state);
                                    Monitor.Pulse(_syncQueue);
                                }
                            };
                            ViewModelLocator.Instance.AccountAbnoamalVM.OKClick = (s) =>
                            {
                                // The captcha answer and its identifiers are written into the same
                                // argument object, which is resent through the same engine so its
                                // response re-enters this handler.
                                pendingRequest.RequestArg.CptCode = s;
                                pendingRequest.RequestArg.Cpt = cap.CPT;
                                pendingRequest.RequestArg.CptEntry = cap.Entry;
                                net.NetRequest(pendingRequest.RequestType, pendingRequest.RequestArg, pendingRequest.RequestDataType, null);
                            };
                        });
                    }
                }
            });
            net.NetRequest(pendingRequest.RequestType, pendingRequest.RequestArg, pendingRequest.RequestDataType, null);
        }
    }
}
