/*
 * Models one scope chart channel that binds up to MaxInterpreterCount acquisition interpreters (X,
 * Y and Z usage) and owns a channel style, dynamic styles, chart layers, comments and an optional
 * NameRelationInfo. Adding or removing sub-members wires and unwires event handlers on
 * interpreters, their acquisitions, styles and conditions. Those handlers keep the channel's
 * Enabled state, generated name, maximum sample time and cached client-channel list in step.
 * Changes that alter which client channels feed the channel go out through
 * RaiseUnbind/RaiseRebind, which Unbind/Bind can suppress around batch edits. Incoming data passes
 * frame checks and is forwarded through NewData/NewOverviewData; Enabled and MaxInterpreterCount
 * changes are recorded with the undo/redo manager, and drag-and-drop is resolved by the
 * interaction overrides.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.Interfaces;
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Converter;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Measurement.ProjectBase.Helper;
using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

namespace TwinCAT.Measurement.Scope.API.Model
{
   public class Channel : ScopeMemberContainerBase, IHighlightable, IRptCloneInformation
   {
      /// <summary>
      /// Fallback name used by the default constructor and by CreateName whenever no
      /// NameRelationInfo exists or no interpreter has an acquisition.
      /// </summary>
      public static String DEFAULT_NAME = "Channel";

      public long[] arrayIndicesMinMax;

      /// <summary>
      /// When false, WriteSubMember skips Comment members whose IsLinked is true while writing XML;
      /// Set_WriteComments is the public way to change it.
      /// </summary>
      internal bool WriteLinkedComments = true;
      /// <summary>
      /// Cache key filled by ChannelIconCreator.GetIcon through a ref parameter in CreateIcon and
      /// released again in OnBeforeIconChanged.
      /// </summary>
      internal String IconKey = "";

      /// <summary>
      /// Plum acts as the "unset" colour that later style and colour logic checks against. At most
      /// three interpreters are allowed (X, Y, Z).
      /// </summary>
      /// <summary>The first of the channel's interpreters that matches, or null.</summary>
      public AcquisitionInterpreter FirstOrDefault(Func<AcquisitionInterpreter, bool> predicate = null) => FirstOrDefault<AcquisitionInterpreter>(predicate);

      public Channel()
      {
         // This runs before the user-settings copy, and _SetCopy writes _enabled directly, so a
         // copied settings channel decides the final Enabled state.
         Enabled = true;
         Suffix = ".svchannel";

         // Copies the user-settings channel template first, so the assignments below override
         // whatever the template carried for these members.
         if ( ScopeProjectBase.UseUserSettings )
            _SetCopy(ScopeUserSettings.Instance.Channel);
         IsFileBased = false;
         Name = DEFAULT_NAME;
         // Goes through the MaxInterpreterCount setter, which accepts it because the value is at
         // least 1. This also replaces any maximum copied from the user settings.
         MaxInterpreterCount = 3;

         this.SortPriority = 10;
         FilePath = string.Empty;

         // While the colour is Plum, an added SeriesStyle gives its colour to the channel, not the
         // other way round (see OnSubMemberAdded).
         DisplayColor = Color.Plum;
      }

      /// <summary>
      /// Assigns the backing field directly, so no undo command is recorded and no excess
      /// interpreters are trimmed.
      /// </summary>
      public Channel(Channel channel)
         : base(channel)
      {
         _MaxInterpreterCount = channel._MaxInterpreterCount;
      }

      /// <summary>
      /// The acquisition becomes the Y interpreter. UpdateName only renames when a NameRelationInfo
      /// member exists and its type is not Custom.
      /// </summary>
      protected internal Channel(Acquisition acquisition)
         : this()
      {
         AddMember(new AcquisitionInterpreter(acquisition) { Usage = DataUsage.Y });
         UpdateName();
      }

      /// <summary>
      /// Chains to the one-acquisition constructor, so acquisition2 becomes Y and acquisition1 is
      /// added afterwards as X. The name is regenerated after each step.
      /// </summary>
      protected internal Channel(Acquisition acquisition1, Acquisition acquisition2)
         : this(acquisition2)
      {
         AddMember(new AcquisitionInterpreter(acquisition1) { Usage = DataUsage.X });
         UpdateName();
      }

      /// <summary>
      /// Chains through the two-acquisition constructor: acquisition1 is X, acquisition2 is Y and
      /// acquisition3 is Z. With the default maximum of 3, the third fits without eviction in
      /// _AddMember.
      /// </summary>
      protected internal Channel(Acquisition acquisition1, Acquisition acquisition2, Acquisition acquisition3)
         : this(acquisition1, acquisition2)
      {
         AddMember(new AcquisitionInterpreter(acquisition3) { Usage = DataUsage.Z });
         UpdateName();
      }

      /// <summary>
      /// A null interpreter is replaced by an empty one, and any usage the caller set is
      /// overwritten with Y.
      /// </summary>
      protected internal Channel(AcquisitionInterpreter interpreter)
         : this()
      {
         if ( interpreter == null )
            interpreter = new AcquisitionInterpreter();
         interpreter.Usage = DataUsage.Y;
         AddMember(interpreter);
         UpdateName();
      }

      protected internal Channel(AcquisitionInterpreter interpreter1, AcquisitionInterpreter interpreter2)
         : this(interpreter2)
      {
         if ( interpreter1 == null )
            AddMember(new AcquisitionInterpreter() { Usage = DataUsage.X });
         else
         {
            interpreter1.Usage = DataUsage.X;
            AddMember(interpreter1);
         }
         UpdateName();
      }

      /// <summary>
      /// Builds X and Y through the chained constructor, then adds interpreter3 or an empty
      /// interpreter with Z usage.
      /// </summary>
      protected internal Channel(AcquisitionInterpreter interpreter1, AcquisitionInterpreter interpreter2, AcquisitionInterpreter interpreter3)
         : this(interpreter1, interpreter2)
      {
         if ( interpreter3 == null )
            AddMember(new AcquisitionInterpreter() { Usage = DataUsage.Z });
         else
         {
            interpreter3.Usage = DataUsage.Z;
            AddMember(interpreter3);
         }
         UpdateName();
      }

      /// <summary>
      /// Raised only through RaiseUnbind and RaiseRebind, which both do nothing while SupressRebind
      /// is set.
      /// </summary>
      internal event EventHandler UnbindChannel;
      internal event EventHandler RebindChannel;
      public event EventHandler ClearData;
      public event EventHandler<AddDataEventArgs> NewData;
      public event EventHandler<AddDataYTEventArgs> NewOverviewData;
      public event EventHandler<HighlightEventArgs> HighlightEvent;
      /// <summary>
      /// GetChannelTime lets a subscriber fill in the time; with no subscriber the caller receives
      /// whatever GetChannelTimeArgs holds initially.
      /// </summary>
      internal event EventHandler<GetChannelTimeArgs> GetTime;
      public event EventHandler AddItemsToContextMenu;

      /// <summary>
      /// Optional filter for acquisition GUIDs during drag-and-drop; when unset,
      /// IsAllowedAcquisition lets every GUID through.
      /// </summary>
      internal DelIsAllowedAcquistion _IsAllowedAcquistion { get; set; }

      protected bool IsAllowedAcquisition(Guid guid)
      {
         return _IsAllowedAcquistion?.Invoke(guid) ?? true;
      }

      #region Visor Parts

      #region Fields

      /// <summary>
      /// Lock object guarding the _ScopeChannels and _HasMissingScopeChannel caches, which
      /// ResetClientChannels clears under the same lock.
      /// </summary>
      object channelChacheSync = new object();

      #region VisorMembers

      #endregion

      #endregion

      #region Method

      #region OverrideMethod

      #region Add

      /// <summary>
      /// Cancels assignment of an AnalyticsOutAcquisition that is an event and clears the
      /// interpreter's GUID. Senders that are not interpreters and values that are not acquisitions
      /// are ignored.
      /// </summary>
      protected virtual void AcquisitionInterpreter_AcquisitionValidating(object sender, ValidatingEventArgs e)
      {
         var inter = sender as AcquisitionInterpreter;
         if ( inter == null ) return;
         var acq = e.Value as Acquisition;
         if ( acq == null ) return;
         if ( acq is AnalyticsOutAcquisition ao && ao.IsEvent )
         {
            e.Cancel = true;
            inter.AcquisitionGUID = Guid.Empty;
         }
      }

      /// <summary>
      /// Detaches this channel's handlers from the acquisition an interpreter is about to leave.
      /// AcquisitionChanged attaches them to the new one, so without this step the old acquisition
      /// would keep driving this channel.
      /// </summary>
      protected virtual void AcquisitionInterpreter_BeforeAcquisitionChanged(object sender, EventArgs e)
      {
         var acq = ( ( AcquisitionInterpreter ) sender ).Acquisition;
         if ( acq != null )
         {
            acq.EnabledChanged -= Acquisition_EnabledChanged;
            acq.NameChanged -= Acquisition_NameChanged;
            acq.ScopeClientChannelChanged -= Acq_ScopeClientChannelChanged;
            acq.BaseSampleTimeChanged -= Acq_BaseSampleTimeChanged;
            acq.FullNameChanged -= Acq_FullNameChanged;
         }
      }

      /// <summary>
      /// Besides the interpreter event, OnSubMemberAdded calls this directly with EventArgs.Empty,
      /// so refreshProps is false on that path. It hooks the new acquisition, recomputes Enabled,
      /// time-shift channels and name, then requests unbind or rebind and updates the maximum
      /// sample time.
      /// </summary>
      protected virtual void AcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
      {
         // Style properties are parsed from the acquisition only when the event args are
         // AcquisitionChangedEventArgs with RefreshPropertiesFromAcquistion set.
         var refreshProps = (e as AcquisitionInterpreter.AcquisitionChangedEventArgs)?.RefreshPropertiesFromAcquistion ?? false;
         if ( sender is AcquisitionInterpreter inter )
         {
            var acq = ( ( AcquisitionInterpreter ) sender ).Acquisition;
            if ( acq != null )
            {
               acq.EnabledChanged += Acquisition_EnabledChanged;
               acq.NameChanged += Acquisition_NameChanged;
               acq.ScopeClientChannelChanged += Acq_ScopeClientChannelChanged;
               acq.BaseSampleTimeChanged += Acq_BaseSampleTimeChanged;
               acq.FullNameChanged += Acq_FullNameChanged;
               if ( refreshProps )
                  _tryParseChannelStyleProperties(acq.ChannelStyleInformation);
               // The channel is enabled only if every contained acquisition is enabled. This is
               // skipped while cloning, so a clone keeps its copied state.
               var contInters = ContainedAcquisitions;
               if ( !isCloning && contInters.Count() > 0 )
                  Enabled = contInters.All(x => x.Enabled);
               _RefreshChannels();

               // Calls the name handler directly, so a channel named after its acquisitions picks
               // up the new acquisition's name at once.
               Acquisition_NameChanged(inter, EventArgs.Empty);
            }
            else
               inter.ScopeClientChannel = null;

            // Regenerated names are skipped for Custom naming and while reading XML, so loaded
            // names are not overwritten.
            if ( NameRelationInfo != null && NameRelationInfo.UsedNameType != NameType.Custom && !onReadXML )
               UpdateName();

            // A GUID without a resolved acquisition means the reference is dangling, so the
            // channel asks to be unbound. Every other case asks for a rebind.
            if ( inter.Acquisition == null && inter.AcquisitionGUID != Guid.Empty )
               RaiseUnbind();
            else
               RaiseRebind();

            _UpdateMaxUsedSampleTime();
         }
      }

      /// <summary>
      /// Full-name changes only matter when the naming mode is DetailLevel.
      /// </summary>
      private void Acq_FullNameChanged(object sender, EventArgs e)
      {
         if ( NameRelationInfo != null && NameRelationInfo.UsedNameType == NameType.DetailLevel )
            UpdateName();
      }

      private void Acq_BaseSampleTimeChanged(object sender, EventArgs e)
      {
         _UpdateMaxUsedSampleTime();
      }

      /// <summary>
      /// When an acquisition loses its client channel, every interpreter bound to it drops its
      /// time-shifted channel. When it gets one, the time-shifted channels are registered again.
      /// </summary>
      private void Acq_ScopeClientChannelChanged(object sender, EventArgs e)
      {
         if ( sender is Acquisition acq )
         {
            if ( acq.ScopeClientChannel == null )
            {
               foreach ( var inter in subMember.OfType<AcquisitionInterpreter>().Where(x => x.Acquisition == acq) )
                  inter.ScopeClientChannel = null;
            }
            else
               _RefreshChannels();
         }
      }

      /// <summary>
      /// Mirrors acquisition state: one disabled acquisition disables the channel. When all are
      /// enabled, the Enabled setter runs validation, which re-enables each acquisition.
      /// </summary>
      private void Acquisition_EnabledChanged(object sender, EventArgs e)
      {
         var inters = ContainedAcquisitions;
         if ( inters.Count() > 0 )
            Enabled = inters.All(x => x.Enabled);
      }

      private void Acquisition_NameChanged(object sender, EventArgs e)
      {
         if ( NameRelationInfo != null && NameRelationInfo.UsedNameType == NameType.Acquisition )
            UpdateName();
      }

      /// <summary>
      /// Counts only interpreters with a bound acquisition; Validate and CalcPrioSampleTimeIndex
      /// depend on this count.
      /// </summary>
      internal int AcquisitionCount
      {
         get
         {
            return SubMember.OfType<AcquisitionInterpreter>().Where(x => x.Acquisition != null).Count();
         }
      }

      [Browsable(false), XmlIgnore]
      public ChannelStyle Style
      {
         // Returns the first ChannelStyle among direct members. _AddMember removes an existing
         // style before adding a new one, so there is normally only one.
         get
         {
            foreach ( var st in subMember.OfType<ChannelStyle>() )
            {
               return st;
            }
            return null;
         }
      }

      [Browsable(false), XmlIgnore]
      public IEnumerable<Acquisition> ContainedAcquisitions
      {
         // Lazy iterator: each enumeration walks the members again, and an acquisition shared by
         // two interpreters is yielded twice.
         get
         {
            foreach ( var inter in subMember.OfType<AcquisitionInterpreter>() )
            {
               if ( inter.Acquisition != null )
                  yield return inter.Acquisition;
            }
         }
      }

      /// <summary>
      /// Yields X, Y and Z channels for each usage that has an interpreter, even when that channel
      /// is null. A null entry therefore marks an interpreter without a client channel, which
      /// HasMissingScopeChannel detects.
      /// </summary>
      private IEnumerable<ClientChannel> GetAllClientChannels()
      {
         ClientChannel cc;
         bool inter;

         cc = GetClientChannel(DataUsage.X, out inter);
         if ( inter ) yield return cc;

         cc = GetClientChannel(DataUsage.Y, out inter);
         if ( inter ) yield return cc;

         cc = GetClientChannel(DataUsage.Z, out inter);
         if ( inter ) yield return cc;

         if ( DynamicStyles != null )
         {
            // Adds reference channels of enabled conditions that sit in enabled dynamic styles; a
            // null reference channel is not yielded here.
            foreach ( var cc2 in DynamicStyles.SubMember.OfType<DynamicStyle>().Where(x => x.Enabled).SelectMany(x => x.SubMember.OfType<Condition>().Where(y => y.Enabled)) )
            {
               // Prefers the interpreter's own (time-shifted) client channel and falls back to the
               // acquisition's channel.
               var cl = cc2.ReferenceAcquisitionInterpreter?.ScopeClientChannel;
               if ( cl == null )
                  cl = cc2.ReferenceAcquisitionInterpreter?.Acquisition?.ScopeClientChannel;
               if ( cl != null )
                  yield return cl;
            }
         }
      }

      /// <summary>
      /// Uses the first interpreter with the given usage. foundInter is true even when no client
      /// channel can be found, so callers can tell "no interpreter" apart from "interpreter without
      /// channel".
      /// </summary>
      internal ClientChannel GetClientChannel(DataUsage usage, out bool foundInter)
      {
         if ( Find<AcquisitionInterpreter>(x => x.Usage == usage, out var inter) )
         {
            foundInter = true;
            if ( inter.ScopeClientChannel != null )
               return inter.ScopeClientChannel;
            return inter.Acquisition?.ScopeClientChannel;
         }
         foundInter = false;
         return null;
      }

      internal bool HasClientChannel(DataUsage usage)
      {
         return GetClientChannel(usage, out var _) != null;
      }

      /// <summary>
      /// True only if every listed usage has a client channel; an empty argument list yields true
      /// because All holds on an empty sequence.
      /// </summary>
      internal bool HasClientChannel(params DataUsage[] usage)
      {
         return usage.All(x => HasClientChannel(x));
      }


      [Browsable(false), XmlIgnore]
      internal bool HasMissingScopeChannel
      {
         // Lazy cache: computed from ScopeChannels on first read and kept until
         // ResetClientChannels clears it.
         get
         {
            if ( !_HasMissingScopeChannel.HasValue )
            {
               lock ( channelChacheSync )
               {
                  _HasMissingScopeChannel = ScopeChannels.Any(x => x == null);
               }
            }
            return _HasMissingScopeChannel.Value;
         }
      }

      System.Nullable<bool> _HasMissingScopeChannel = null;

      [Browsable(false), XmlIgnore]
      internal ReadOnlyCollection<ClientChannel> ScopeChannels
      {
         // Built once under the lock from GetAllClientChannels. Distinct merges repeated channels,
         // including several nulls into one, and sorting by FileHandle puts a null first as -1.
         // Example: handles 7, 3 and a null give [null, 3, 7].
         get
         {
            lock ( channelChacheSync )
            {
               if ( _ScopeChannels == null )
               {
                  _ScopeChannels =
                     GetAllClientChannels().Distinct()
                        .OrderBy(x => x?.FileHandle ?? -1).ToList().AsReadOnly();
               }
               return _ScopeChannels;
            }
         }
      }

      ReadOnlyCollection<ClientChannel> _ScopeChannels = null;
               
      /// <summary>
      /// Both caches must be cleared when interpreters or client channels change; otherwise
      /// ScopeChannels and HasMissingScopeChannel keep returning the old set.
      /// </summary>
      internal void ResetClientChannels()
      {
         lock ( channelChacheSync )
         {
            _ScopeChannels = null;
            _HasMissingScopeChannel = null;
         }
      }

      [Browsable(false)]
      public DynamicStyleContainer DynamicStyles
      {
         // Set when a DynamicStyleContainer is added as a member and set back to null when it is
         // removed.
         get
         {
            return _DynamicStyles;
         }
      }
      DynamicStyleContainer _DynamicStyles = null;

      #endregion

      #endregion

      #endregion

      #region Properties

      /// <summary>
      /// Snapshot of ScopeChannels taken when Binded turns true and cleared when it turns false.
      /// </summary>
      internal ReadOnlyCollection<ClientChannel> BindedChannels { get; private set; }

      /// <summary>
      /// Index into BindedChannels chosen by CalcPrioSampleTimeIndex at bind time, or -1 when no
      /// channel takes priority or the channel is unbound.
      /// </summary>
      internal int BindedSampleTimePrioChannel { get; private set; }

      /// <summary>
      /// Validate treats 0 as "all acquisitions must share a sample time"; CalcPrioSampleTimeIndex
      /// compares it with AcquisitionCount.
      /// </summary>
      internal int SampleTimePrioMaxAcquisitions { get; set; }

      bool _binded;
      /// <summary>
      /// Reacts only to real changes; binding takes the channel snapshot and priority index,
      /// unbinding clears them.
      /// </summary>
      internal bool Binded
      {
         get { return _binded; }
         set
         {
            if ( value != _binded )
            {
               _binded = value;
               if ( _binded )
               {
                  BindedChannels = ScopeChannels;
                  BindedSampleTimePrioChannel = CalcPrioSampleTimeIndex();
               }
               else
               {
                  BindedChannels = null;
                  BindedSampleTimePrioChannel = -1;
               }
            }
         }
      }

      /// <summary>
      /// Set by Unbind and cleared by Bind. While set, RaiseUnbind and RaiseRebind do nothing, so
      /// batch edits in _Copy and _Link produce one rebind at the end.
      /// </summary>
      bool SupressRebind = false;

      #region Visible

      /// <summary>
      /// Kept by _UpdateMaxUsedSampleTime as the largest SampleTime of the contained acquisitions,
      /// or 0 when there are none.
      /// </summary>
      uint _MaxContainedSampleTime = 0;
      [Visible(false), Browsable(false), ReadOnly(true), XmlIgnore]
      public uint MaxContainedSampleTime
      {
         get { return _MaxContainedSampleTime; }
      }

      bool _enabled = false;
      [RefreshProperties(RefreshProperties.All), ResourceCategory("Common")]
      [Browsable(true), ReadOnly(false)]
      public bool Enabled
      {
         get
         {
            return _enabled;
         }

         set
         {
            // Unchanged values do nothing. A rejected value is dropped silently, and no command is
            // recorded.
            if ( _enabled != value )
            {
               // The command label shows the new value before the old one.
               var com = new MeasurementCommand(String.Format("{0}.Enabled <{1}->{2}>",Title, value, _enabled), Namespace);
               if ( OnEnabledValidating(value) )
               {
                  com.PreValue = _enabled;
                  com.SetValue = value;
                  // Undo and redo repeat the same before/after notifications as a direct set, so
                  // unbind/rebind, icon refresh and events follow each step.
                  com.UndoAction = (object preVal) =>
                  {
                     OnBeforeEnabledChanged();
                     _enabled = (bool)preVal;
                     OnEnabledChanged();
                     return;
                  };
                  com.RedoAction = (object setVal) =>
                  {
                     OnBeforeEnabledChanged();
                     _enabled = (bool)setVal;
                     OnEnabledChanged();
                     return;
                  };
                  OnBeforeEnabledChanged();
                  _enabled = value;
                  OnEnabledChanged();

                  UndoRedoManager.Instance.Append(com);
               }
            }
         }
      }

      /// <summary>
      /// Enabling tries to enable each bound acquisition. If one stays disabled, a warning is
      /// raised and the change is refused; acquisitions enabled earlier in the loop remain enabled.
      /// </summary>
      protected internal virtual bool OnEnabledValidating(bool value)
      {
         if ( value )
         {
            foreach ( var inter in SubMember.OfType<AcquisitionInterpreter>().Where(x => x.Acquisition != null) )
            {
               inter.Acquisition.Enabled = true;
               if ( !inter.Acquisition.Enabled )
               {
                  RaiseMessage(Resource.Channel_OnEnabledValidating_Enabling_Channel_not_possible_, MessageEventArgs.MessageType.Warning);
                  return false;
               }
            }
         }
         // After the acquisition check, external EnabledValidating handlers can still cancel the
         // change.
         var args = new ValidatingEventArgs(value);
         EnabledValidating?.Invoke(this, args);
         return !args.Cancel;
      }
      public event EventHandler<ValidatingEventArgs> EnabledValidating;

      protected internal virtual void OnBeforeEnabledChanged()
      {
         RaisePropertyChanging("Enabled");
      }
      public event EventHandler EnabledChanged;
      /// <summary>
      /// Disabling a bound channel requests an unbind, and enabling an unbound one requests a
      /// rebind. The icon is refreshed because it shows the enabled state.
      /// </summary>
      protected internal virtual void OnEnabledChanged()
      {
         if ( !Enabled && Binded )
            RaiseUnbind();
         else if ( Enabled && !Binded )
            RaiseRebind();
         RefreshIcon();
         EnabledChanged?.Invoke(this, EventArgs.Empty);
         RaisePropertyChanged("Enabled", true);
      }

      [Visible(false), Browsable(false), ReadOnly(true), XmlIgnore]
      public int LayerAmount
      {
         get { return GetSubMember<ChannelLayer>().Count(); }
      }

      internal int CreatedIndex { get; set; }

      #endregion

      #region OverrideProperties

      #region Appearance

      /// <summary>
      /// Only the property attributes are overridden here; colour logic runs in
      /// OnDisplayColorValidating and OnDisplayColorChanged.
      /// </summary>
      [RefreshProperties(RefreshProperties.All), ResourceCategory("Appearance"),
      Visible(true), Browsable(true), ReadOnly(false),
      ResourceDisplayName("Channel.LineColor"), Description("")]
      public override System.Drawing.Color DisplayColor
      {
         get
         {
            return base.DisplayColor;
         }
         set
         {
            base.DisplayColor = value;
         }
      }

      #endregion

      #region TypeConverter

      [RefreshProperties(RefreshProperties.All)]
      [ReadOnly(true), ResourceDisplayName("Channel.MaxInterpreterCount"), ResourceDescription("Channel.MaxInterpreterCount"), ResourceCategory("Misc")]
      [XmlIgnore, Browsable(false)]
      public int MaxInterpreterCount
      {
         get
         {
            return _MaxInterpreterCount;
         }
         // Opens a multi-command with this command before the value changes and closes it
         // afterwards, so commands appended while excess interpreters are trimmed are grouped with
         // it. A rejected value records nothing.
         set
         {
            if ( _MaxInterpreterCount != value )
            {
               MeasurementMultiCommand multiCom = null;
               var com = new MeasurementCommand(String.Format("{0}.MaxInterpreterCount <{1}->{2}>", Title, value, _MaxInterpreterCount), Namespace);
               if ( OnMaxInterpreterCountValidating(value) )
               {
                  multiCom = UndoRedoManager.Instance.StartMultiCommand(com);

                  com.PreValue = _MaxInterpreterCount;
                  com.SetValue = value;
                  com.UndoAction = (object preVal) =>
                  {
                     OnBeforeMaxInterpreterCountChanged();
                     _MaxInterpreterCount = (int)preVal;
                     OnMaxInterpreterCountChanged();
                     return;
                  };
                  com.RedoAction = (object setVal) =>
                  {
                     OnBeforeMaxInterpreterCountChanged();
                     _MaxInterpreterCount = (int)setVal;
                     OnMaxInterpreterCountChanged();
                     return;
                  };

                  OnBeforeMaxInterpreterCountChanged();
                  _MaxInterpreterCount = value;
                  OnMaxInterpreterCountChanged();
               }

               if ( multiCom != null )
                  UndoRedoManager.Instance.EndMultiCommand(multiCom);
            }
         }
      }
      /// <summary>
      /// Starts at 0, so the constructor's assignment of 3 always counts as a change.
      /// </summary>
      int _MaxInterpreterCount = 0;
      /// <summary>
      /// Values below 1 are rejected before any external handler is asked; for example 0 or -2
      /// leave the maximum unchanged.
      /// </summary>
      protected internal virtual bool OnMaxInterpreterCountValidating(int value)
      {
         if ( value < 1 )
            return false;
         var args = new ValidatingEventArgs(value);
         MaxInterpreterCountValidating?.Invoke(this, args);
         return !args.Cancel;
      }
      public event EventHandler<ValidatingEventArgs> MaxInterpreterCountValidating;

      protected internal virtual void OnBeforeMaxInterpreterCountChanged()
      {
         RaisePropertyChanging("MaxInterpreterCount");
      }
      public event EventHandler MaxInterpreterCountChanged;
      /// <summary>
      /// Removes the first interpreter until the count fits. Example: members X, Y, Z with a new
      /// maximum of 1 remove X, then Y, leaving Z. The undo action only restores the field and
      /// re-runs this trim.
      /// </summary>
      protected internal virtual void OnMaxInterpreterCountChanged()
      {
         while ( subMember.OfType<AcquisitionInterpreter>().Count() > MaxInterpreterCount )
            RemoveMember(subMember.OfType<AcquisitionInterpreter>().First());
         MaxInterpreterCountChanged?.Invoke(this, EventArgs.Empty);
         RaisePropertyChanged("MaxInterpreterCount");
      }

      [Browsable(false), XmlIgnore]
      public Guid CloneAncestorGuid
      {
         // Part of IRptCloneInformation; a change raises PropertyChanged for CloneAncestorGuid.
         get
         {
            return _CloneAncestorGuid;
         }
         set
         {
            if ( _CloneAncestorGuid != value )
            {
               _CloneAncestorGuid = value;
               CloneAncestorGuidChanged();
            }
         }
      }
      Guid _CloneAncestorGuid = Guid.Empty;

      public void CloneAncestorGuidChanged()
      {
         RaisePropertyChanged("CloneAncestorGuid");
      }

      [Browsable(false), XmlIgnore]
      public bool IsRptClone
      {
         // Part of IRptCloneInformation; a change raises PropertyChanged for IsRptClone.
         get
         {
            return _IsRptClone;
         }
         set
         {
            if ( _IsRptClone != value )
            {
               _IsRptClone = value;
               IsRptCloneChanged();
            }
         }
      }
      bool _IsRptClone;

      public void IsRptCloneChanged()
      {
         RaisePropertyChanged("IsRptClone");
      }
      #endregion

      /// <summary>
      /// Alias of Name for the property grid with NameConverter; it is XmlIgnore, so only Name
      /// itself is written.
      /// </summary>
      [RefreshProperties(RefreshProperties.All), ReadOnly(false), Visible(true),
      DisplayName("Name"), Category("Common"),
      TypeConverter(typeof(NameConverter)), XmlIgnore]
      public string ChannelName { get => Name; set => Name = value; }

      #endregion

      #endregion

      /// <summary>
      /// A name that no longer matches the generated one switches naming to Custom, so later
      /// acquisition changes do not overwrite a user-chosen name. Clone and XML read are excluded.
      /// </summary>
      protected override void OnNameChanged()
      {
         base.OnNameChanged();
         if ( !OnCloneOrReadXML && NameRelationInfo != null && NameRelationInfo.UsedNameType != NameType.Custom && !NameRelationInfo.nameIsExpected(Name, CreateName()) )
            NameRelationInfo.UsedNameType = NameType.Custom;
      }

      /// <summary>
      /// Called for descendants as well as direct members, which is why several cases test
      /// subMember.Contains before treating the member as a direct child.
      /// </summary>
      protected override void OnSubMemberAdded(MeasurementMemberBase Added)
      {
         switch ( Added )
         {
            // A direct ChannelStyle has its visibility tracked for the icon. A ChannelStyle inside
            // a ChannelLayer copies the main style's visibility, except while reading XML.
            case ChannelStyle cs:
               if ( subMember.Contains(cs) )
               {
                  cs.VisibleChanged += Style_VisibleChanged;
                  RefreshIcon();
               }
               else if ( !onReadXML && FirstOrDefault<ChannelLayer>(x => x.Contains(cs, false)) != null && Style != null )
                  cs.Visible = Style.Visible;
               break;
            // For a direct interpreter, hooks its events, aligns its data usage with its siblings
            // and attaches its acquisition through AcquisitionChanged. A disabled acquisition then
            // disables the whole channel.
            case AcquisitionInterpreter inter:
               if ( subMember.Contains(inter) )
               {
                  inter.HighlightEvent += AcquisitionInterpreter_HighlightEvent;
                  Helper.AcquisitionInterpreterParentHelper.UpdateInterpreterDataUsage(inter, GetSubMember<AcquisitionInterpreter>());
                  inter.BeforeAcquisitionChanged += AcquisitionInterpreter_BeforeAcquisitionChanged;
                  inter.AcquisitionChanged += AcquisitionInterpreter_AcquisitionChanged;
                  inter.AcquisitionValidating += AcquisitionInterpreter_AcquisitionValidating;
                  AcquisitionInterpreter_AcquisitionChanged(inter, EventArgs.Empty);
                  if ( inter.Acquisition != null && !inter.Acquisition.Enabled )
                     Enabled = false;
               }
               // Runs for nested interpreters too, so names based on acquisitions follow any
               // interpreter added below the channel.
               if ( NameRelationInfo != null && NameRelationInfo.UsedNameType == NameType.Acquisition )
                  UpdateName();
               break;
            // A series added while dynamic styles exist becomes Gantt. For colour, a Plum channel
            // adopts the series colour; otherwise the channel colour is pushed to the series, e.g.
            // a red channel turns a blue series red.
            case SeriesStyle ss:
               if ( !OnCloneOrReadXML && DynamicStyles != null )
                  ss.SeriesType = SeriesTypes.Gantt;
               if ( ss.DisplayColor != DisplayColor )
               {
                  if ( DisplayColor != Color.Plum )
                     ss.DisplayColor = DisplayColor;
                  else
                     DisplayColor = ss.DisplayColor;
               }
               ss.DisplayColorChanged += SeriesStyle_DisplayColorChanged;
               ss.UpdateInitColors();
               break;
            // Kept so DynamicStyles can return the container without searching.
            case DynamicStyleContainer cont:
               _DynamicStyles = cont; 
               break;
            // A new dynamic style turns the channel's series into Gantt, except during clone or
            // XML read, and receives the channel colour.
            case DynamicStyle div:
               if ( !OnCloneOrReadXML && FindSeriesStyle(out var ss2) )
                  ss2.SeriesType = SeriesTypes.Gantt;
               div.ChannelColor = DisplayColor;
               div.EnabledChanged += DynamicStyle_EnabledChanged;
               break;
            // A condition with neither a reused acquisition nor an interpreter GUID references the
            // Y interpreter, or the X interpreter when no Y exists. An enabled condition triggers
            // a rebind because its reference channel belongs to ScopeChannels.
            case Condition cond:
               if ( cond.ReusedAcquisitionOrInterpreter == Guid.Empty && cond.InterpreterGUID == Guid.Empty )
               {
                  var inter = subMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.Y);
                  if ( inter == null )
                     inter = subMember.OfType<AcquisitionInterpreter>().FirstOrDefault(x => x.Usage == DataUsage.X);
                  cond.ReferenceAcquisitionInterpreter = inter;
               }
               cond.ReferenceAcquisitionInterpreterChanged += Condition_ReferenceAcquisitionInterpreterChanged;
               cond.EnabledChanged += Condition_EnabledChanged;
               if ( cond.Enabled )
                  RaiseRebind();
               break;
            // A new time-shift style makes each interpreter register a time-shifted client
            // channel.
            case TimeShiftStyle tss:
               tss.TimeShiftChanged += TimeShiftStyle_TimeShiftChanged;
               _RefreshChannels();
               break;
            // Each chart layer needs a ChannelStyle; one holding a default SeriesStyle is created
            // when the layer has none.
            case ChannelLayer chartLayer:
                if ( !chartLayer.Any<ChannelStyle>() )
                {
                    var chanStyle = new ChannelStyle();
                    chanStyle.AddMember(new SeriesStyle());
                    chartLayer.AddMember(chanStyle);
                }
                break;
         }
         // After the base handling, any addition re-applies style information from the Y
         // interpreter's acquisition, if there is one.
         base.OnSubMemberAdded(Added);
         if ( subMember.Any(x => x is AcquisitionInterpreter) )
         {
            var inter = subMember.Where(x => x is AcquisitionInterpreter)
                              .Cast<AcquisitionInterpreter>().Where(x => x.Usage == DataUsage.Y).FirstOrDefault();
            if ( inter != null && inter.Acquisition != null )
               _tryParseChannelStyleProperties(inter.Acquisition.ChannelStyleInformation);
         }
      }

      protected override void WriteSubMember(MeasurementMemberBase member, System.Xml.XmlWriter writer)
      {
         if ( !WriteLinkedComments )
         {
            if ( member is Comment && ( ( Comment ) member ).IsLinked == true )
            {
               return;
            }
         }
         base.WriteSubMember(member, writer);
      }

      /// <summary>
      /// Reads the shift from the first TimeShiftStyle of the main Style. A non-zero shift
      /// registers a shifted client channel for each bound interpreter. A zero shift clears the
      /// override, so GetClientChannel falls back to the acquisition's own channel.
      /// </summary>
      private void _RefreshChannels()
      {
         long timeShift = 0L;
         if ( Style != null )
         {
            var tse = Style.SubMember.OfType<TimeShiftStyle>().FirstOrDefault();
            if ( tse != null && tse.TimeShift != 0L )
               timeShift = tse.TimeShift;
         }

         foreach ( var inter in subMember.OfType<AcquisitionInterpreter>() )
         {
            if ( inter.Acquisition != null && inter.Acquisition.ScopeClientChannel != null )
            {
               if ( timeShift != 0 )
                  inter.ScopeClientChannel = ( ( ITimeShiftCCOwner ) inter.Acquisition.ScopeClientChannel ).RegisterTimeShiftClientChannel(timeShift);
               else
                  inter.ScopeClientChannel = null;
            }
         }
      }

      /// <summary>
      /// When the channel is bound, it is unbound before the client channels are swapped and
      /// rebound afterwards.
      /// </summary>
      private void TimeShiftStyle_TimeShiftChanged(object sender, EventArgs e)
      {
         var binded = Binded;
         if ( binded )
            RaiseUnbind();
         _RefreshChannels();
         if ( binded )
            RaiseRebind();
      }

      /// <summary>
      /// Returns arg.Time as left by the GetTime subscriber for position posIdx.
      /// </summary>
      public long GetChannelTime(int posIdx)
      {         
         var arg = new GetChannelTimeArgs(posIdx);
         GetTime?.Invoke(this, arg);
         return arg.Time;
      }

      /// <summary>
      /// Enabling or disabling a condition changes which client channels feed the channel, hence
      /// the rebind.
      /// </summary>
      private void Condition_EnabledChanged(object sender, EventArgs e)
      {
         RaiseRebind();
      }

      private void DynamicStyle_EnabledChanged(object sender, EventArgs e)
      {
         RaiseRebind();
      }

      /// <summary>
      /// Only enabled conditions contribute a reference channel, so only they need a rebind when
      /// the reference changes.
      /// </summary>
      private void Condition_ReferenceAcquisitionInterpreterChanged(object sender, EventArgs e)
      {
         var cond = sender as Condition;
         if ( cond != null && cond.Enabled )
            RaiseRebind();
      }

      /// <summary>
      /// Undoes the subscriptions made in OnSubMemberAdded for each member type and keeps derived
      /// state such as DynamicStyles and the maximum sample time current.
      /// </summary>
      protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
      {
         switch ( Removed )
         {
            case ChannelStyle cs:
               cs.VisibleChanged -= Style_VisibleChanged;
               RefreshIcon();
               break;
            case SeriesStyle ss:
               ss.DisplayColorChanged -= SeriesStyle_DisplayColorChanged;
               break;
            case AcquisitionInterpreter inter:
               inter.HighlightEvent -= AcquisitionInterpreter_HighlightEvent;
               inter.BeforeAcquisitionChanged -= AcquisitionInterpreter_BeforeAcquisitionChanged;
               inter.AcquisitionChanged -= AcquisitionInterpreter_AcquisitionChanged;
               inter.AcquisitionValidating -= AcquisitionInterpreter_AcquisitionValidating;
               if ( inter.Acquisition != null )
                  inter.Acquisition.EnabledChanged -= Acquisition_EnabledChanged;
               // The maximum sample time is recalculated without the removed interpreter's
               // acquisition.
               _UpdateMaxUsedSampleTime();
               break;
            case DynamicStyleContainer cont:
               _DynamicStyles = null;
               break;
            case DynamicStyle div:
               div.EnabledChanged -= DynamicStyle_EnabledChanged;
               break;
            case Condition cond:
               cond.ReferenceAcquisitionInterpreterChanged -= Condition_ReferenceAcquisitionInterpreterChanged;
               cond.EnabledChanged -= Condition_EnabledChanged;
               // Removing an enabled condition drops its reference channel, so a rebind is
               // requested.
               if ( cond.Enabled )
                  RaiseRebind();
               break;
            // Removing a non-zero time shift clears every interpreter's shifted client channel.
            case TimeShiftStyle tss:
               tss.TimeShiftChanged -= TimeShiftStyle_TimeShiftChanged;
               if ( tss.TimeShift != 0L )
               {
                  var intersWithCC = subMember.OfType<AcquisitionInterpreter>().Where(x => x.ScopeClientChannel != null);
                  foreach ( var inter in intersWithCC )
                     inter.ScopeClientChannel = null;
               }
               break;
         }
         base.OnSubMemberRemoved(Removed);
      }

      /// <summary>
      /// Runs before the member is inserted. It keeps at most one ChannelStyle and one
      /// DynamicStyleContainer and enforces the interpreter limit. Any other type must pass
      /// IsAllowedMember, or WrongChildTypeException is thrown.
      /// </summary>
      protected override void _AddMember(MeasurementMemberBase add)
      {
         switch ( add )
         {
            case ChannelStyle _:
               if ( Style != null )
                  RemoveMember(Style);
               break;
            case DynamicStyleContainer _cont:
               if ( DynamicStyles != null )
                  RemoveMember(DynamicStyles);
               break;
            case AcquisitionInterpreter inter:
               // At capacity an empty interpreter is evicted first, otherwise the first one.
               // Example: with a maximum of 3 and X, Y, Z all bound, adding a fourth removes X.
               if ( subMember.OfType<AcquisitionInterpreter>().Count() == MaxInterpreterCount )
               {
                  var emptyInter = subMember.FirstOrDefault(x => x is AcquisitionInterpreter && ( ( AcquisitionInterpreter ) x ).Acquisition == null) as AcquisitionInterpreter;
                  if ( emptyInter != null )
                     RemoveMember(emptyInter);
                  else
                  {
                     var first = subMember.OfType<AcquisitionInterpreter>().First();
                     RemoveMember(first);
                  }
               }
               // Style and Trigger usages are reset to NONE for channel interpreters.
               if ( inter.Usage == DataUsage.Style || inter.Usage == DataUsage.Trigger )
                  inter.Usage = DataUsage.NONE;
               break;
            default:
               if ( !IsAllowedMember(add) )
               {
                  throw new WrongChildTypeException(this, add);
               }
               break;
         }
         base._AddMember(add);
      }

      /// <summary>
      /// Types handled by the switch in _AddMember are allowed there; this list covers the
      /// remaining direct member types, and subclasses can extend it.
      /// </summary>
      protected virtual bool IsAllowedMember(MeasurementMemberBase member)
      {
         return member is ChannelLayer ||
            member is Comment ||
            member is CommentGroup ||
            member is NameRelationInfo;
      }

      /// <summary>
      /// Removing an interpreter requests a rebind after the base removal has finished.
      /// </summary>
      protected override void _RemoveMember(MeasurementMemberBase rem)
      {
         bool recol = false;
         if ( rem is AcquisitionInterpreter )
         {
            recol = true;
         }
         base._RemoveMember(rem);
         if ( recol )
         {
            RaiseRebind();
         }
      }

     #endregion

      /// <summary>
      /// Copies Enabled and the maximum into the backing fields, with no validation, undo command
      /// or trim.
      /// </summary>
      protected override void _SetCopy(MeasurementMemberBase org)
      {
         base._SetCopy(org);
         if ( org is Channel )
         {
            _enabled = (( Channel ) org).Enabled;
            // A copy holds as many interpreters as its original.
            _MaxInterpreterCount = (( Channel ) org).MaxInterpreterCount;
         }
      }

      public override string ToString()
      {
         return Name;
      }

      /// <summary>
      /// Dynamic styles are placed inside the container, which is created on demand. That nested
      /// AddMember sets _DynamicStyles through OnSubMemberAdded before DynamicStyles is read on the
      /// next line.
      /// </summary>
      public override void AddMember(MeasurementMemberBase add)
      {
         MeasurementMultiCommand mCom = null;
         try
         {
            switch ( add )
            {
               case DynamicStyle div:
                  if ( DynamicStyles == null )
                     AddMember(new DynamicStyleContainer());
                  DynamicStyles.AddMember(add);
                  break;
               default:
                  base.AddMember(add);
                  break;
            }
         }
         finally
         {
            if ( mCom != null )
               UndoRedoManager.Instance.EndMultiCommand(mCom);
         }
      }

      /// <summary>
      /// The state argument of SwitchVisible and SwitchEnabeld reflects Style visibility (true when
      /// there is no style) and Enabled when the list is built. The delegates read Style again when
      /// they run.
      /// </summary>
      public override MenuCommand[] GetCommands()
      {
         var coms = new List<MenuCommand>(base.GetCommands())
         {
            new MenuCommand("NewDynamicStyle", delegate(object o)
            {
               AddMember(new DynamicStyle());
            }, true, CouldAddDynamicStyle, false),

            new MenuCommand("SwitchVisible", delegate(object o)
            {
               if(Style != null)
                  Style.Visible = (bool)o;
            }, true, true, Style == null || Style.Visible),
            new MenuCommand("SwitchEnabeld", delegate(object o)
            {
               Enabled = (bool)o;
            }, true, true, Enabled),

            new MenuCommand("ApplyFullSymbolName",delegate(object o)
            {
            }, true, true, false),

            new MenuCommand("GoToAcquisition",delegate(object o)
            {
            }, subMember.OfType<AcquisitionInterpreter>().Any(x => x.Acquisition != null), true, false),

            new MenuCommand("AddComment", delegate(object o)
            {
               var com = AddComment();
               FocusHelper.RaiseFocus(this, com);
            }),
            new MenuCommand("AddTemplateComment", delegate(object o)
            {
               var com = AddTemplateComment(o as string);
               if(com != null)
                  FocusHelper.RaiseFocus(this, com);
            })
         };
         return coms.ToArray();
      }

      /// <summary>
      /// Searches direct interpreters first, then those held by the dynamic style container;
      /// returns null when the GUID is in neither.
      /// </summary>
      public override AcquisitionInterpreter GetInterpeter(Guid guid)
      {
         foreach ( var inter in GetSubMember<AcquisitionInterpreter>() )
         {
            if ( inter.Guid == guid )
               return inter;
         }
         if ( DynamicStyles != null && DynamicStyles.FindInterpreter(guid, out var found) )
            return found;
         return null;
      }

      /// <summary>
      /// A colour change on the series becomes the channel colour, which OnDisplayColorChanged then
      /// writes back to the series.
      /// </summary>
      private void SeriesStyle_DisplayColorChanged(object sender, EventArgs e)
      {
         var ss = sender as SeriesStyle;
         if ( ss != null )
            DisplayColor = ss.DisplayColor;
      }

      public void GetInnerCommands(EventArgs e)
      {
         AddItemsToContextMenu?.Invoke(this, e);
      }

      public void Set_WriteComments(Boolean value)
      {
         WriteLinkedComments = value;
      }

      /// <summary>
      /// Looks only in the main Style, not in chart-layer styles.
      /// </summary>
      private bool FindSeriesStyle(out SeriesStyle seriesStyle)
      {
         seriesStyle = Style?.FirstOrDefault<SeriesStyle>();
         return seriesStyle != null;
      }

      /// <summary>
      /// Dynamic styles can be added for YT, XY, XYZ, Digital and YIFusion charts; the
      /// drag-and-drop check in _PrepaireInteraction does not include YIFusion.
      /// </summary>
      private bool CouldAddDynamicStyle
      {
         get
         {
            var type = InteractionHelper.GetChartType(this);
            if ( type == ChartType.YT || type == ChartType.XY || type == ChartType.XYZ || type == ChartType.Digital || ( type == ChartType.YIFusion ) )
               return true;
            return false;
         }
      }

      /// <summary>
      /// No-op without a NameRelationInfo or in Custom mode.
      /// </summary>
      private void UpdateName()
      {
         if ( NameRelationInfo != null && NameRelationInfo.UsedNameType != NameType.Custom )
            Name = CreateName();
      }

      public String CreateName()
      {
         if ( NameRelationInfo != null )
            return CreateName(NameRelationInfo);
         return DEFAULT_NAME;
      }

      /// <summary>
      /// Joins the generated names of all interpreters, ordered by DataUsage value, with ", " once
      /// at least one interpreter has an acquisition. Interpreters without an acquisition are still
      /// included.
      /// </summary>
      public String CreateName(NameRelationInfo nameRelationInfo)
      {
         if ( SubMember.OfType<AcquisitionInterpreter>().Any(x => x.Acquisition != null) )
            return String.Join(", ", SubMember.OfType<AcquisitionInterpreter>().OrderBy(x => x.Usage).Select(x => nameRelationInfo.GetGeneratedAcquisitionName(x.Acquisition)));
         return DEFAULT_NAME;
      }

      /// <summary>
      /// Splits on &lt; &gt; , ; &amp; and then on ':'. Example: "&lt;Color:Red; XOffset:5&gt;"
      /// yields DisplayColor=red and Offset=5. Each pair goes to every non-interpreter member, to
      /// every child of the first ChannelStyle, and to the channel. Tokens without ':' are skipped,
      /// and "a:b:c" uses only a and b.
      /// </summary>
      private void _tryParseChannelStyleProperties(string attributeText)
      {
         if ( !String.IsNullOrEmpty(attributeText) )
         {
            var splittedAttributes = attributeText.Split(new char[]{'<', '>', ',', ';', '&' }, StringSplitOptions.RemoveEmptyEntries);
            foreach ( var childs in splittedAttributes )
            {
               var name_value = childs.Split(':');
               if ( name_value.Length >= 2 ) // name and value
               {
                  // Spaces are removed and some acquisition attribute names are mapped to channel
                  // property names before the lookup.
                  var propName = name_value[0].Replace(" ", "");
                  if ( propName.Equals("Color") || propName.Equals("LineColor") )
                     propName = "DisplayColor";
                  else if ( propName.Equals("XOffset") )
                     propName = "Offset";
                  else if ( propName.Equals("XBitMask") )
                     propName = "BitMask";
                  else if ( propName.Equals("XScaleFactor") )
                     propName = "ScaleFactor";

                  var propValue = name_value[1].Replace(" ", "");
                  foreach ( var item in subMember.Where(x => !( x is AcquisitionInterpreter )) )
                  {
                     _setProperty(item, propName, propValue);
                  }
                  if ( subMember.OfType<ChannelStyle>().FirstOrDefault() != null )
                     foreach ( var item in subMember.OfType<ChannelStyle>().FirstOrDefault().SubMember )
                     {
                        _setProperty(item, propName, propValue);
                     }
                  _setProperty(this, propName, propValue); // set properties directly in the channel
               }
            }
         }
      }

      /// <summary>
      /// A TypeConverterAttribute on the property takes precedence over the type's default
      /// converter. A converter type name that cannot be resolved throws, which the try block in
      /// _setProperty absorbs.
      /// </summary>
      private System.ComponentModel.TypeConverter GetTypeConverter(System.Reflection.PropertyInfo prop)
      {
         var atts = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<System.ComponentModel.TypeConverterAttribute>(prop);
         if ( atts != null )
         {
            var conv = Activator.CreateInstance(Type.GetType(atts.ConverterTypeName)) as System.ComponentModel.TypeConverter;
            if ( conv != null )
               return conv;
         }
         return System.ComponentModel.TypeDescriptor.GetConverter(prop.PropertyType);
      }

      /// <summary>
      /// Property names match without regard to case. The value is lower-cased and converted with
      /// en-US culture, so decimal points must be dots. A value the converter rejects is skipped.
      /// </summary>
      private void _setProperty(MeasurementMemberBase member, string propName, string propValue)
      {
         // Members without a writable public instance property of that name are skipped.
         var prop = member.GetType().GetProperty(propName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance);
         if ( null != prop && prop.CanWrite )
         {
            object val;
            try { val = GetTypeConverter(prop).ConvertFromString(null, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), propValue.ToLower()); }
            catch ( Exception ) { return; }
            // Only conversion failures are caught; exceptions thrown by the property setter itself
            // propagate to the caller.
            prop.SetValue(member, val, null);
         }
      }

      /// <summary>
      /// Example: acquisitions with sample times 10000 and 20000 give 20000; with none bound the
      /// value is 0.
      /// </summary>
      private void _UpdateMaxUsedSampleTime()
      {
         if ( ContainedAcquisitions != null && ContainedAcquisitions.Any() )
            _MaxContainedSampleTime = ContainedAcquisitions.Select(x => x.SampleTime).Max();
         else
            _MaxContainedSampleTime = 0;
      }

      /// <summary>
      /// A priority index exists only when the bound acquisition count equals
      /// SampleTimePrioMaxAcquisitions and is smaller than the client-channel count. It is the
      /// position of the first interpreter's acquisition channel in ScopeChannels. Example: one
      /// acquisition, priority max 1, ScopeChannels [cA, cCond] gives the index of cA; otherwise
      /// -1.
      /// </summary>
      internal virtual int CalcPrioSampleTimeIndex()
      {
         if ( AcquisitionCount == SampleTimePrioMaxAcquisitions && AcquisitionCount < ScopeChannels.Count )
         {
            Acquisition acq = GetSubMember<AcquisitionInterpreter>().Select(x => x.Acquisition).FirstOrDefault();
            if ( acq != null && ScopeChannels.Contains(acq.ScopeClientChannel) )
               return ScopeChannels.IndexOf(acq.ScopeClientChannel);
         }
         return -1;
      }


      /// <summary>
      /// The unbind is raised before suppression is set; in the other order the unbind itself would
      /// be suppressed.
      /// </summary>
      internal void Unbind()
      {
         RaiseUnbind();
         SupressRebind = true;
      }

      /// <summary>
      /// Suppression is cleared first so the closing rebind can fire.
      /// </summary>
      internal void Bind()
      {
         SupressRebind = false;
         RaiseRebind();
      }

      internal void RaiseUnbind()
      {
         if ( !SupressRebind && Binded )
            UnbindChannel?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      /// For a disabled channel, setting Enabled true replaces the event: OnEnabledChanged then
      /// calls back here and raises RebindChannel if the channel is not bound. If enabling is
      /// refused, nothing happens.
      /// </summary>
      internal void RaiseRebind()
      {
         if ( !SupressRebind && ScopeState > ScopeViewState.Invalid )
         {
            if ( Enabled )
               RebindChannel?.Invoke(this, EventArgs.Empty);
            else
               Enabled = true;
         }
      }
        /// <summary>
        /// Keeps the channel's RGB and replaces only alpha. Example: a red channel with opacity 128
        /// gives ARGB(128, 255, 0, 0) on each matching layer.
        /// </summary>
        internal void RefreshLayerOpacity(Guid layerGuid, byte opacityValue)
        {
            foreach (var style in GetSubMember<ChannelLayer>().Where(x => x.RelatedChartLayer == layerGuid))
            {
                style.DisplayColor = Color.FromArgb(opacityValue, DisplayColor);
            }
        }
        internal void RefreshLayerColor(Guid layerGuid, Color color)
        {
            foreach (var style in GetSubMember<ChannelLayer>().Where(x => x.RelatedChartLayer == layerGuid))
            {
                style.DisplayColor = color;
            }
        }

        /// <summary>
        /// Applies to every ChannelLayer whose RelatedChartLayer matches the given GUID.
        /// </summary>
        internal void RefreshLayerVisibility(Guid layerGuid, bool visible)
        {
            foreach (var channelLayer in GetSubMember<ChannelLayer>().Where(x => x.RelatedChartLayer == layerGuid))
            {
                channelLayer.IsFullLayerVisible = visible;
            }
        }


        /// <summary>
        /// Returns the ChartPositionStyle of the first ChannelStyle, or null when either is
        /// missing.
        /// </summary>
        internal ChartPositionStyle GetAttachedPositionStyle()
        {
            var s = FirstOrDefault<ChannelStyle>();
            if (s != null)
                return s.FirstOrDefault<ChartPositionStyle>();
            return null;
        }

      /// <summary>
      /// Unlike GetClientChannel, this ignores an interpreter's time-shifted channel and returns
      /// the acquisition's own.
      /// </summary>
      protected ClientChannel GetChannel(DataUsage o)
      {
         return SubMember.OfType<AcquisitionInterpreter>().Where(x => x.Usage == o).FirstOrDefault()?.Acquisition?.ScopeClientChannel;
      }

      /// <summary>
      /// Overview data is forwarded only when the frame's first channel belongs to one of this
      /// channel's acquisitions.
      /// </summary>
      internal void AddOverviewData(AddDataYTEventArgs data)
      {
         if (CheckOverviewFrame(data.Frame))
         {
            NewOverviewData?.Invoke(this, data);
         }
      }

      /// <summary>
      /// Flagged data clears the display through ClearData before NewData is raised.
      /// </summary>
      internal void AddYTData(AddDataYTEventArgs data)
      {
         if (data.ClearDisplayBeforeAdd)
         {
            ClearValues();
         }
         NewData?.Invoke(this, data);
      }

      internal void AddXYData(AddDataXYEventArgs data)
      {
         if (data.ClearDisplayBeforeAdd)
         {
            ClearValues();
         }
         NewData?.Invoke(this, data);
      }

      /// <summary>
      /// Array data never clears the display first.
      /// </summary>
      internal void AddArrayData(AddDataEventArgs data)
      {
         NewData?.Invoke(this, data);
      }

      internal void AddSingleData(AddDataEventArgs data)
      {
         if (data.ClearDisplayBeforeAdd)
         {
            ClearValues();
         }
         NewData?.Invoke(this, data);
      }

      public void AddSequenceData(UpdateDataSequenceEventArgs data)
      {
         if (data.ClearDisplayBeforeAdd)
         {
            ClearValues();
         }
         NewData?.Invoke(this, data);
      }

      /// <summary>
      /// Compares against the acquisitions' own client channels, not time-shifted ones.
      /// </summary>
      internal bool CheckOverviewFrame(DisplayFrameEventArgs.ChannelFrame OverviewFrame)
      {
         foreach ( var inter in SubMember.OfType<AcquisitionInterpreter>() )
         {
            if ( inter.Acquisition != null && OverviewFrame.FirstChannel() == inter.Acquisition.ScopeClientChannel ) 
               return true;
         }
         return false;
      }
     
      internal bool CheckFrame(DisplayFrameEventArgs.ChannelFrame Frame)
      {
         if ( HasMissingScopeChannel )
            return false; //Channel has a missing scope channel (on reopen project)

         // is it an overview frame or a frame from this channel
         if (Frame.SingleFrames.Count != ScopeChannels.Count)
            return false;

         // Positions must match the FileHandle order of ScopeChannels. Example: ScopeChannels [c3,
         // c7] accepts a frame sorted [c3, c7] but rejects [c7, c3] or [c3].
         for (int i = 0; i < ScopeChannels.Count; i++)
         {
            if (Frame.SortedChannels.ElementAt(i) != ScopeChannels[i])
               return false;
         }
         return true;
      }

      internal void ClearValues()
      {
         ClearData?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      /// A missing Style is drawn as not visible in the icon.
      /// </summary>
      protected override void CreateIcon()
      {
         Icon = ChannelIconCreator.Instance.GetIcon(DisplayColor, Enabled, Style != null ? Style.Visible : false, ref IconKey);
      }

      #region Validate

      public bool TryValidate(Chart chart)
      {
         return chart.TryValidate(this);
      }

      /// <summary>
      /// Any exception from Validate becomes a warning message and a false result.
      /// </summary>
      public bool TryValidate(ScopeDisplayModes Mode)
      {
         try
         {
            Validate(Mode);
         }
         catch ( Exception ex )
         {
            RaiseMessage(ex.Message, MessageEventArgs.MessageType.Warning);
            return false;
         }
         return true;
      }

      /// <summary>
      /// Checks the interpreter layout for the display mode, then checks that all acquisitions,
      /// including the first enabled condition reference, share sample time and target. Every
      /// accepted mode requires at least one bound acquisition, so First() below has an element.
      /// </summary>
      public void Validate(ScopeDisplayModes Mode)
      {
         switch ( Mode )
         {
            // Single-signal modes need exactly one acquisition, and an array is allowed only when
            // it is oversampled.
            case ScopeDisplayModes.YT:
            case ScopeDisplayModes.YTOverwrite:
            case ScopeDisplayModes.Digital:
            case ScopeDisplayModes.SingleBar:
               if ( AcquisitionCount != 1 )
                  throw new WrongConfigurationException(Mode, this);
               foreach ( var acq in ContainedAcquisitions )
               {
                  if ( acq.IsArray && !acq.ForceOversampling )
                     throw new WrongConfigurationException(Mode, this, acq);
               }

               break;
            // XY needs exactly two bound acquisitions, and each interpreter must be X or Y with
            // neither repeated; this loop includes interpreters without an acquisition.
            case ScopeDisplayModes.XY:
               if ( AcquisitionCount != 2 )
                  throw new WrongConfigurationException(Mode, this);

               var first = false;
               var second = false;
               foreach ( var inter in subMember.OfType<AcquisitionInterpreter>() )
               {
                  switch ( inter.Usage )
                  {
                     case DataUsage.X:
                        if ( first )
                           throw new WrongConfigurationException(Mode, this);
                        first = true;
                        break;
                     case DataUsage.Y:
                        if ( second )
                           throw new WrongConfigurationException(Mode, this);
                        second = true;
                        break;
                     default:
                        throw new WrongConfigurationException(Mode, this);
                  }
               }
               foreach ( var acq in ContainedAcquisitions )
               {
                  if ( acq.IsArray && !acq.ForceOversampling )
                     throw new WrongConfigurationException(Mode, this, acq);
               }
               break;
            // XYZ needs exactly three acquisitions and one interpreter for each of X, Y and Z,
            // with no other usage.
            case ScopeDisplayModes.XYZ:
               if ( AcquisitionCount != 3 )
                  throw new WrongConfigurationException(Mode, this);

               first = false;
               second = false;
               var third = false;
               foreach ( var inter in subMember.OfType<AcquisitionInterpreter>() )
               {
                  switch ( inter.Usage )
                  {
                     case DataUsage.X:
                        if ( first )
                           throw new WrongConfigurationException(Mode, this);
                        first = true;
                        break;
                     case DataUsage.Y:
                        if ( second )
                           throw new WrongConfigurationException(Mode, this);
                        second = true;
                        break;
                     case DataUsage.Z:
                        if ( third )
                           throw new WrongConfigurationException(Mode, this);
                        third = true;
                        break;
                     default:
                        throw new WrongConfigurationException(Mode, this);
                  }
               }
               foreach ( var acq in ContainedAcquisitions )
               {
                  if ( acq.IsArray && !acq.ForceOversampling )
                     throw new WrongConfigurationException(Mode, this, acq);
               }

               break;
            // ARRAY mode is the reverse of YT: the single acquisition must be an array and must
            // not be oversampled.
            case ScopeDisplayModes.ARRAY:
               if ( AcquisitionCount != 1 )
                  throw new WrongConfigurationException(Mode, this);
               foreach ( var acq in ContainedAcquisitions )
               {
                  if ( !acq.IsArray || acq.ForceOversampling )
                     throw new WrongConfigurationException(Mode, this, acq);
               }
               break;
            case ScopeDisplayModes.Network:
               if ( AcquisitionCount != 1 )
                  throw new WrongConfigurationException(Mode, this);
               break;
            default:
               throw new WrongDisplayModeException(Mode);
         }
         var first_acq = GetAllAcquisitions().First();
         foreach ( var acq in GetAllAcquisitions() )
         {

            // Different sample times are an error only when SampleTimePrioMaxAcquisitions is 0.
            if ( first_acq.SampleTime != acq.SampleTime && SampleTimePrioMaxAcquisitions == 0 )
               throw new WrongConfigurationException(String.Format(Resource.Channel_Validate_The_acquisitions_in_channel__0__have_not_the_same_sampletime_, Name));
            // Mixing local-server and remote acquisitions is always an error.
            if ( first_acq.UseLocalServer != acq.UseLocalServer )
               throw new WrongConfigurationException(String.Format(Resource.Channel_Validate_The_acquisitions_in_channel__0__are_not_from_the_same_target_, Name));
            // For two ADS acquisitions, a different AmsNetId or TargetPort only raises a warning;
            // validation continues.
            if ( acq is AdsAcquisition && first_acq is AdsAcquisition )
            {
               if ( first_acq.AmsNetId == acq.AmsNetId && ( first_acq as AdsAcquisition )?.TargetPort == ( acq as AdsAcquisition )?.TargetPort )
                  continue;
               RaiseMessage(String.Format(Resource.Channel_Validate_The_acquisitions_in_channel__0__are_not_from_the_same_target_, Name), MessageEventArgs.MessageType.Warning);
            }
         }
      }
      /// <summary>
      /// Bound interpreter acquisitions come first, then at most one: the acquisition of the first
      /// enabled condition.
      /// </summary>
      private IEnumerable<Acquisition> GetAllAcquisitions()
      {
         foreach ( var inter in subMember.OfType<AcquisitionInterpreter>().Select(x => x.Acquisition).Where(x => x != null) )
            yield return inter;
         if ( DynamicStyles != null )
         {
            var refInter = DynamicStyles.Conditions.FirstOrDefault(x => x.Enabled)?.ReferenceAcquisitionInterpreter?.Acquisition;
            if ( refInter != null )
               yield return refInter;
         }
      }
      #endregion

      #region Interaction

      /// <summary>
      /// Main style visibility affects the icon and may be copied to the layer styles.
      /// </summary>
      private void Style_VisibleChanged(object sender, EventArgs e)
      {
         RefreshIcon();
         _UpdateGhostVisibility();
      }

      /// <summary>
      /// Forwards an interpreter's highlight with the channel as sender.
      /// </summary>
      private void AcquisitionInterpreter_HighlightEvent(object sender, HighlightEventArgs e)
      {
         HighlightEvent?.Invoke(this,e);
      }

      #region IHighlightable Members

      /// <summary>
      /// Highlights all interpreters, bound or not.
      /// </summary>
      public void Highlight()
      {
         HighlightEvent?.Invoke(this,new HighlightEventArgs(subMember.OfType<AcquisitionInterpreter>().ToArray()));
      }

      public void Highlight(long startTime, long endTime)
      {
         HighlightEvent?.Invoke(this,new HighlightTimeEventArgs(startTime, endTime, subMember.OfType<AcquisitionInterpreter>().ToArray()));
      }

      public void HighlightLayer(Guid layerGuid)
      {
         foreach ( var channelLayer in GetSubMember<ChannelLayer>().Where(x => x.RelatedChartLayer == layerGuid) )
         {
            channelLayer.Highlight();
         }
      }
      #endregion

      /// <summary>
      /// When a layer ChannelStyle returned by GetSubMember&lt;ChannelLayer, ChannelStyle&gt;
      /// differs from the main Style's visibility, the user is asked whether to copy the main
      /// visibility to all of them.
      /// </summary>
      protected virtual void _UpdateGhostVisibility()
      {
         var visible = Style;
         if (visible != null)
         {
            if (GetSubMember<ChannelLayer, ChannelStyle>().Any(x => x.Visible != Style.Visible))
            {
               IAnswer answer = null;
               if (!SuppressMessages)
               {
                  answer = QuestionerManager.Instance[typeof(ScopeProject)]
                  .AskQuestion(
                     new YesNoQuestion(
                        Resource.Message_Ghosting_RefreshVisibilityInGhost_Title,
                        Resource.Message_Ghosting_RefreshVisibilityInGhost_Text,
                          "RefreshVisibilityInGhost", StandardAnswers.YesNo));
               }

               // With messages suppressed the change is applied without asking; otherwise only an
               // explicit Yes applies it.
               if ((SuppressMessages == true) || ((answer as StandardAnswer != null) && ((StandardAnswer)answer).Result == StandardAnswers.Yes))
               {
                  foreach (var filter in GetSubMember<ChannelLayer, ChannelStyle>())
                  {
                     filter.Visible = visible.Visible;
                  }
               }
            }
         }
      }
    
      /// <summary>
      /// The first NameRelationInfo member. Null disables automatic naming: UpdateName does nothing
      /// and CreateName returns DEFAULT_NAME.
      /// </summary>
      NameRelationInfo NameRelationInfo => FirstOrDefault<NameRelationInfo>();

      /// <summary>
      /// Subscribes to naming-mode and detail-level changes and renames at once.
      /// </summary>
      void NameRelationInfoAdded(NameRelationInfo nameRelationInfo)
      {
         if ( nameRelationInfo != null )
         {
            nameRelationInfo.UsedNameTypeChanged += NameRelationInfo_UsedNameTypeChanged;
            nameRelationInfo.DetailLevelChanged += NameRelationInfo_DetailLevelChanged;
            UpdateName();
         }
      }

      void NameRelationInfoRemoved(NameRelationInfo nameRelationInfo)
      {
         if ( nameRelationInfo != null )
         {
            nameRelationInfo.UsedNameTypeChanged -= NameRelationInfo_UsedNameTypeChanged;
            nameRelationInfo.DetailLevelChanged -= NameRelationInfo_DetailLevelChanged;
         }
      }

      private void NameRelationInfo_UsedNameTypeChanged(object sender, EventArgs e)
      {
         if ( sender is NameRelationInfo nri && nri.UsedNameType != NameType.Custom && !onReadXML )
            UpdateName();
      }

      private void NameRelationInfo_DetailLevelChanged(object sender, EventArgs e)
      {
         if ( sender is NameRelationInfo nri && nri.UsedNameType == NameType.DetailLevel )
            UpdateName();
      }

      internal void CreateNameRelationInfo()
      {
         var nri = new NameRelationInfo();
         nri.UsedNameType = NameType.Acquisition; // initialize with other value as NONE -> to avoid naming at setting PropertyValue
         // Keeps a user-chosen name by starting in Custom mode when the current name does not
         // match the expected generated one.
         nri.UsedNameType = NameRelationInfo.nameIsExpected(Name, CreateName()) ? NameType.Acquisition : NameType.Custom;
         // Adding it goes through OnMemberAdded, which hooks its events and calls UpdateName.
         AddMember(nri);
      }

      /// <summary>
      /// Releases this channel's reference to the cached icon before the icon is replaced.
      /// </summary>
      protected override void OnBeforeIconChanged()
      {
         ChannelIconCreator.Instance.RemoveRef(IconKey);
         base.OnBeforeIconChanged();
      }

      /// <summary>
      /// Computed in OnDisplayColorValidating and consumed and reset in OnDisplayColorChanged.
      /// </summary>
      bool ChangeFillAndMarkColor = false;

      protected override bool OnDisplayColorValidating(Color value)
      {
         if ( !base.OnDisplayColorValidating(value) )
            return false;
         // Mark and fill colours are offered for update only when a series exists and neither the
         // old nor the new colour is Plum, so the first real colour assignment asks nothing.
         if ( FindSeriesStyle(out var ss) )
            ChangeFillAndMarkColor = DisplayColor != Color.Plum && value != Color.Plum;
         else
            ChangeFillAndMarkColor = false;
         return true;
      }

      /// <summary>
      /// Pushes the new colour to the series and, when allowed, to its mark and fill colours. Then
      /// it refreshes the icon and passes the colour to every dynamic style.
      /// </summary>
      protected override void OnDisplayColorChanged()
      {
         if ( FindSeriesStyle(out var ss) )
         {
            ss.DisplayColor = DisplayColor;
            if ( ChangeFillAndMarkColor )
            {
               IAnswer answer = null;
               if( DisplayColor != ss.MarkColor )
               {
                  if ( !SuppressMessages )
                  {
                     answer = QuestionerManager.Instance[typeof( ScopeProject )]
                    .AskQuestion(
                       new YesNoQuestion(
                          Resource.Message_SeriesStyle_LineColorToMarkColor_Title,
                          Resource.Message_SeriesStyle_LineColorToMarkColor_Text,
                            "LineColorToMarkColor", StandardAnswers.YesNo ) );
                  }

                  if( ( SuppressMessages == true ) || ( ( answer as StandardAnswer != null ) && ( ( StandardAnswer )answer ).Result == StandardAnswers.Yes ) )
                  {
                     ss.MarkColor = DisplayColor;
                  }
               }

               // Compares only RGB. Example: fill ARGB(64, 0, 0, 255) with new colour red becomes
               // ARGB(64, 255, 0, 0), keeping the fill's alpha.
               if( Color.FromArgb( 255, DisplayColor ) != Color.FromArgb( 255, ss.FillColor ) )
               {
                  if ( !SuppressMessages )
                  {
                     answer = QuestionerManager.Instance[typeof( ScopeProject )]
                    .AskQuestion(
                       new YesNoQuestion(
                          Resource.Message_SeriesStyle_LineColorToFillColor_Title,
                          Resource.Message_SeriesStyle_LineColorToFillColor_Text,
                            "LineColorToFillColor", StandardAnswers.YesNo ) );
                  }
                  if( ( SuppressMessages == true ) || ( ( answer as StandardAnswer != null ) && ( ( StandardAnswer )answer ).Result == StandardAnswers.Yes ) )
                  {
                     ss.FillColor = Color.FromArgb( ss.FillColor.A, DisplayColor );
                  }
               }
            }
         }
         // Reset so a later colour change that skips validation cannot reuse a stale decision.
         ChangeFillAndMarkColor = false;
         RefreshIcon();
         if( DynamicStyles != null )
         {
            foreach( var DynStyle in DynamicStyles.SubMember.OfType<DynamicStyle>() )
            {
               DynStyle.ChannelColor = DisplayColor;
            }
         }
         base.OnDisplayColorChanged();
         }

      #region Graphic
      /// <summary>
      /// Chooses the drag-and-drop effect from the dropped element's type; anything unmatched
      /// yields None.
      /// </summary>
      protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
      {
         switch (Element)
         {
            case string file:
               switch (InteractionHelper.GetStringType(file, out var memberBase))
               {
                  // Target-browser XML can be copied only while the channel can be disconnected,
                  // and never when it contains vision types.
                  case StringType.TargetBrowserXML:
                     var retVal = InteractionType.None;
                     retVal = InteractionHelper.IsDisconnectableState(this) ? InteractionType.Copy : InteractionType.None;
                     if (retVal == InteractionType.Copy && InteractionHelper.ContainsTBStringVisionType(file))
                        retVal = InteractionType.None;

                     return retVal;
                  // A serialized channel is accepted when it has at least one interpreter with an
                  // allowed, non-empty acquisition GUID.
                  case StringType.MemberBaseXML:
                     if (memberBase is Channel ch && ch.Any<AcquisitionInterpreter>(x => x.AcquisitionGUID != Guid.Empty && IsAllowedAcquisition(x.AcquisitionGUID)))
                        return InteractionType.Copy;
                     break;
               }
               break;
            case Sequence seq:
               return InteractionType.None;
            // Analytics outputs from another namespace and dynamic-size types are refused.
            // Same-namespace acquisitions are added; others are copied only while the channel can
            // be disconnected.
            case Acquisition acq:
               if (acq is AnalyticsOutAcquisition && acq.Namespace != Namespace)
                  return InteractionType.None;

               if (DataTypeConverter.IsDynamicSizeType(acq.DataType) == false
                  && InteractionHelper.AcquisitionDataCanBeAddedToElement(this, acq) == true)
               {
                  if (acq.Namespace == Namespace)
                     return InteractionType.Add;
                  else
                  {
                     if (InteractionHelper.IsDisconnectableState(this) == true)
                        return InteractionType.Copy;
                  }
               }
               break;
            // Interpreters are copied from another parent in the same namespace, or from anywhere
            // while the channel can be disconnected.
            case AcquisitionInterpreter inter:
               if ((InteractionHelper.GetFirstParent(inter) != this
                  && inter.Namespace == Namespace)
                  || InteractionHelper.IsDisconnectableState(this))
               {
                  return InteractionType.Copy;
               }
               break;
            // Dynamic styles are moved within the namespace and copied across namespaces or with
            // Ctrl held, and only for YT, XY, Digital and XYZ charts.
            case DynamicStyle dstyle:
               if (InteractionHelper.GetChartType(this) == ChartType.YT || InteractionHelper.GetChartType(this) == ChartType.XY || InteractionHelper.GetChartType(this) == ChartType.Digital || InteractionHelper.GetChartType(this) == ChartType.XYZ)
                  if (dstyle.Namespace != Namespace || InteractionHelper.CtrlPressed(KeyState))
                     return InteractionType.Copy;
                  else
                     return InteractionType.Move;
               break;
         }
         return InteractionType.None;
      }

      protected override void _Copy(List<Object> Elements, bool UseOneParent, int SortPriority)
      {
         // After the first failed TryDisconnect, later elements that need a disconnect are
         // skipped.
         bool MoveData = true;
         var channelStyles = new List<MeasurementMemberBase>();
         foreach (var o in Elements)
         {
            switch (o)
            {
               case string file:
                  switch (InteractionHelper.GetStringType(file, out var memberBase))
                  {
                     // Acquisitions from target-browser XML are added at once, capped at
                     // MaxInterpreterCount; a parse error is reported to the error handler and the
                     // drop is skipped.
                     case StringType.TargetBrowserXML:
                        List<Acquisition> newGood = null;
                        try
                        { newGood = Acquisition.AcquisitionsFromXml(file, false); }
                        catch (Exception ex)
                        { this.Errorhandler(ex); }
                        newGood?.RemoveAll(x => x.DataType.IsImage());//Image is playing with statistics acquiisitions

                        if (newGood != null && newGood.Count > 0)
                        {
                           InteractionHelper.SetForceOversampling(newGood, this);
                           if (MoveData && TryDisconnect())
                           {
                              AddMemberRange(CreateInterpreterArray(newGood.ToList<MeasurementMemberBase>()));
                           }
                           else
                              MoveData = false;
                        }
                        break;
                     // Copies the source channel's allowed interpreters onto this channel's, both
                     // ordered by usage. Empty destinations are used first, usage is kept, and
                     // extra source interpreters are ignored.
                     case StringType.MemberBaseXML:
                        if (memberBase is Channel chan)
                        {
                           using (var srcInters = chan.GetSubMember<AcquisitionInterpreter>(x => x.AcquisitionGUID != Guid.Empty && IsAllowedAcquisition(x.AcquisitionGUID)).OrderBy(x => (int)x.Usage).GetEnumerator())
                           {
                              var dstInters = GetSubMember<AcquisitionInterpreter>().OrderBy(x => (int)x.Usage).ToList();
                              while (srcInters.MoveNext() && dstInters.Count > 0)
                              {
                                 var dstInter = dstInters.FirstOrDefault(x => x.AcquisitionGUID == Guid.Empty) ?? dstInters.FirstOrDefault();
                                 if (dstInter != null)
                                 {
                                    dstInter.CopyWithoutChangeUsage(srcInters.Current);
                                    dstInters.Remove(dstInter);
                                 }
                              }
                           }
                        }

                        break;
                  }
                  break;
               case Acquisition newBound:
                  //if this is a image it could not be depicted
                  if (!newBound.DataType.IsImage())
                  {
                     if (MoveData && TryDisconnect())
                        channelStyles.Add(newBound);
                     else
                        MoveData = false;
                  }
                  break;
               // Interpreters from the same namespace or without an acquisition are cloned without
               // disconnecting.
               case AcquisitionInterpreter inter:
                  if (inter.Namespace == Namespace
                     || inter.Acquisition == null
                     || (MoveData && TryDisconnect()))
                     channelStyles.Add(inter.CloneRecursive());
                  else
                     MoveData = false;
                  break;
               case DynamicStyle style:
                  if (_DynamicStyles == null)
                     AddMember(new DynamicStyleContainer());
                  _DynamicStyles.AddMember(style.CloneRecursive());
                  break;
            }
         }
         // Collected acquisitions and interpreters are added in one batch between Unbind and Bind,
         // so only a single rebind results.
         if (channelStyles.Count > 0)
         {
            Unbind();
            AddMemberRange(CreateInterpreterArray(channelStyles));
            Bind();
         }
      }

      /// <summary>
      /// Dynamic styles go into the container, which is created on demand, and are taken out of
      /// their old container first; other elements use the base move.
      /// </summary>
      protected override void _Move(MeasurementMemberContainerBase SourceParent, MeasurementMemberBase Element, int SortPriorty = -1)
      {
         if (Element is DynamicStyle)
         {
            if (_DynamicStyles == null)
               AddMember(new DynamicStyleContainer());
            if (SourceParent is DynamicStyleContainer)
               SourceParent.RemoveMember(Element);
            DynamicStyles.AddMember(Element);
         }
         else
            base._Move(SourceParent, Element, SortPriorty);
      }

      /// <summary>
      /// Wraps acquisitions in new interpreters, keeps interpreters and drops anything else. It
      /// stops at MaxInterpreterCount, so five acquisitions with a maximum of 3 give three
      /// interpreters.
      /// </summary>
      private AcquisitionInterpreter[] CreateInterpreterArray(List<MeasurementMemberBase> Member)
      {
         var newMemList = new List<AcquisitionInterpreter>();
         foreach (var i in Member)
         {
            var acq = i as Acquisition;
            if (acq != null)
            {
               newMemList.Add(new AcquisitionInterpreter(acq));
            }
            else
            {
               var inter = i as AcquisitionInterpreter;
               if (inter != null)
               {
                  newMemList.Add(inter);
               }

            }
            if (newMemList.Count >= MaxInterpreterCount)
               break;
         }
         return newMemList.ToArray();
      }

      protected override void _Link(List<Object> Elements)
      {
         // A drop made only of GUIDs is first resolved to objects of this namespace.
         if (Elements.All(x => x is Guid))
            Elements = InteractionHelper.RefreshGuidDropData(Elements, Namespace);

         var newBounds = Elements.OfType<Acquisition>().ToList();
         newBounds.RemoveAll(x => x.DataType.IsImage());//Image is playing with statistics acquiisitions
         if (newBounds.Count > 0)
         {
            Unbind();
            // Each added interpreter may evict an existing one in _AddMember. Example: with a
            // maximum of 2 and X, Y bound, linking two acquisitions replaces both.
            for (int i = 0; i < MaxInterpreterCount && newBounds.Count > i; i++)
               AddMember(new AcquisitionInterpreter(newBounds[i]));
            Bind();
         }
      }
      #endregion

      #endregion

      #region MeasObjectMembers

      /// <summary>
      /// DisplayColor is labelled as line colour when a Style without DigitalStyle exists;
      /// otherwise, including when there is no Style, it is labelled as foreground colour.
      /// </summary>
      public override void UpdatePropertyAttributes()
      {
         base.UpdatePropertyAttributes();
         this.SetBrowsable(false, "Name");
         this.SetBrowsable(true, "DisplayColor", "Comment");
         if (Style != null && Style.SubMember.OfType<DigitalStyle>().Count() == 0)
         {
            this.SetDisplayName("Channel.LineColor", "DisplayColor");
            this.SetCategory("Line","DisplayColor");
         }
         else
         {
            this.SetDisplayName("Channel.ForegroundColor", "DisplayColor");
            this.SetDescription(Resource.Channel_ForegroundColor_Description, "DisplayColor");
            this.SetCategory("Style", "DisplayColor");
         }
      }
      /// <summary>
      /// Projects whose currentVersion is below ScopeProject._MinSetNameVersion get a
      /// NameRelationInfo, created by CreateNameRelationInfo.
      /// </summary>
      protected override void UpdateVersion(Version currentVersion, Version actualVersion)
      {
         base.UpdateVersion(currentVersion, actualVersion);
         if ( currentVersion < ScopeProject._MinSetNameVersion )
            CreateNameRelationInfo();
      }
      /// <summary>
      /// NameRelationInfo members are hooked here rather than in OnSubMemberAdded.
      /// </summary>
      protected override void OnMemberAdded(MeasurementMemberBase Added)
      {
         base.OnMemberAdded(Added);
         if (Added is NameRelationInfo nri)
            NameRelationInfoAdded(nri);
      }

      protected override void OnMemberRemoved(MeasurementMemberBase Removed)
      {
         base.OnMemberRemoved(Removed);
         if (Removed is NameRelationInfo nri)
            NameRelationInfoRemoved(nri);
      }
      #endregion
   }
}
