/*
 * Holds the acquisition settings of one scope channel: where values come from (ADS by symbol name
 * or by index group and offset, a database, a binary file, an MQTT stream or an OPC UA server),
 * plus data type, byte size, sample time and oversampling. Most setters follow one pattern: skip
 * unchanged values, check the owning scope's state, mark the parent channel as changed, store,
 * then raise an event. Several change handlers call RefreshSymbolInfo, which reads symbol and task
 * data from the ADS pool and writes it back through the same setters. NewGraph builds the
 * channel's typed chart graph, and Description packs the settings for the chosen source.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using TwinCAT.Ads;
using TwinCAT.Scope2.Charting;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib.Properties;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using System.Drawing;
using Time = System.Int64;
using TwinCAT.TargetBrowser.Utilities.Units;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using SeriesTypes = TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
   /// <summary>
   /// The class Acquisition holds the information about the acquired data.
   /// </summary>
   [Serializable]
   public class Acquisition : ICloneable, IScopeChannelAcquisition
   {
      #region Fields

      /// <summary>
      /// Owning channel; null for detached copies. While it is null, setters skip their state
      /// checks and unsaved-change marking, OnDataTypeChanged and OnParentChannelChanged skip graph
      /// work, and RefreshSymbolInfo returns without doing anything.
      /// </summary>
      private ScopeViewControlChannel parentChannel;

      /// <summary>
      /// Drives both the graph value type chosen in NewGraph and the per-element byte size in
      /// SetVariableSize.
      /// </summary>
      private Scope2DataType dataType;

      /// <summary>
      /// Used directly for ADS access when isSymbolBased is false; for symbol access
      /// RefreshSymbolInfo fills both from the target's symbol data.
      /// </summary>
      private uint indexGroup;
      private uint indexOffset;
      private Unit unit;
      private DerivedUnit userUnit;
      private UnitConfiguration rawUnit = new UnitConfiguration();
      /// <summary>
      /// ADS port; together with amsNetId it selects the pool client used by RefreshSymbolInfo and
      /// TaskSampletime, and it forms AmsAddress.
      /// </summary>
      private int targetPort;
      /// <summary>
      /// Byte size of one read: the element size, multiplied by arrayLength for arrays that are not
      /// force-oversampled. Description overwrites it for STRING_255 from the oversample count.
      /// </summary>
      private uint variableSize;
      private string symbolName;
      private string symbolComment;
      private int fileHandle;
      private bool useLocalServer;
      private AmsNetId amsNetId;
      private bool disabled;
      /// <summary>
      /// Samples per task cycle. 0 selects the non-oversampling paths in Description and
      /// RefreshSymbolInfo, and it may never exceed arrayLength (see the Oversample setter).
      /// </summary>
      private uint oversample;
      private bool forceOversampling;
      /// <summary>
      /// arrayLength bounds Oversample and, while oversampling is forced, must divide sampleTime
      /// evenly.
      /// </summary>
      private bool isArray;
      private int arrayLength;
      /// <summary>
      /// Starts at 10000, the same value the SampleTime setter substitutes for 0 when the task
      /// sample time is in use.
      /// </summary>
      private uint sampleTime = 10000;
      private bool useTaskSampletime = true;
      private string channelStyleProperties = "";
      /// <summary>
      /// True selects symbol-name access in Description and RefreshSymbolInfo; false uses
      /// indexGroup and indexOffset directly.
      /// </summary>
      private bool isSymbolBased = true;

      /// <summary>
      /// Index into the pool client's Tasktimes list. The default constructor sets -1 and
      /// RefreshSymbolInfo resets any out-of-range value to 0; Description marks a task context
      /// only when the mask is greater than 0.
      /// </summary>
      private int contextMask;
      private long timeOffset;
      /// <summary>
      /// Selects the data source and format. Description, RefreshSymbolInfo and TaskSampletime all
      /// branch on its Source.
      /// </summary>
      private DataAccessMode dataAccess;

      private string dbSelect;
      private string dbColumn;
      private uint dbId;
      private string dbTable;
      private string dbTimeCol;
      /// <summary>
      /// Only this records list is created up front; iotFileRecords and mqttRecords stay null until
      /// assigned.
      /// </summary>
      private List<RecordTimeRange> dbRecords = new List<RecordTimeRange>();

      private bool isHistorical;

      /// <summary>
      /// The historical file identifiers start as "unknown" strings and MaxValue numbers until
      /// something assigns them.
      /// </summary>
      private string iotFilePath = "unknown";
      private ulong iotFileTimeRangeId = ulong.MaxValue;
      private List<RecordTimeRange> iotFileRecords;
      private string iotFileSymbolName = "unknown";
      private uint iotFileValueByteOffset = uint.MaxValue;

      /// <summary>
      /// MQTT fields use the same starting values as the file fields above; mqttConnectionSettings
      /// starts as null.
      /// </summary>
      private string mqttHost = "unknown";
      private Guid mqttLayout = Guid.Empty;
      private string mqttTopic = "unknown";
      private ulong mqttTimeRangeId = ulong.MaxValue;
      private List<RecordTimeRange> mqttRecords;
      private TwinCAT.IoT.MQTT.ConnectionSettings mqttConnectionSettings;
      private string mqttSymbolName = "unknown";
      private uint mqttValueByteOffset = uint.MaxValue;
      private string mqttCmdTopic = "unknown";

      /// <summary>
      /// Read only by the OpcUaServer branch of Description and by IsEmpty.
      /// </summary>
      private OpcUaAddress opcUaAddress;
      private OpcSymbol opcUaSymbol;

      #endregion // Fields

      #region Constructors

      /// <summary>
      /// Acquisition constructor (default).
      /// </summary>
      public Acquisition()
      {
         // Defaults point at the local ADS router on port 801 with a local server. A contextMask
         // of -1 matches no Tasktimes index, so the first effective RefreshSymbolInfo resets it to
         // 0.
         this.amsNetId = AmsNetId.Local;
         this.targetPort = 801;
         this.useLocalServer = true;
         this.disabled = false;
         this.contextMask = -1;
         this.dataAccess = new DataAccessMode();
      }

      /// <summary>
      /// Acquisition constructor with IScopeChannelAcquisition.
      /// </summary>
      public Acquisition(IScopeChannelAcquisition iaqi)
         : this()
      {
         #region Get class data of Channel object
         // Goes through the AmsNetIdString setter, which parses the string into a new AmsNetId.
         // The parent is still null here, so no state check runs and the RefreshSymbolInfo
         // triggered by the change does nothing.
         this.AmsNetIdString = iaqi.AmsNetIdString;
         // The remaining values are written to the fields directly, so no change events fire and
         // no setter validation, such as the oversample limit or the sample-time range, is
         // applied.
         this.isSymbolBased = iaqi.IsSymbolBased;
         this.variableSize = iaqi.VariableSize;
         this.dataType = iaqi.DataType;

         this.fileHandle = iaqi.FileHandle;

         this.indexGroup = iaqi.IndexGroup;
         this.indexOffset = iaqi.IndexOffset;
         this.sampleTime = iaqi.SampleTime;

         this.symbolComment = iaqi.SymbolComment;
         this.oversample = iaqi.Oversample;
         this.symbolName = iaqi.SymbolName;
         this.targetPort = iaqi.TargetPort;
         this.useLocalServer = iaqi.UseLocalServer;
         this.disabled = iaqi.Disabled;
         this.useTaskSampletime = iaqi.UseTaskSampletime;
         this.forceOversampling = iaqi.ForceOversampling;
         this.isArray = iaqi.IsArray;
         this.arrayLength = iaqi.ArrayLength;

         this.contextMask = iaqi.ContextMask;
         this.timeOffset = iaqi.TimeOffset;
         this.dataAccess = iaqi.DataAccess;

         this.dbSelect = iaqi.DbSelect;
         this.dbColumn = iaqi.DbColumn;
         this.dbId = iaqi.DbId;
         this.dbTable = iaqi.DbTable;
         this.dbTimeCol = iaqi.DbTimeCol;
         this.dbRecords = iaqi.DbRecords;

         this.iotFilePath = iaqi.IotFilePath;
         this.iotFileTimeRangeId = iaqi.IotFileTimeRangeId;
         this.iotFileRecords = iaqi.IotFileRecords;
         this.iotFileSymbolName = iaqi.IotFileSymbolName;
         this.iotFileValueByteOffset = iaqi.IotFileValueByteOffset;

         this.mqttHost = iaqi.MqttHost;
         this.mqttLayout = iaqi.MqttLayout;
         this.mqttTopic = iaqi.MqttTopic;
         this.mqttTimeRangeId = iaqi.MqttTimeRangeId;
         this.mqttRecords = iaqi.MqttRecords;
         this.mqttConnectionSettings = iaqi.MqttConnectionSettings;
         this.mqttSymbolName = iaqi.MqttSymbolName;
         this.mqttValueByteOffset = iaqi.MqttValueByteOffset;
         this.mqttCmdTopic = iaqi.MqttCmdTopic;

         this.isHistorical = iaqi.IsHistorical;

         this.opcUaAddress = iaqi.OpcUaAddress;
         this.opcUaSymbol = iaqi.OpcUaSymbol;

         // Recomputes the byte size from the copied data type, array flag and length, replacing
         // the copied size. It writes through the VariableSize setter, so VariableSizeChanged can
         // fire here.
         SetVariableSize();
         #endregion // Get class data of Channel object
      }

      #endregion // Constructors

      /// <summary>
      /// Attaches through the ParentChannel property rather than the field, so
      /// OnParentChannelChanged builds the chart graph and refreshes symbol information for the new
      /// owner.
      /// </summary>
      internal Acquisition(ScopeViewControlChannel parent)
         : this()
      {
         this.ParentChannel = parent;
      }

      internal AmsAddress AmsAddress
      {
         // Built fresh on every read from the current net id and port.
         get { return new AmsAddress(this.amsNetId, this.targetPort); }
      }

      /// <summary>
      /// The state of the ScopeViewControl.
      /// </summary>
      public ScopeViewControlStates ScopeState
      {
         get
         {
            // Walks channel, axis and chart to the owning scope; a detached acquisition reports
            // INVALID instead of failing on the null parent.
            if (this.parentChannel == null)
            {
               return ScopeViewControlStates.INVALID;
            }
            return this.parentChannel.ParentAxis.ParentChart.ParentScope.State;
         }
      }

      /// <summary>
      /// The parent channel of this acquisition object.
      /// </summary>
      [XmlIgnore]
      public ScopeViewControlChannel ParentChannel
      {
         get { return this.parentChannel; }
         // Internal so only library code can attach an owner; the change handler runs only when
         // the reference actually changes.
         internal set
         {
            if (this.parentChannel != value)
            {
               this.parentChannel = value;
               this.OnParentChannelChanged();
            }
         }
      }
      /// <summary>
      /// Raised by OnParentChannelChanged after the graph rebuild and symbol refresh, and also when
      /// the parent is set to null.
      /// </summary>
      internal event System.EventHandler ParentChannelChanged;
      protected virtual void OnParentChannelChanged()
      {
         // Passes true when the channel already has a chart graph and false otherwise. Either way
         // NewGraph ends in its create branch, because false with no existing graph skips the
         // reinsert step. Symbol information is then reloaded for the new owner.
         if (parentChannel != null)
         {
            this.NewGraph(parentChannel.ChartChannel != null);
            this.RefreshSymbolInfo();
         }
		 if (ParentChannelChanged != null)
         {
            ParentChannelChanged(this, EventArgs.Empty);
         }
      }


      /// <summary>
      /// DataType of the acquired data.
      /// </summary>
      public Scope2DataType DataType
      {
         get { return this.dataType; }
         // Allowed while the scope is in CONFIG or CONNECTED; any other state throws
         // ScopeStateException before the value is stored. A change rebuilds the graph and the
         // byte size in OnDataTypeChanged.
         set
         {
            if (this.dataType != value)
            {
               if (this.parentChannel != null)
               {
                  if (this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                      && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED
                      )
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }
                  // The parent is marked only after the state check, so a rejected change leaves
                  // both the flag and the value untouched.
                  this.parentChannel.UnsavedChanges = true;
               }
               this.dataType = value;
               this.OnDataTypeChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the DataType has changed.
      /// </summary>
      public event System.EventHandler DataTypeChanged;

      /// <summary>
      /// Event, fires when the DataType has changed.
      /// </summary>
      protected virtual void OnDataTypeChanged()
      {
         if (parentChannel != null)
         {
            // The graph must be rebuilt because its value type is fixed per data type (see the
            // switch in NewGraph). NewGraph(true) yields an unconnected graph, so it is inserted
            // here against the chart's first X axis and the channel's Y axis; Fusion charts also
            // get their min and max graphs inserted.
            this.NewGraph(true);

            if (this.parentChannel.ParentAxis.ChartAxis.ParentChart != null)
            {
               this.parentChannel.ParentAxis.ChartAxis.ParentChart.InsertGraph(this.parentChannel.ChartChannel, this.parentChannel.ParentAxis.ChartAxis.ParentChart.XAxes[0], this.parentChannel.ParentAxis.ChartAxis);
               if (this.parentChannel.ParentAxis.ParentChart.ChartType == scopeDisplayModes.Fusion)
               {
                  this.parentChannel.ParentAxis.ChartAxis.ParentChart.InsertGraph(this.parentChannel.ChartChannelMin, this.parentChannel.ParentAxis.ChartAxis.ParentChart.XAxes[0], this.parentChannel.ParentAxis.ChartAxis);
                  this.parentChannel.ParentAxis.ChartAxis.ParentChart.InsertGraph(this.parentChannel.ChartChannelMax, this.parentChannel.ParentAxis.ChartAxis.ParentChart.XAxes[0], this.parentChannel.ParentAxis.ChartAxis);
               }
            }

         }
         // Runs even without a parent, so a detached acquisition keeps its byte size consistent
         // with its type.
         this.SetVariableSize();

         if (DataTypeChanged != null)
         {
            DataTypeChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The IndexGroup used by ADS to get currently acquired data.
      /// Raises a property changed event.
      /// </summary>
      public uint IndexGroup
      {
         get { return this.indexGroup; }
         set
         {
            // ValidateFeature runs first, then the change is allowed only in CONFIG or CONNECTED.
            // The same pair of checks guards IndexOffset, TargetPort and SymbolName.
            if (this.indexGroup != value)
            {
               if (this.parentChannel != null)
               {
                  this.parentChannel.ParentAxis.ParentChart.ParentScope.ValidateFeature(
                     "Change IndexGroup", Scope2ProductLevel.BASE, Scope2ProductLevel.PROFESSIONAL, Scope2ProductLevel.ULTIMATE, Scope2ProductLevel.ULTIMATE, Scope2ProductLevel.ULTIMATE);

                  if (this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                      && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED
                      )
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }

                  this.parentChannel.UnsavedChanges = true;
               }
               this.indexGroup = value;
               this.OnIndexGroupChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the IndexGroup has changed.
      /// </summary>
      public event System.EventHandler IndexGroupChanged;

      /// <summary>
      /// Event, fires when the IndexGroup has changed.
      /// </summary>
      protected virtual void OnIndexGroupChanged()
      {
         if (IndexGroupChanged != null)
         {
            IndexGroupChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The IndexOffset used by ADS to get currently acquired data.
      /// Raises a property changed event.
      /// </summary>
      public uint IndexOffset
      {
         get { return this.indexOffset; }
         set
         {
            if (this.indexOffset != value)
            {
               if (this.parentChannel != null)
               {
                  this.parentChannel.ParentAxis.ParentChart.ParentScope.ValidateFeature(
                     "Change IndexOffset", Scope2ProductLevel.BASE, Scope2ProductLevel.PROFESSIONAL, Scope2ProductLevel.ULTIMATE, Scope2ProductLevel.ULTIMATE, Scope2ProductLevel.ULTIMATE);

                  if (this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                      && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED
                      )
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }
                  this.parentChannel.UnsavedChanges = true;
               }
               this.indexOffset = value;
               this.OnIndexOffsetChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the IndexOffset has changed.
      /// </summary>
      public event System.EventHandler IndexOffsetChanged;

      /// <summary>
      /// Event, fires when the IndexOffset has changed.
      /// </summary>
      protected virtual void OnIndexOffsetChanged()
      {
         if (IndexOffsetChanged != null)
         {
            IndexOffsetChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The unit of the channel data.
      /// Raises a property changed event.
      /// </summary>
      public Unit Unit
      {
         get { return this.unit; }
         set
         {
            // No state check: the unit can change in any scope state.
            if (this.unit != value)
            {
               this.unit = value;
               this.OnUnitChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the Unit has changed.
      /// </summary>
      public event System.EventHandler UnitChanged;
      /// <summary>
      /// Event, fires when the Unit has changed.
      /// </summary>
      protected internal virtual void OnUnitChanged()
      {
         if (UnitChanged != null)
         {
            UnitChanged(this, EventArgs.Empty);
            if (parentChannel != null)
            {
               parentChannel.UnsavedChanges = true;
            }
         }
      }


      /// <summary>
      /// The user unit of the channel data.
      /// Raises a property changed event.
      /// </summary>
      public DerivedUnit UserUnit
      {
         get
         {
            return this.userUnit;
         }
         set
         {
            if (this.userUnit != value)
            {
               this.userUnit = value;
               this.OnUserUnitChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the UserUnit has changed.
      /// </summary>
      public event System.EventHandler UserUnitChanged;
      /// <summary>
      /// Event, fires when the UserUnit has changed.
      /// </summary>
      protected internal virtual void OnUserUnitChanged()
      {
         if (UserUnitChanged != null)
         {
            UserUnitChanged(this, EventArgs.Empty);
            if (parentChannel != null)
            {
               parentChannel.UnsavedChanges = true;
            }
         }
      }

      /// <summary>
      /// The raw unit of the channel data.
      /// </summary>
      public UnitConfiguration RawUnit
      {
         get
         {
            return this.rawUnit;
         }
         set
         {
            if (this.rawUnit != value)
            {
               this.rawUnit = value;
            }
         }
      }

      /// <summary>
      /// The ChannelStyleProperties of the channel.
      /// </summary>
      public string ChannelStyleProperties
      {
         get { return this.channelStyleProperties; }
         set
         {
            if (this.channelStyleProperties != value)
            {
               this.channelStyleProperties = value;
            }
         }
      }

      /// <summary>
      /// The target port for ADS.
      /// </summary>
      public int TargetPort
      {
         get { return this.targetPort; }
         set
         {
            // A port change reloads symbol info in OnTargetPortChanged because the pool client is
            // looked up by net id and port together.
            if (this.targetPort != value)
            {
               if (this.parentChannel != null)
               {
                  this.parentChannel.ParentAxis.ParentChart.ParentScope.ValidateFeature(
                     "Change TargetPort", Scope2ProductLevel.BASE, Scope2ProductLevel.PROFESSIONAL, Scope2ProductLevel.ULTIMATE, Scope2ProductLevel.ULTIMATE, Scope2ProductLevel.ULTIMATE);

                  if (this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                      && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED
                      )
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }

                  this.parentChannel.UnsavedChanges = true;
               }
               this.targetPort = value;
               this.OnTargetPortChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the target port has changed.
      /// </summary>
      public event System.EventHandler TargetPortChanged;
      /// <summary>
      /// Event, fires when the target port has changed.
      /// </summary>
      protected virtual void OnTargetPortChanged()
      {
         // The property is essential for refreshing varable context informations.
         this.RefreshSymbolInfo();

         if (TargetPortChanged != null)
         {
            TargetPortChanged(this, EventArgs.Empty);
         }

      }

      /// <summary>
      /// Size of a single value.
      /// </summary>
      public uint VariableSize
      {
         get { return this.variableSize; }
         set
         {
            // SetVariableSize writes through this setter, so its state check also applies to
            // recalculations: a recalculated size that differs while attached and outside CONFIG
            // or CONNECTED throws ScopeStateException.
            if (this.variableSize != value)
            {
               if (this.parentChannel != null)
               {
                  if (this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                      && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED
                      )
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }

                  this.parentChannel.UnsavedChanges = true;
               }
               this.variableSize = value;
               this.OnVariableSizeChanged();
            }
         }
      }

      /// <summary>
      /// Event, fires when the variable size has changed.
      /// </summary>
      public event System.EventHandler VariableSizeChanged;

      /// <summary>
      /// Event, fires when the variable size has changed.
      /// </summary>
      protected virtual void OnVariableSizeChanged()
      {
         if (VariableSizeChanged != null)
         {
            VariableSizeChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The symbol name of the variable
      /// </summary>
      public string SymbolName
      {
         get { return this.symbolName; }
         set
         {
            // After the state check, names with a space beside a dot, such as "MAIN. x", are
            // rejected with ScopeViewException.
            if (this.symbolName != value)
            {
               if (this.parentChannel != null)
               {
                  this.parentChannel.ParentAxis.ParentChart.ParentScope.ValidateFeature(
                     "Change SymbolName", Scope2ProductLevel.BASE, Scope2ProductLevel.PROFESSIONAL, Scope2ProductLevel.ULTIMATE, Scope2ProductLevel.ULTIMATE, Scope2ProductLevel.ULTIMATE);

                  if (this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                      && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED
                      )
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }
                  this.parentChannel.UnsavedChanges = true;
               }
               if (value.Contains(". ") || value.Contains(" ."))
               {
                  throw new ScopeViewException(String.Format("{0}: Invalid Symbol Name.", this.SymbolName));
               }
               this.symbolName = value;
               this.OnSymbolNameChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the SymbolName has changed.
      /// </summary>
      public event System.EventHandler SymbolNameChanged;
      /// <summary>
      /// Event, fires when the SymbolName has changed.
      /// </summary>
      protected virtual void OnSymbolNameChanged()
      {
         // A "[T" suffix carries an oversampling factor. For "MAIN.x[T4]" the split on "[T" gives
         // "MAIN.x" and "4]", the text before ']' is "4", so Oversample becomes 4; the Oversample
         // setter throws if 4 exceeds arrayLength.
         if (this.symbolName != null && this.SymbolName.Contains("[T"))
         {
            string sTasktime = this.symbolName.Split(new[] { "[T" }, StringSplitOptions.RemoveEmptyEntries)[1].Split(']')[0];
            this.useTaskSampletime = true;
            uint i32Samplingfactor;
            // TryParse leaves 0 when the text is not a number, which sets Oversample to 0 and
            // turns oversampling off.
            UInt32.TryParse(sTasktime, out i32Samplingfactor);
            uint lastOversample = this.oversample;
            this.Oversample = i32Samplingfactor;
            // The sample time is divided only when oversampling was off before: with sampleTime
            // 10000 and factor 4 it becomes 2500, set through the SampleTime setter and its range
            // checks.
            if (lastOversample == 0 && i32Samplingfactor > 0)
            {
               this.SampleTime = this.sampleTime / i32Samplingfactor;
            }
            // A suffixed name implies symbol access, so index-based mode is switched off.
            this.IsSymbolBased = true;
         }
         // Runs for every name change, suffixed or not, to load type, index and array data for the
         // new name.
         this.RefreshSymbolInfo();

         if (SymbolNameChanged != null)
         {
            SymbolNameChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The symbol comment of the variable
      /// </summary>
      public string SymbolComment
      {
         get { return this.symbolComment; }
         set
         {
            // RefreshSymbolInfo writes the comment read from the target through this setter, so it
            // is subject to the same CONFIG-or-CONNECTED rule.
            if (this.symbolComment != value)
            {
               if (this.parentChannel != null)
               {

                  if (parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                      && parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED
                      )
                  {
                     throw new ScopeStateException(parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }
                  parentChannel.UnsavedChanges = true;
               }
               this.symbolComment = value;
               this.OnSymbolCommentChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the SymbolComment has changed.
      /// </summary>
      public event System.EventHandler SymbolCommentChanged;
      /// <summary>
      /// Event, fires when the SymbolComment has changed.
      /// </summary>
      protected virtual void OnSymbolCommentChanged()
      {
         if (SymbolCommentChanged != null)
         {
            SymbolCommentChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// SymbolName or pure IndexGroup and IndexOffset.
      /// False for IndexGroup and IndexOffset based access.
      /// </summary>
      public bool IsSymbolBased
      {
         get { return this.isSymbolBased; }
         set
         {
            // Switching between symbol and index-based access reloads symbol info in
            // OnIsSymbolBasedChanged; allowed in CONFIG or CONNECTED.
            if (this.isSymbolBased != value)
            {
               if (this.parentChannel != null)
               {

                  if (this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                      && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED
                     )
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }
                  this.parentChannel.UnsavedChanges = true;
               }
               this.isSymbolBased = value;
               this.OnIsSymbolBasedChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the IsSymbolBased has changed.
      /// </summary>
      public event System.EventHandler IsSymbolBasedChanged;
      /// <summary>
      /// Event, fires when the IsSymbolBased has changed.
      /// </summary>
      protected virtual void OnIsSymbolBasedChanged()
      {
         this.RefreshSymbolInfo();

         if (IsSymbolBasedChanged != null)
         {
            IsSymbolBasedChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The file stream handle.
      /// </summary>
      public int FileHandle
      {
         get { return this.fileHandle; }
         set
         {
            // No state check; OnFileHandleChanged marks the parent as changed.
            if (this.fileHandle != value)
            {
               this.fileHandle = value;
               this.OnFileHandleChanged();
            }
         }
      }

      /// <summary>
      /// Event, fires when the FileHandle has changed.
      /// </summary>
      public event System.EventHandler FileHandleChanged;

      /// <summary>
      /// Event, fires when the FileHandle has changed.
      /// </summary>
      protected virtual void OnFileHandleChanged()
      {
         if (this.parentChannel != null)
         {

            parentChannel.UnsavedChanges = true;
         }
         if (FileHandleChanged != null)
         {
            FileHandleChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The local server property.
      /// Default is true.
      /// </summary>
      public bool UseLocalServer
      {
         get { return this.useLocalServer; }
         set
         {
            if (this.useLocalServer != value)
            {
               // Same CONFIG-or-CONNECTED rule as the other connection settings, written as one
               // combined condition.
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONNECTED)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }

               this.useLocalServer = value;
               this.OnUseLocalServerChanged();
            }
         }
      }

      /// <summary>
      /// Event, fires when the UseLocalServer has changed.
      /// </summary>
      public event System.EventHandler UseLocalServerChanged;

      /// <summary>
      /// Event, fires when the UseLocalServer has changed.
      /// </summary>
      protected virtual void OnUseLocalServerChanged()
      {
         if (UseLocalServerChanged != null)
         {
            UseLocalServerChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Builds a new ChannelDescription from the current settings on each read. The constructor
      /// overload depends on DataAccess.Source, and any source and format pair not listed throws
      /// ScopeViewException.
      /// </summary>
      internal ChannelDescription Description
      {
         get
         {
            // For STRING_255 the byte size is the oversample count divided by 8, rounded up: 20
            // gives 2 with remainder 4, so 3. The field is written directly, so no
            // VariableSizeChanged event fires.
            if (this.dataType == Scope2DataType.STRING_255)
            {
               this.variableSize = this.oversample / 8;
               if ((this.oversample % 8) > 0)
               {
                  this.variableSize++;
               }
            }
            ChannelDescription description = null;
            if (this.dataAccess.Source == DataAccessMode.SourceType.TwinCAT)
            {
               if (!this.isSymbolBased)
               {
                  // Index-based access passes indexGroup and indexOffset; the forced-oversampling
                  // argument is true only when oversampling is forced and the variable is an
                  // array.
                  description = new ChannelDescription(this.targetPort, this.dataType, this.indexGroup, this.indexOffset,
                                        this.variableSize, this.fileHandle, this.useTaskSampletime, this.forceOversampling, this.oversample,
                                        (this.forceOversampling && this.isArray), false, this.isArray, this.dataAccess, this.timeOffset, this.arrayLength);
               }
               else
               {
                  // Symbol access without oversampling uses the shorter overload; with an
                  // oversample count it passes true together with the count.
                  if (this.oversample == 0)
                  {
                     description = new ChannelDescription(this.targetPort, this.dataType, this.variableSize,
                                                        this.fileHandle, this.useTaskSampletime, this.symbolName, this.isArray, this.dataAccess, this.timeOffset, this.arrayLength);
                  }
                  else
                  {
                     description = new ChannelDescription(this.targetPort, this.dataType, this.variableSize,
                                                          this.fileHandle, this.useTaskSampletime, this.symbolName, true, this.oversample,
                                                          (this.forceOversampling && this.isArray), this.isSymbolBased, this.isArray,
                                                          this.dataAccess, this.timeOffset, this.arrayLength);
                  }
               }
               // Only a positive contextMask marks the description as task-bound; 0 and the
               // default -1 leave it unset.
               if (this.contextMask > 0)
               {
                  description.UseTaskContext = true;
                  description.ContextMask = this.contextMask;
               }
            }
            else if (this.DataAccess.Source == DataAccessMode.SourceType.DataBaseServer)
            {
               // Database, TcBinary file and MQTT stream sources hand the whole acquisition to the
               // description.
               description = new ChannelDescription(this);
            }
            else if (this.DataAccess.Source == DataAccessMode.SourceType.File && this.DataAccess.Format == DataAccessMode.FormatType.TcBinary)
            {
               description = new ChannelDescription(this);
            }
            else if (this.DataAccess.Source == DataAccessMode.SourceType.Stream && this.DataAccess.Protocoll == DataAccessMode.ProtocollType.MQTT)
            {
               description = new ChannelDescription(this);
            }
            else if (this.DataAccess.Source == DataAccessMode.SourceType.OpcUaServer && this.DataAccess.Protocoll == DataAccessMode.ProtocollType.OPCUA)
            {
               // OPC UA reports an oversampled array only when the array flag is set and more than
               // one sample is taken per read.
               description = new ChannelDescription(this.dataType, this.variableSize, this.fileHandle, this.dataAccess,
                                                    this.opcUaAddress, this.opcUaSymbol,
                                                    this.isArray && this.oversample > 1, this.oversample, this.timeOffset, this.arrayLength);
            }
            else
            {
               throw new ScopeViewException(string.Format("DataAccessmode '{0}' not supported!", this.dataAccess));
            }
            return description;
         }
      }

      /// <summary>
      /// The Network ID of the ADS Server.
      /// </summary>
      [XmlIgnore]
      public TwinCAT.Ads.AmsNetId AmsNetId
      {
         get { return this.amsNetId; }
         set
         {
            // Stricter than DataType: only CONFIG is allowed. OnAmsNetIdChanged then reloads
            // symbol information from the client for the new target.
            if (this.amsNetId != value)
            {
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.amsNetId = value;
               this.OnAmsNetIdChanged();
            }
         }
      }

      /// <summary>
      /// Event, fires when the NetId has changed.
      /// </summary>
      public event System.EventHandler AmsNetIdChanged;
      /// <summary>
      /// Event, fires when the NetId has changed.
      /// </summary>
      protected virtual void OnAmsNetIdChanged()
      {
         this.RefreshSymbolInfo();
         if (AmsNetIdChanged != null)
         {
            AmsNetIdChanged(this, EventArgs.Empty);
         }
      }


      /// <summary>
      /// Gets or sets the string representation of the NetId.
      /// </summary>
      /// <value>The string representation of the NetId. </value>
      public string AmsNetIdString
      {
         get
         {
            // The setter below parses the text with the AmsNetId constructor and checks for CONFIG
            // before parsing.
            return this.amsNetId == null ? null : this.amsNetId.ToString();
         }
         set
         {
            if (this.parentChannel != null
                && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
               )
            {
               throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
            }
            // Assigning through the property rather than the field keeps the unchanged-value skip,
            // the unsaved marking and the symbol refresh.
            AmsNetId = new AmsNetId(value);
         }
      }

      /// <summary>
      /// The sample time used by ADS to get currently acquired data.
      /// </summary>
      public uint SampleTime
      {
         get { return this.sampleTime; }
         set
         {
            // The order matters here. 0 becomes 10000 when the task sample time is used, then the
            // total over all oversampled samples is checked against 600000000 before the
            // unchanged-value test, so even an equal value is range checked. With oversample 4 and
            // value 10000 the total is 40000.
            if (value == 0 && useTaskSampletime)
            {
               value = 10000;
            }
            // An oversample of 0 or 1 counts as a single sample, so the value itself is the total.
            uint totalSampleTime = this.oversample > 1 ? value * this.oversample : value;
            if (totalSampleTime > 600000000L)
            {
               throw new ScopeViewException(String.Format(Resources.Exception_Message_InvalidSampletime_Overrange, value / 10000L, 60000L));
            }


            if (this.sampleTime != value)
            {
               // Reading TaskSampletime runs RefreshSymbolInfo and returns the task time for the
               // current context, or 0 when none is known, in which case the lower bound never
               // trips. With a task time of 10000 and no oversampling, a value of 5000 throws.
               uint taskSampletime = this.TaskSampletime;
               if (parentChannel != null && totalSampleTime < taskSampletime)
               {
                  throw new ScopeViewException(String.Format(Resources.Exception_Message_InvalidSampletime_Underrange,
                     (float)value / 10000f,
                     (float)taskSampletime / 10000f));
               }

               // The state check comes after the range checks, so a range error is reported even
               // outside CONFIG.
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }

               // The field is stored before the XY propagation below, so when a propagated call
               // reaches an acquisition that already holds the value, its setter sees an equal
               // value and stops instead of recursing.
               this.sampleTime = value;

               // On XY channels the X and Y acquisitions share one sample time, so the value is
               // pushed to both.
               if (this.parentChannel is ScopeViewControlXYChannel)
               {
                  ((ScopeViewControlXYChannel)this.parentChannel).XAcquisition.SampleTime = value;
                  ((ScopeViewControlXYChannel)this.parentChannel).Acquisition.SampleTime = value;
               }

               this.OnSampleTimeChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the SampleTime has changed.
      /// </summary>
      public event System.EventHandler SampleTimeChanged;
      /// <summary>
      /// Event, fires when the SampleTime has changed.
      /// </summary>
      protected virtual void OnSampleTimeChanged()
      {
         if (parentChannel != null)
         {
            parentChannel.UnsavedChanges = true;
         }
         if (SampleTimeChanged != null)
         {
            SampleTimeChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Use the cycle time of the task as sample time.
      /// </summary>
      public bool UseTaskSampletime
      {
         get { return this.useTaskSampletime; }
         set
         {
            // CONFIG only. The flag takes effect in RefreshSymbolInfo, which copies the task time
            // into sampleTime when it is set and no oversampling is used.
            if (this.useTaskSampletime != value)
            {
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.useTaskSampletime = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnUseTaskSampletimeChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the UseTaskSampleTime flag has changed.
      /// </summary>
      public event System.EventHandler UseTaskSampletimeChanged;
      /// <summary>
      /// Event, fires when the UseTaskSampleTime flag has changed.
      /// </summary>
      protected internal virtual void OnUseTaskSampletimeChanged()
      {
         this.RefreshSymbolInfo();

         if (UseTaskSampletimeChanged != null)
         {
            UseTaskSampletimeChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Sets the disable flag. Only a disabled channel will not be chnaged after configuration has done.
      /// Raises a property changed event.
      /// </summary>
      public bool Disabled
      {
         get { return this.disabled; }
         set
         {
            if (this.disabled != value)
            {
               // CONFIG only, without the CONNECTED allowance that DataType has.
               if (this.parentChannel != null)
               {
                  if (this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }
                  this.parentChannel.UnsavedChanges = true;
               }
               this.disabled = value;
               this.OnDisabledChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when 'disabled' has changed.
      /// </summary>
      public event System.EventHandler DisabledChanged;
      /// <summary>
      /// Event, fires when 'disabled' has changed.
      /// </summary>
      protected internal virtual void OnDisabledChanged()
      {
         if (DisabledChanged != null)
         {
            DisabledChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The oversampling factor.
      /// </summary>
      public uint Oversample
      {
         get { return this.oversample; }
         set
         {
            if (this.oversample != value)
            {
               // CONFIG only. The count may not exceed arrayLength, so the array length must be
               // raised first: with arrayLength 4, values 0 to 4 pass and 5 throws.
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               if (value > this.arrayLength)
               {
                  throw new ScopeViewException(Resources.Message_Text_OversamplingRateToSmall);

               }
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.oversample = value;
               this.OnOversampleChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the oversample value has changed.
      /// </summary>
      public event System.EventHandler OversampleChanged;
      /// <summary>
      /// Event, fires when the oversample value has changed.
      /// </summary>
      protected virtual void OnOversampleChanged()
      {
         if (OversampleChanged != null)
         {
            OversampleChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Forced oversampling.
      /// </summary>
      public bool ForceOversampling
      {
         get { return this.forceOversampling; }
         set
         {
            if (this.forceOversampling != value)
            {
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               // Turning forcing on with no array length first sets ArrayLength to 1. At that
               // moment forceOversampling is still false, so the ArrayLength setter skips its
               // divisibility check.
               if (value && this.arrayLength < 1)
               {
                  this.ArrayLength = 1;
               }
               // The sample time must divide evenly by the array length: 10000 with length 4
               // passes, while length 3 leaves a remainder of 1 and throws.
               if (value && (this.sampleTime % this.arrayLength) != 0)
               {
                  throw new ScopeViewException(String.Format(Resources.Exception_Message_OversamplingLengthInvalid, this.arrayLength, (float)this.sampleTime / 10f));
               }
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.forceOversampling = value;
               this.OnForceOversamplingChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the 'forcedOversampling' flag has changed.
      /// </summary>
      public event System.EventHandler ForceOversamplingChanged;
      /// <summary>
      /// Event, fires when the 'forcedOversampling' flag has changed.
      /// </summary>
      protected internal virtual void OnForceOversamplingChanged()
      {
         // Forcing on an array sets Oversample to the full array length, which the Oversample
         // setter accepts because it equals arrayLength, and switches to the task sample time.
         if (this.forceOversampling && this.isArray)
         {
            this.Oversample = (uint)this.arrayLength;
            this.UseTaskSampletime = true;
         }
         else
         {
            // For a scalar, or when forcing is switched off, oversampling is turned off; 0 passes
            // the arrayLength limit for any non-negative length.
            this.Oversample = 0;
         }
         // Recomputed because a forced array counts a single element per read while a non-forced
         // one counts the whole array.
         this.SetVariableSize();

         if (ForceOversamplingChanged != null)
         {
            ForceOversamplingChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Is array flag.
      /// </summary>
      public bool IsArray
      {
         get { return this.isArray; }
         set
         {
            if (this.isArray != value)
            {
               // CONFIG only; a changed flag recomputes the byte size and marks the parent as
               // changed.
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.isArray = value;
               this.OnIsArrayChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the array flag has changed.
      /// </summary>
      public event System.EventHandler IsArrayChanged;
      /// <summary>
      /// Event, fires when the array flag has changed.
      /// </summary>
      protected internal virtual void OnIsArrayChanged()
      {
         this.SetVariableSize();
         if (this.parentChannel != null)
         {
            this.parentChannel.UnsavedChanges = true;
         }

         if (IsArrayChanged != null)
         {
            IsArrayChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The length of the array.
      /// </summary>
      public int ArrayLength
      {
         get { return this.arrayLength; }
         set
         {
            if (this.arrayLength != value)
            {
               if (parentChannel != null
                   && parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               // While oversampling is forced, a length of 0 is raised to 1 and the sample time
               // must be a multiple of the length, as in ForceOversampling.
               if (this.forceOversampling && value == 0)
               {
                  value = 1;
               }
               if (this.forceOversampling && (this.sampleTime % value) != 0)
               {
                  throw new ScopeViewException(String.Format(Resources.Exception_Message_OversamplingLengthInvalid, value, (float)this.sampleTime / 10f));
               }
               this.arrayLength = value;
               // RefreshSymbolInfo may set ArrayLength again, but only when the stored length is 0
               // or less or at least the target's length. A value of 12 against a target array of
               // 10 therefore ends as 10, while 5 stays 5. Setters skip equal values, so that
               // nested call stops.
               this.RefreshSymbolInfo();
               this.OnArrayLengthChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the array length has changed.
      /// </summary>
      public event System.EventHandler ArrayLengthChanged;
      /// <summary>
      /// Event, fires when the array length has changed.
      /// </summary>
      protected internal virtual void OnArrayLengthChanged()
      {
         if (this.parentChannel != null)
         {
            this.parentChannel.UnsavedChanges = true;
         }
         this.SetVariableSize();

         if (ArrayLengthChanged != null)
         {
            ArrayLengthChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// The context mask for ADS data requests.
      /// </summary>
      public int ContextMask
      {
         get
         {
            return this.contextMask;
         }
         set
         {
            // No state check. RefreshSymbolInfo writes the target's mask here, and only its own
            // reset writes the field directly.
            if (this.contextMask != value)
            {
               this.contextMask = value;
               this.OnContextMaskChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the ContextMask has changed.
      /// </summary>
      public event System.EventHandler ContextMaskChanged;
      /// <summary>
      /// Event, fires when the ContextMask has changed.
      /// </summary>
      protected internal virtual void OnContextMaskChanged()
      {
         if (this.parentChannel != null)
         {
            this.parentChannel.UnsavedChanges = true;
         }
         if (ContextMaskChanged != null)
         {
            ContextMaskChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The time offset relatively to begin of the measurement.
      /// </summary>
      public long TimeOffset
      {
         get
         {
            return this.timeOffset;
         }
         set
         {
            // CONFIG only; Description passes the offset on for TwinCAT and OPC UA sources.
            if (timeOffset != value)
            {
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
                  {
                     throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
                  }
               this.timeOffset = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnTimeOffsetChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the TimeOffset has changed.
      /// </summary>
      public event System.EventHandler TimeOffsetChanged;
      /// <summary>
      /// Event, fires when the TimeOffset has changed.
      /// </summary>
      protected internal virtual void OnTimeOffsetChanged()
      {
         if (TimeOffsetChanged != null)
         {
            TimeOffsetChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The DataAcces class contains information about retrieving data from different sources.
      /// </summary>
      public DataAccessMode DataAccess
      {
         get
         {
            return this.dataAccess;
         }
         set
         {
            // CONFIG only. A source change does not reload symbol info by itself, and
            // RefreshSymbolInfo acts only for TwinCAT sources.
            if (this.dataAccess != value)
            {
               if (this.parentChannel != null
                  && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                 )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.dataAccess = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnDataAccessChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the DataAccess has changed.
      /// </summary>
      public event System.EventHandler DataAccessChanged;
      /// <summary>
      /// Event, fires when the DataAccess has changed.
      /// </summary>
      protected internal virtual void OnDataAccessChanged()
      {
         if (DataAccessChanged != null)
         {
            DataAccessChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The select method, if DataAccess.Source = SourceType.DataBaseServer.
      /// </summary>
      public string DbSelect
      {
         get
         {
            return this.dbSelect;
         }
         set
         {
            // The database fields share one pattern: CONFIG only, then unsaved marking and the
            // change event. Description hands the whole acquisition on for a DataBaseServer
            // source.
            if (this.dbSelect != value)
            {
               if (parentChannel != null
                   && parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.dbSelect = value;
               if (parentChannel != null)
               {
                  parentChannel.UnsavedChanges = true;
               }
               this.OnDbSelectChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the SelectMethod has changed.
      /// </summary>
      public event System.EventHandler DbSelectChanged;
      /// <summary>
      /// Event, fires when the SelectMethod has changed.
      /// </summary>
      protected internal virtual void OnDbSelectChanged()
      {
         if (DbSelectChanged != null)
         {
            DbSelectChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The name of the appropriate database column in the measurement, if DataAccess.Source = SourceType.DataBaseServer.
      /// </summary>
      public string DbColumn
      {
         get
         {
            return this.dbColumn;
         }
         set
         {
            if (this.dbColumn != value)
            {
               if (parentChannel != null
                   && parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.dbColumn = value;
               if (parentChannel != null)
               {
                  parentChannel.UnsavedChanges = true;
               }
               this.OnDbColumnChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the DbColumn has changed.
      /// </summary>
      public event System.EventHandler DbColumnChanged;
      /// <summary>
      /// Event, fires when the DbColumn has changed.
      /// </summary>
      protected internal virtual void OnDbColumnChanged()
      {
         if (DbColumnChanged != null)
         {
            DbColumnChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The DbId if DataAccess.Source = SourceType.DataBaseServer.
      /// </summary>
      public uint DbId
      {
         get
         {
            return this.dbId;
         }
         set
         {
            if (this.dbId != value)
            {
               if (parentChannel != null
                   && parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.dbId = value;
               if (parentChannel != null)
               {
                  parentChannel.UnsavedChanges = true;
               }
               this.OnDbIdChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the DbIdI hasd changed.
      /// </summary>
      public event System.EventHandler DbIdChanged;
      /// <summary>
      /// Event, fires when the DbIdI hasd changed.
      /// </summary>
      protected internal virtual void OnDbIdChanged()
      {
         if (DbIdChanged != null)
         {
            DbIdChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The table of the appropriate database column in the measurement, if DataAccess.Source = SourceType.DataBaseServer.
      /// </summary>
      public string DbTable
      {
         get
         {
            return this.dbTable;
         }
         set
         {
            if (this.dbTable != value)
            {
               if (parentChannel != null
                   && parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.dbTable = value;
               if (parentChannel != null)
               {
                  parentChannel.UnsavedChanges = true;
               }
               this.OnDbTableChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the DbTable has changed.
      /// </summary>
      public event System.EventHandler DbTableChanged;
      /// <summary>
      /// Event, fires when the DbTable has changed.
      /// </summary>
      protected internal virtual void OnDbTableChanged()
      {
         if (DbTableChanged != null)
         {
            DbTableChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// The name of the appropriate time column in the measurement database, if DataAccess.Source = SourceType.DataBaseServer.
      /// </summary>
      public string DbTimeCol
      {
         get
         {
            return this.dbTimeCol;
         }
         set
         {
            if (this.dbTimeCol != value)
            {
               if (parentChannel != null
                   && parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.dbTimeCol = value;
               if (parentChannel != null)
               {
                  parentChannel.UnsavedChanges = true;
               }
               this.OnDbTimeColChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the DbTimeCol has changed.
      /// </summary>
      public event System.EventHandler DbTimeColChanged;
      /// <summary>
      /// Event, fires when the DbTimeCol has changed.
      /// </summary>
      protected internal virtual void OnDbTimeColChanged()
      {
         if (DbTimeColChanged != null)
         {
            DbTimeColChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// List of Time Ranges from the DB.
      /// </summary>
      public List<RecordTimeRange> DbRecords
      {
         get
         {
            return this.dbRecords;
         }
         set
         {
            // List<T> has no equality operator, so this is a reference comparison: editing the
            // same list and assigning it back raises no event.
            if (this.dbRecords != value)
            {
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.dbRecords = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnDbRecordsChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the DbRecords has changed.
      /// </summary>
      public event System.EventHandler DbRecordsChanged;
      /// <summary>
      /// Event, fires when the DbRecords has changed.
      /// </summary>
      protected internal virtual void OnDbRecordsChanged()
      {
         if (DbRecordsChanged != null)
         {
            DbRecordsChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Historical record.
      /// </summary>
      public bool IsHistorical
      {
         get
         {
            return this.isHistorical;
         }
         set
         {
            // CONFIG only, like the file and MQTT fields that follow.
            if (this.isHistorical != value)
            {
               if (this.parentChannel != null
                   && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG
                  )
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.isHistorical = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnIsHistoricalChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when IsHistorical has changed.
      /// </summary>
      public event System.EventHandler IsHistoricalChanged;
      /// <summary>
      /// Event, fires when IsHistorical has changed.
      /// </summary>
      protected internal virtual void OnIsHistoricalChanged()
      {
         if (IsHistoricalChanged != null)
         {
            IsHistoricalChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Historical record File Path.
      /// </summary>
      public string IotFilePath
      {
         get { return this.iotFilePath; }
         set
         {
            // The historical file fields use the same CONFIG-only guard. Description hands the
            // whole acquisition on for a File source in TcBinary format.
            if (this.iotFilePath != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }

               this.iotFilePath = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnIotFilePathChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the IotFilePath has changed.
      /// </summary>
      public event System.EventHandler IotFilePathChanged;
      /// <summary>
      /// Event, fires when the IotFilePath has changed.
      /// </summary>
      protected internal virtual void OnIotFilePathChanged()
      {
         if (IotFilePathChanged != null)
         {
            IotFilePathChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Historical record file time Range Id.
      /// </summary>
      public ulong IotFileTimeRangeId
      {
         get
         {
            return this.iotFileTimeRangeId;
         }
         set
         {
            if (this.iotFileTimeRangeId != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.iotFileTimeRangeId = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnIotFileTimeRangeIdChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the IotFileTimeRangeId has changed.
      /// </summary>
      public event System.EventHandler IotFileTimeRangeIdChanged;
      /// <summary>
      /// Event, fires when the IotFileTimeRangeId has changed.
      /// </summary>
      protected internal virtual void OnIotFileTimeRangeIdChanged()
      {
         if (IotFileTimeRangeIdChanged != null)
         {
            IotFileTimeRangeIdChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// List of Time Ranges from the Historical record file.
      /// </summary>
      public List<RecordTimeRange> IotFileRecords
      {
         get
         {
            return this.iotFileRecords;
         }
         set
         {
            if (this.iotFileRecords != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.iotFileRecords = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnIotFileRecordsChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the IotRecords has changed.
      /// </summary>
      public event System.EventHandler IotFileRecordsChanged;
      /// <summary>
      /// Event, fires when the IotRecords has changed.
      /// </summary>
      protected internal virtual void OnIotFileRecordsChanged()
      {
         if (IotFileRecordsChanged != null)
         {
            IotFileRecordsChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Starts at uint.MaxValue; CONFIG only, like the other file fields.
      /// </summary>
      public uint IotFileValueByteOffset
      {
         get
         {
            return this.iotFileValueByteOffset;
         }
         set
         {
            if (this.iotFileValueByteOffset != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.iotFileValueByteOffset = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnIotFileValueByteOffsetChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the ValueByteOffset has changed.
      /// </summary>
      public event System.EventHandler IotFileValueByteOffsetChanged;
      /// <summary>
      /// Event, fires when the ValueByteOffset has changed.
      /// </summary>
      protected internal virtual void OnIotFileValueByteOffsetChanged()
      {
         if (IotFileValueByteOffsetChanged != null)
         {
            IotFileValueByteOffsetChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Historical record file symbol name.
      /// </summary>
      public string IotFileSymbolName
      {
         get
         {
            return this.iotFileSymbolName;
         }
         set
         {
            if (this.iotFileSymbolName != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.iotFileSymbolName = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnIotFileSymbolNameChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the IotFileSymbolName has changed.
      /// </summary>
      public event System.EventHandler IotFileSymbolNameChanged;
      /// <summary>
      /// Event, fires when the IotFileSymbolName has changed.
      /// </summary>
      protected internal virtual void OnIotFileSymbolNameChanged()
      {
         if (IotFileSymbolNameChanged != null)
         {
            IotFileSymbolNameChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Historical record MQTT host.
      /// </summary>
      public string MqttHost
      {
         get
         {
            return this.mqttHost;
         }
         set
         {
            // The MQTT fields follow the same CONFIG-only guard. Description hands the whole
            // acquisition on for a Stream source using MQTT.
            if (this.mqttHost != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.mqttHost = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttHostChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the Raw Host has changed.
      /// </summary>
      public event System.EventHandler MqttHostChanged;
      /// <summary>
      /// Event, fires when the Raw Host has changed.
      /// </summary>
      protected internal virtual void OnMqttHostChanged()
      {
         if (MqttHostChanged != null)
         {
            MqttHostChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Historical record MQTT layout.
      /// </summary>
      public Guid MqttLayout
      {
         get
         {
            return this.mqttLayout;
         }
         set
         {
            if (this.mqttLayout != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.mqttLayout = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttLayoutChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the Raw Layout has changed.
      /// </summary>
      public event System.EventHandler MqttLayoutChanged;
      /// <summary>
      /// Event, fires when the Raw Layout has changed.
      /// </summary>
      protected internal virtual void OnMqttLayoutChanged()
      {
         if (MqttLayoutChanged != null)
         {
            MqttLayoutChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Historical record file Topic.
      /// </summary>
      public string MqttTopic
      {
         get
         {
            return this.mqttTopic;
         }
         set
         {
            if (this.mqttTopic != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.mqttTopic = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttTopicChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the MqttTopic has changed.
      /// </summary>
      public event System.EventHandler MqttTopicChanged;
      /// <summary>
      /// Event, fires when the MqttTopic has changed.
      /// </summary>
      protected internal virtual void OnMqttTopicChanged()
      {
         if (MqttTopicChanged != null)
         {
            MqttTopicChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Historical record MQTT Time Range Id.
      /// </summary>
      public ulong MqttTimeRangeId
      {
         get
         {
            return this.mqttTimeRangeId;
         }
         set
         {
            if (this.mqttTimeRangeId != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.mqttTimeRangeId = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttTimeRangeIdChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the MqttTimeRange has changed.
      /// </summary>
      public event System.EventHandler MqttTimeRangeIdChanged;
      /// <summary>
      /// Event, fires when the MqttTimeRange has changed.
      /// </summary>
      protected internal virtual void OnMqttTimeRangeIdChanged()
      {
         if (MqttTimeRangeIdChanged != null)
         {
            MqttTimeRangeIdChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// List of Time Ranges from the Historical record file.
      /// </summary>
      public List<RecordTimeRange> MqttRecords
      {
         get
         {
            return this.mqttRecords;
         }
         set
         {
            if (this.mqttRecords != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.mqttRecords = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttRecordsChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the MqttRecords has changed.
      /// </summary>
      public event System.EventHandler MqttRecordsChanged;
      /// <summary>
      /// Event, fires when the MqttRecords has changed.
      /// </summary>
      protected internal virtual void OnMqttRecordsChanged()
      {
         if (MqttRecordsChanged != null)
         {
            MqttRecordsChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Historical record file MQTT connection settings.
      /// </summary>
      public TwinCAT.IoT.MQTT.ConnectionSettings MqttConnectionSettings
      {
         get
         {
            return this.mqttConnectionSettings;
         }
         set
         {
            // Unlike the other MQTT fields, no state check runs, so the settings can change in any
            // scope state; the parent is still marked as changed.
            if (this.mqttConnectionSettings != value)
            {
               this.mqttConnectionSettings = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttConnectionSettingsChanged();
            }
         }
      }

      /// <summary>
      /// Event, fires when the MqttConnectionSettings has changed.
      /// </summary>
      public event System.EventHandler MqttConnectionSettingsChanged;
      /// <summary>
      /// Event, fires when the MqttConnectionSettings has changed.
      /// </summary>
      protected internal virtual void OnMqttConnectionSettingsChanged()
      {
         if (MqttConnectionSettingsChanged != null)
         {
            MqttConnectionSettingsChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Starts as "unknown"; CONFIG only, like the other MQTT fields.
      /// </summary>
      public string MqttSymbolName
      {
         get
         {
            return this.mqttSymbolName;
         }
         set
         {
            if (this.mqttSymbolName != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.mqttSymbolName = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttSymbolNameChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the MqttSymbolName has changed.
      /// </summary>
      public event System.EventHandler MqttSymbolNameChanged;
      /// <summary>
      /// Event, fires when the MqttSymbolName has changed.
      /// </summary>
      protected internal virtual void OnMqttSymbolNameChanged()
      {
         if (MqttSymbolNameChanged != null)
         {
            MqttSymbolNameChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Historical record file MQTT value byte offset.
      /// </summary>
      public uint MqttValueByteOffset
      {
         get
         {
            return this.mqttValueByteOffset;
         }
         set
         {
            if (this.mqttValueByteOffset != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.mqttValueByteOffset = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttValueByteOffsetChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the MqttValueByteOffset has changed.
      /// </summary>
      public event System.EventHandler MqttValueByteOffsetChanged;
      /// <summary>
      /// Event, fires when the MqttValueByteOffset has changed.
      /// </summary>
      protected internal virtual void OnMqttValueByteOffsetChanged()
      {
         if (MqttValueByteOffsetChanged != null)
         {
            MqttValueByteOffsetChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Stored MQTT cmd topic.
      /// </summary>
      public string MqttCmdTopic
      {
         get
         {
            return this.mqttCmdTopic;
         }
         set
         {
            if (this.mqttCmdTopic != value)
            {
               if (this.parentChannel != null && this.parentChannel.ParentAxis.ParentChart.ParentScope.State != ScopeViewControlStates.CONFIG)
               {
                  throw new ScopeStateException(this.parentChannel.ParentAxis.ParentChart.ParentScope.State, ScopeViewControlStates.CONFIG);
               }
               this.mqttCmdTopic = value;
               if (this.parentChannel != null)
               {
                  this.parentChannel.UnsavedChanges = true;
               }
               this.OnMqttCmdTopicChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the Cmd Topic has changed.
      /// </summary>
      public event System.EventHandler MqttCmdTopicChanged;
      /// <summary>
      /// Event, fires when the Cmd Topic has changed.
      /// </summary>
      protected internal virtual void OnMqttCmdTopicChanged()
      {
         if (MqttCmdTopicChanged != null)
         {
            MqttCmdTopicChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// Address of the OpcUaServer providing this acquisition.
      /// </summary>
      public OpcUaAddress OpcUaAddress
      {
         get
         {
            return this.opcUaAddress;
         }
         set
         {
            // No state check and no unsaved marking; only the event fires. IsEmpty treats a
            // non-null address as configured.
            if (this.opcUaAddress != value)
            {
               this.opcUaAddress = value;
               this.OnOpcUaAddressChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the OpcUaAddress has changed.
      /// </summary>
      public event System.EventHandler OpcUaAddressChanged;
      /// <summary>
      /// Event, fires when the OpcUaAddress has changed.
      /// </summary>
      protected internal virtual void OnOpcUaAddressChanged()
      {
         if (OpcUaAddressChanged != null)
         {
            OpcUaAddressChanged(this, EventArgs.Empty);
         }
      }
      /// <summary>
      /// OpcSymbol refering to the OpcUaServer variable providing this acquisition.
      /// </summary>
      public OpcSymbol OpcUaSymbol
      {
         get
         {
            return this.opcUaSymbol;
         }
         set
         {
            // Same as OpcUaAddress: no state check, no unsaved marking, and a non-null symbol
            // makes IsEmpty false.
            if (this.opcUaSymbol != value)
            {
               this.opcUaSymbol = value;
               this.OnOpcUaSymbolChanged();
            }
         }
      }
      /// <summary>
      /// Event, fires when the OpcUaSymbol has changed.
      /// </summary>
      public event System.EventHandler OpcUaSymbolChanged;
      /// <summary>
      /// Event, fires when the OpcUaSymbol has changed.
      /// </summary>
      protected internal virtual void OnOpcUaSymbolChanged()
      {
         if (OpcUaSymbolChanged != null)
         {
            OpcUaSymbolChanged(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// String representation.
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
         // Names the acquisition after its channel, such as "Ch1.Acquisition"; without a parent it
         // is plain "Acquisition".
         if (parentChannel != null)
         {
            return parentChannel.Name + ".Acquisition";
         }
         else
         {
            return "Acquisition";
         }
      }

      /// <summary>
      /// Creates a new graph or
      /// removes a graph from the parent channel.
      /// </summary>
      private void NewGraph()
      {
         this.NewGraph(false);
      }
      /// <summary>
      /// Reuses or replaces the parent channel's chart graph. A graph shown on an enabled axis is
      /// first removed from its chart and disposed when newDataType is true. With newDataType false
      /// and a graph present, the existing graph objects are inserted again; otherwise a new graph
      /// whose value type matches the data type is created. Requires a non-null parentChannel.
      /// </summary>
      internal void NewGraph(bool newDataType)
      {
         // Removal is skipped when the axis is disabled or the graph is not in a chart, so such a
         // graph is neither removed nor disposed in this step.
         if (this.parentChannel.ChartChannel != null
             && this.parentChannel.ParentAxis.Style.Enabled
             && this.parentChannel.ChartChannel.YAxis != null
             && this.parentChannel.ChartChannel.YAxis.ParentChart != null
            )
         {
            // Remove graph from chart.
            this.parentChannel.ChartChannel.YAxis.ParentChart.RemoveGraph(this.parentChannel.ChartChannel);
            if (newDataType)
            {
               this.parentChannel.ChartChannel.Dispose();
            }
         }

         if (this.parentChannel.ChartChannel != null && !newDataType)
         {
            #region Insert chart channel if already there
            // XY graphs go back onto the axis pair of the XY axis: its dependent X axis and its
            // own Y axis.
            if (this.parentChannel is ScopeViewControlXYChannel)
            {
               if (this.parentChannel.ChartChannel.XAxis != null
                  &&
                  this.parentChannel.ChartChannel.YAxis != null
                  &&
                  this.parentChannel.ChartChannel.YAxis.ParentChart != null
                 )
               {
                  Axis xaxis = ((ScopeViewControlXYAxis)this.parentChannel.ParentAxis).DependentXAxis.ChartAxis;
                  Axis yaxis = ((ScopeViewControlXYAxis)this.parentChannel.ParentAxis).ChartAxis;

                  this.parentChannel.ParentAxis.ChartAxis.ParentChart.InsertGraph(this.parentChannel.ChartChannel, xaxis, yaxis);
               }

            }
            else
            {
               // Other charts use the chart's first X axis, and the max and min graphs are
               // inserted alongside the main graph.
               if (this.parentChannel.ParentAxis.ChartAxis.ParentChart != null)
               {
                  this.parentChannel.ParentAxis.ChartAxis.ParentChart.InsertGraph(this.parentChannel.ChartChannel, this.parentChannel.ParentAxis.ChartAxis.ParentChart.XAxes[0], this.parentChannel.ParentAxis.ChartAxis);
                  this.parentChannel.ParentAxis.ChartAxis.ParentChart.InsertGraph(this.parentChannel.ChartChannelMax, this.parentChannel.ParentAxis.ChartAxis.ParentChart.XAxes[0], this.parentChannel.ParentAxis.ChartAxis);
                  this.parentChannel.ParentAxis.ChartAxis.ParentChart.InsertGraph(this.parentChannel.ChartChannelMin, this.parentChannel.ParentAxis.ChartAxis.ParentChart.XAxes[0], this.parentChannel.ParentAxis.ChartAxis);
               }

            }
            #endregion // Insert chart channel if already there
         }
         else
         {
            #region Create new chart channel
            // XY charts take their graph types from both acquisitions and return early, so Fusion
            // min and max graphs are never created for them.
            if (this.parentChannel.ParentAxis.ParentChart.ChartType == scopeDisplayModes.XY)
            {
               if (this.parentChannel is ScopeViewControlXYChannel
                   && ((ScopeViewControlXYChannel)this.parentChannel).XAcquisition != null)
               {
                  // Each axis type comes from converting that acquisition's data type to a .NET
                  // type and taking its TypeCode.
                  TypeCode x_typecode = Type.GetTypeCode(DataTypeConverter.Scope2ToType(((ScopeViewControlXYChannel)this.parentChannel).XAcquisition.dataType));
                  TypeCode y_typecode = Type.GetTypeCode(DataTypeConverter.Scope2ToType(this.parentChannel.Acquisition.dataType));

                  // The graph is connected to the chart only when the axis is enabled and already
                  // belongs to a chart; otherwise an unconnected graph is created.
                  if (this.parentChannel.ParentAxis.Style.Enabled && this.parentChannel.ParentAxis.ChartAxis.ParentChart != null)
                  {
                     this.parentChannel.ChartChannel = this.parentChannel.ParentAxis.ChartAxis.ParentChart.AddGraph<ChartValue, ChartValue>(x_typecode, y_typecode, ((ScopeViewControlXYAxis)this.parentChannel.ParentAxis).DependentXAxis.ChartAxis, ((ScopeViewControlXYAxis)this.parentChannel.ParentAxis).ChartAxis);
                  }
                  else
                  {
                     this.parentChannel.ChartChannel = Graph<ChartValue, ChartValue>.GetUnconnectedInstance(x_typecode, y_typecode);
                  }
               }
               else
               {
                  // Without an X acquisition, both axes default to float.
                  this.parentChannel.ChartChannel = Graph<ChartValue, ChartValue>.GetUnconnectedInstance(Type.GetTypeCode(typeof(float)), Type.GetTypeCode(typeof(float)));
               }

               return;
            }

            // An existing graph is disposed before it is replaced by a new unconnected one.
            if (this.parentChannel.ChartChannel != null)
            {
               this.parentChannel.ChartChannel.Dispose();
            }

            // X values are Int64 times (the Time alias) and the Y type follows the data type; VOID
            // falls back to double and STRING_255 to Boolean.
            switch (this.dataType)
            {
               case Scope2DataType.REAL64:
                  this.parentChannel.ChartChannel = Graph<Time, System.Double>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.BIT:
                  this.parentChannel.ChartChannel = Graph<Time, System.Boolean>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.INT16:
                  this.parentChannel.ChartChannel = Graph<Time, System.Int16>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.INT32:
                  this.parentChannel.ChartChannel = Graph<Time, System.Int32>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.INT64:
                  this.parentChannel.ChartChannel = Graph<Time, System.Int64>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.INT8:
                  this.parentChannel.ChartChannel = Graph<Time, System.SByte>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.REAL32:
                  this.parentChannel.ChartChannel = Graph<Time, System.Single>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.VOID:
                  this.parentChannel.ChartChannel = Graph<Time, System.Double>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.UINT16:
                  this.parentChannel.ChartChannel = Graph<Time, System.UInt16>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.UINT32:
                  this.parentChannel.ChartChannel = Graph<Time, System.UInt32>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.UINT64:
                  this.parentChannel.ChartChannel = Graph<Time, System.UInt64>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.UINT8:
                  this.parentChannel.ChartChannel = Graph<Time, System.Byte>.GetUnconnectedInstance();
                  break;
               case Scope2DataType.STRING_255:
                  this.parentChannel.ChartChannel = Graph<Time, System.Boolean>.GetUnconnectedInstance();
                  break;
            }


            // Fusion charts also need min and max graphs. They are created only when one is
            // missing, so existing ones keep their settings.
            if (this.parentChannel.ParentAxis.ParentChart.ChartType == scopeDisplayModes.Fusion)
            {
               if (this.parentChannel.ChartChannelMin == null || this.parentChannel.ChartChannelMax == null)
               {
                  this.CreateMinMaxGraphs();
               }
            }

            #endregion // Create new chart channel

         }
      }

      /// <summary>
      /// Creates two double-valued line graphs that share one Pen, built from the main graph's
      /// color and the channel's line width, and shifts both by -0.5 on the X axis. It reads
      /// ChartChannel, so the main graph must exist first, as it does after the switch in NewGraph.
      /// </summary>
      private void CreateMinMaxGraphs()
      {
         this.parentChannel.ChartChannelMax = Graph<Time, double>.GetUnconnectedInstance();
         this.parentChannel.ChartChannelMin = Graph<Time, double>.GetUnconnectedInstance();
         this.parentChannel.ChartChannelMax.SeriesType = SeriesTypes.Line;
         Pen pen = new Pen(this.parentChannel.ChartChannel.Color, this.parentChannel.Style.LineWidth);
         this.parentChannel.ChartChannelMax.Pen = pen;
         this.parentChannel.ChartChannelMax.XOffset = -0.5;
         this.parentChannel.ChartChannelMin.SeriesType = SeriesTypes.Line;
         this.parentChannel.ChartChannelMin.Pen = pen;
         this.parentChannel.ChartChannelMin.XOffset = -0.5;
      }

      /// <summary>
      /// Element size from the data type: 1 for BIT, INT8, UINT8 and STRING_255, 2 for 16-bit, 4
      /// for 32-bit and REAL32, 8 for 64-bit and REAL64; any other type gives 0. A non-forced array
      /// longer than 1 reads every element at once, so an INT32 array of 10 gives 40, while a
      /// forced array keeps 4. The result goes through the VariableSize setter.
      /// </summary>
      private void SetVariableSize()
      {
         uint variableSize = 0;
         switch (this.dataType)
         {
            case Scope2DataType.BIT:
               variableSize = 1;
               break;
            case Scope2DataType.INT16:
               variableSize = 2;
               break;
            case Scope2DataType.INT32:
               variableSize = 4;
               break;
            case Scope2DataType.INT64:
               variableSize = 8;
               break;
            case Scope2DataType.INT8:
               variableSize = 1;
               break;
            case Scope2DataType.REAL32:
               variableSize = 4;
               break;
            case Scope2DataType.REAL64:
               variableSize = 8;
               break;
            case Scope2DataType.UINT16:
               variableSize = 2;
               break;
            case Scope2DataType.UINT32:
               variableSize = 4;
               break;
            case Scope2DataType.UINT64:
               variableSize = 8;
               break;
            case Scope2DataType.UINT8:
               variableSize = 1;
               break;
            case Scope2DataType.STRING_255:
               variableSize = 1;
               break;
         }

         if (this.isArray && !this.forceOversampling && this.arrayLength > 1)
         {
            variableSize = (uint)(variableSize * this.arrayLength);
         }

         this.VariableSize = variableSize;
      }

      /// <summary>
      /// True only when both index values are 0 and there is no symbol name and no OPC UA address
      /// or symbol; any one of these set makes the acquisition non-empty. Database, file and MQTT
      /// settings are not considered.
      /// </summary>
      public bool IsEmpty()
      {
         if ((this.indexGroup == 0) && (this.indexOffset == 0))
         {
            if ((this.symbolName == null || this.symbolName.Equals(""))
               && (this.opcUaAddress == null)
               && (this.opcUaSymbol == null)
               )
               return true;
         }
         return false;
      }

      /// <summary>
      /// Get Symbol information from client.
      /// </summary>
      public void RefreshSymbolInfo()
      {
         try
         {
            // Acts only when attached, the scope holds no recorded data, no configuration is
            // loading, the ADS pool is initialized and the source is TwinCAT; otherwise nothing
            // changes. Errors are caught below, traced and passed to the scope's error handler
            // rather than rethrown, so setters that call this method do not fail from it.
            if (this.parentChannel != null
                && !this.parentChannel.ParentAxis.ParentChart.ParentScope.Operating.ContainsData
                && !this.parentChannel.ParentAxis.ParentChart.ParentScope.IsLoadingConfig
                && AdsCommunicationPool.Instance.IsInitialized
                && (this.dataAccess.Source == DataAccessMode.SourceType.TwinCAT)
               )
            {
               // The client is looked up by net id and port, which is why a change to either one
               // reloads symbol info.
               AdsCommunicationPoolClient client = AdsCommunicationPool.Instance[this.amsNetId][this.TargetPort];
               int contextMask;
               // Symbol data is read only for symbol access with a non-empty name; index-based
               // channels go straight to the sample-time part.
               if (this.isSymbolBased && !String.IsNullOrEmpty(this.symbolName))
               {
                  SymbolAcquisitionInfo symbolInfo = client.GetSymbolInfo(this.symbolName);
                  if (symbolInfo != null)
                  {
                     #region datatype
                     // A UINT8 symbol whose type name is BOOLEAN is shown as BIT. Other types are
                     // converted, and a conversion to VOID leaves the current type unchanged.
                     if (symbolInfo.Datatype == AdsDatatypeId.ADST_UINT8
                         && symbolInfo.Type == "BOOLEAN")
                     {
                        this.DataType = Scope2DataType.BIT;
                     }
                     else
                     {
                        Scope2DataType dt = DataTypeConverter.AdsToScope2Datatype(symbolInfo.Datatype);
                        if (dt != Scope2DataType.VOID)
                        {
                           this.DataType = dt;
                        }
                     }
                     #endregion // datatype
                     // These assignments go through the setters, so each changed value raises its
                     // event and may start a nested RefreshSymbolInfo.
                     this.ContextMask = symbolInfo.ContextMask;
                     this.SymbolComment = symbolInfo.Comment;
                     this.IndexGroup = (uint)symbolInfo.IndexGroup;
                     this.IndexOffset = (uint)symbolInfo.IndexOffset;
                     this.IsArray = symbolInfo.IsArray;
                     // A scalar symbol cannot be force-oversampled.
                     if (!symbolInfo.IsArray)
                     {
                        this.ForceOversampling = false;
                     }
                     if (this.ArrayLength <= 0 || this.ArrayLength >= symbolInfo.ArrayLength)
                     {
                        this.ArrayLength = symbolInfo.ArrayLength;
                     }
                  }
               }
               // Out-of-range masks, including the default -1, fall back to context 0. The field
               // is written directly, so no ContextMaskChanged event fires.
               if (this.contextMask < 0 || this.contextMask >= client.Tasktimes.Count)
               {
                  this.contextMask = 0;
               }
               contextMask = this.contextMask;
               if (client.Tasktimes.Count > contextMask)
               {
                  // With oversampling, sampleTime is the task time divided by the count: 10000
                  // over 4 gives 2500. Without it, the task time is taken when the flag asks for
                  // it or when the stored time is lower, so the result is at least the task time.
                  // These writes bypass the SampleTime setter, its checks and its event.
                  if (this.oversample > 0)
                  {
                     this.sampleTime = client.Tasktimes[contextMask] / this.oversample;
                  }
                  else
                  {
                     if (this.useTaskSampletime || this.sampleTime < client.Tasktimes[contextMask])
                     {
                        this.sampleTime = client.Tasktimes[contextMask];
                     }
                  }
               }
               // Arrays are force-oversampled, except on Fusion charts, where forcing is switched
               // off.
               if (this.IsArray)
               {
                  if (this.ParentChannel.ParentAxis.ParentChart.ChartType == scopeDisplayModes.Fusion)
                  {
                     this.ForceOversampling = false;
                  }
                  else
                  {
                     this.ForceOversampling = true;
                  }
               }
            }
         }
         catch (Exception e)
         {
            ScopeControlModule.ScopeControlTrace.TraceError(new ScopeViewException("Error in RefreshSymbolInfo", e));
            // The error handler is reached only when the whole parent chain up to the chart is
            // present.
            if (this.parentChannel != null && this.parentChannel.ParentAxis != null && this.parentChannel.ParentAxis.ParentChart != null)
            {
               var ctrl = this.parentChannel.ParentAxis.ParentChart.ParentScope;
               if (ctrl != null) ctrl.Errorhandler(e, ErrorType.Error);
            }
         }
      }

      /// <summary>
      /// Task cycle time for the current context, read after a fresh RefreshSymbolInfo. That
      /// refresh may not run, so the mask is still checked for being non-negative. Returns 0 for
      /// non-TwinCAT sources, an uninitialized pool, or no matching context, and the SampleTime
      /// setter uses it as its lower bound.
      /// </summary>
      private uint TaskSampletime
      {
         get
         {
            if (this.dataAccess.Source == DataAccessMode.SourceType.TwinCAT)
            {
               if (AdsCommunicationPool.Instance.IsInitialized)
               {
                  this.RefreshSymbolInfo();
                  int contextMask = this.contextMask;
                  AdsCommunicationPoolClient client = AdsCommunicationPool.Instance[this.amsNetId][this.TargetPort];
                  if (contextMask >= 0 && client.Tasktimes.Count > contextMask)
                  {
                     return client.Tasktimes[contextMask];
                  }
               }
            }

            return 0;
         }
      }

      #region ICloneable Member
      /// <summary>
      /// Returns a deep copy of this acquisition.
      /// </summary>
      /// <returns></returns>
      public object Clone()
      {
         // We have to copy all properties of type Acquisition
         return new Acquisition(this);
      }
      #endregion // ICloneable Member
      public void GetDataFromCloudStorageProvider(ScopeViewControlChannel channel)
      {

      }


   }//public class Acquisition

}//namespace
