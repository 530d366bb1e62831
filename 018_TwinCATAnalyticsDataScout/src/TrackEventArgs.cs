/*
 * Event payloads for tracks: one carries a redirected sample or a flush or clear action, the other
 * the tracks that replace a track.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Analytics.DataScout
{
  public class RedirectValueEventArgs : EventArgs
  {
    /// <summary>
    /// CachValue carries a sample; Flush and Clear carry only the action.
    /// </summary>
    public enum EventType {  CachValue, Flush, Clear }

    public RedirectValueEventArgs(string variable, long time, object value)
    {
      Variable = variable;
      Time = time;
      Value = value;

      RedirectedAction = EventType.CachValue;
    }

    /// <summary>
    /// Used for Flush or Clear; Variable, Time and Value keep their default values.
    /// </summary>
    public RedirectValueEventArgs(EventType type)
    {
      RedirectedAction = type;
    }

    public string Variable { get; }
    public long Time { get; }
    public object Value { get; }
    public EventType RedirectedAction { get; }
  }

  public class ReplaceTrackEventArgs : EventArgs
  {
    IEnumerable<BaseTrack> _replacements;
    /// <summary>
    /// Stores the params array itself, so no tracks gives an empty sequence.
    /// </summary>
    public ReplaceTrackEventArgs(params BaseTrack[] tracks)
    {
      _replacements = tracks;
    }

    public IEnumerable<BaseTrack> Replacements { get { return _replacements; } }
  }
}
