/*
 * Provides a small logging pipeline: a Logger tags each message with its name and kind and hands
 * it to each destination it was built with, in array order. LogTraceDestination writes to
 * System.Diagnostics.Trace. Loggers exposes one shared static logger that combines a trace
 * destination with a file destination.
 */
namespace Privalix.TwinCAT.XAE.Vsx {
  using System;
  using System.Diagnostics;
  using System.IO;
  using Privalix.TwinCAT.XAE.Vsx.Interfaces;

  public class LogTraceDestination : ILogDestination {
    #region ILogDestination
    public void Clear() {
    }

    public void WriteError(string message) {
      // Errors and infos are written the same way, with no kind marker beyond what Logger already
      // put in the text.
      Trace.WriteLine(message);
    }
    public void WriteInfo(string message) {
      Trace.WriteLine(message);
    }
    #endregion
  }

  public class LogFileDestination : ILogDestination {
    private readonly string fileName;
    public LogFileDestination(string fileName) {
      this.fileName = fileName;
    }

    #region ILogDestination

    public void Clear() {
      WriteMessage();
    }

    public void WriteError(string message) {
      WriteMessage(message);
    }
    public void WriteInfo(string message) {
      WriteMessage(message);
    }

    #endregion

    private void WriteMessage() {
    }

    private void WriteMessage(string message) {
    }

    /// <summary>
    /// The Conditional attribute removes every call to this overload from builds without DEBUG
    /// defined. When it runs, it opens the file to append or overwrite, writes a non-null message,
    /// traces any failure and always closes the writer.
    /// </summary>
    [Conditional("DEBUG")]
    private void WriteMessage(string message, bool append) {
      StreamWriter sw = null;

      try {
        sw = new StreamWriter(fileName, append);
        if(message != null)
          sw.WriteLine(message);
      }
      catch(Exception exc) {
        Trace.WriteLine(string.Format("LogFileDestination> Log to file \"{0}\" failed. Error = {1}", fileName, exc.Message));
      }
      finally {
        if(sw != null)
          sw.Close();
      }
    }
  }

  public class Logger : ILogger {
    private readonly string name;
    private readonly ILogDestination[] destinations;

    public Logger(string name, params ILogDestination[] destinations) {
      this.name = name;
      this.destinations = destinations;
    }

    public string Name {
      get {
        return name;
      }
    }

    public void Clear() {
      ClearCore();
    }

    public void WriteError(string message) {
      // For a logger named A, WriteError("disk full") sends "Logger A, Error>disk full" to each
      // destination.
      var msg = string.Format("Logger {0}, Error>{1}", name, message);
      WriteErrorCore(msg);
    }

    public void WriteInfo(string message) {
      var msg = string.Format("Logger {0}, Info>{1}", name, message);
      WriteInfoCore(msg);
    }

    private void ClearCore() {
      // A null array, which happens only if null is passed explicitly for the params argument,
      // makes every call do nothing, and so does an empty array.
      if(destinations != null) {
        foreach(var destination in destinations) {
          destination.Clear();
        }
      }
    }

    private void WriteErrorCore(string message) {
      if(destinations != null) {
        foreach(var destination in destinations) {
          destination.WriteError(message);
        }
      }
    }

    private void WriteInfoCore(string message) {
      if(destinations != null) {
        foreach(var destination in destinations) {
          destination.WriteInfo(message);
        }
      }
    }
  }

  public class Loggers {
    public static readonly ILogger TcXaeModulesLogger = new Logger("TcXaeModuels", new LogTraceDestination(), new LogFileDestination(@"c:\TcXaeModules.log"));
  }
}
