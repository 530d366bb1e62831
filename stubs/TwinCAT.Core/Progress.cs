// Stand-in for the TwinCAT.Core framework library: the progress contracts that the base UI
// implements and calls (only the members that are called or implemented there).
namespace TwinCAT.Core
{
    using System;

    /// <summary>
    /// Progress of one operation: a value range (StartValue..EndValue) mapped onto 0..100 percent,
    /// a status text, and sub-ranges handed to sub-operations.
    /// </summary>
    public interface IProgressProvider
    {
        void Init(double startValue, double stopValue);
        void Reset();
        string Status { get; set; }
        double ScaledProgress { get; set; }
        double ProgressPercentage { get; set; }
        double StartValue { get; }
        double EndValue { get; }
        /// <summary>Where this provider's 0 percent lies in its parent (0 for a top-level one).</summary>
        double StartPercentage { get; }
        /// <summary>Where this provider's 100 percent lies in its parent (100 for a top-level one).</summary>
        double EndPercentage { get; }
        IProgressProvider GetSubProgress(double percentage);
        IProgressProvider GetSubProgress(double startPercentage, double endPercentage);
        double AvailableSubProgressPercentage { get; }
        IProgressProvider GetAvailableSubProgress();
        void ProgressFinalize();
        void SetProgress(double percentage, string status);
        void SetProgressScaled(double scaled, string status);
    }

    public interface IProgressEvents
    {
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        event EventHandler<StatusChangedEventArgs> StatusChanged;
    }

    public interface IProgressEventProvider : IProgressProvider, IProgressEvents
    {
    }

    /// <summary>A progress provider with a display that can be shown and hidden.</summary>
    public interface IProgressIndicator : IProgressProvider
    {
        void Show(bool immediately);
        void Hide(bool immediately);
        bool IsUsed { get; }
    }

    /// <summary>Marks an indicator that is shown without blocking its caller.</summary>
    public interface INonModalIndicator
    {
    }

    /// <summary>The application's main progress display.</summary>
    public interface IMainProgressService : IProgressIndicator, IProgressEventProvider
    {
    }

    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(double progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public double ProgressPercentage { get; private set; }
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(string status)
        {
            Status = status;
        }

        public string Status { get; private set; }
    }
}
