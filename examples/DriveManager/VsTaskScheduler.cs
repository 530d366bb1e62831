using System;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;

namespace Examples.DriveManager
{
    /// <summary>
    /// Plays Visual Studio's task scheduler service as far as the package framework asks for it: the joinable task
    /// context of the process (its main thread is the thread that first asks, as Visual Studio's is its UI thread),
    /// which the framework's ThreadHelper and the option pages it makes hand on. Visual Studio's own task library
    /// (IVsTask) is not played.
    /// </summary>
    public class VsTaskScheduler : IVsTaskSchedulerService, IVsTaskSchedulerService2
    {
        // The host makes the context that ThreadHelper.JoinableTaskContext hands out to packages.
#pragma warning disable VSSDK005
        private static readonly Lazy<JoinableTaskContext> context = new Lazy<JoinableTaskContext>(() => new JoinableTaskContext());
#pragma warning restore VSSDK005

        public object GetAsyncTaskContext() => context.Value;

        public object GetTaskScheduler(uint context) => TaskScheduler.Default;

        public IVsTask CreateTask(uint context, IVsTaskBody pTaskBody) => throw new NotSupportedException("Visual Studio's task library is not played");
        public IVsTask CreateTaskEx(uint context, uint options, IVsTaskBody pTaskBody, object pAsyncState) => throw new NotSupportedException("Visual Studio's task library is not played");
        public IVsTask ContinueWhenAllCompleted(uint context, uint dwTasks, IVsTask[] pDependentTasks, IVsTaskBody pTaskBody) => throw new NotSupportedException("Visual Studio's task library is not played");
        public IVsTask ContinueWhenAllCompletedEx(uint context, uint dwTasks, IVsTask[] pDependentTasks, uint options, IVsTaskBody pTaskBody, object pAsyncState) => throw new NotSupportedException("Visual Studio's task library is not played");
        public IVsTaskCompletionSource CreateTaskCompletionSource() => throw new NotSupportedException("Visual Studio's task library is not played");
        public IVsTaskCompletionSource CreateTaskCompletionSourceEx(uint options, object AsyncState) => throw new NotSupportedException("Visual Studio's task library is not played");
    }
}
