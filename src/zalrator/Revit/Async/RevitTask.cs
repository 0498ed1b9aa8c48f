/*
 * Runs functions in Revit's API context from anywhere, such as a modeless window. Each call queues
 * its function and raises one shared external event; when Revit handles the event it runs every
 * queued function with its UIApplication, and each call's task ends with the result or the
 * exception.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace zalrator.Revit.Async
{
    /// <summary>
    /// RevitTask
    /// </summary>
    public static class RevitTask
    {
        static readonly ConcurrentQueue<Action<UIApplication>> queue = new ConcurrentQueue<Action<UIApplication>>();
        static ExternalEvent externalEvent;

        /// <summary>
        /// The first call creates the external event, so it must come from Revit's API context.
        /// </summary>
        public static Task<T> RunAsync<T>(Func<UIApplication, T> function)
        {
            var completion = new TaskCompletionSource<T>();
            queue.Enqueue(uiapp =>
            {
                try
                {
                    completion.SetResult(function(uiapp));
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            if (externalEvent == null) externalEvent = ExternalEvent.Create(new Handler());
            externalEvent.Raise();
            return completion.Task;
        }

        class Handler : IExternalEventHandler
        {
            public void Execute(UIApplication app)
            {
                while (queue.TryDequeue(out var action)) action(app);
            }

            public string GetName() => nameof(RevitTask);
        }
    }
}
