/*
 * Plots one sampled symbol against another: the inherited Acquisition supplies the Y values and
 * XAcquisition supplies the X values. Assigning an X source, directly or through the interface,
 * resolves its symbol through AdsCommunicationPool and applies attributes to the X acquisition,
 * the channel Style and its units. Once the Y acquisition has a parent channel, it also applies
 * comment settings and the style text, then rebuilds the graph. Connect and ReConnect register one
 * scope-client channel per side and tag both with this object; SetClientHandle and
 * AddXOverviewValues expect those channels and the X overview graph to exist already. The parsers
 * read key:value lists and set public properties by reflection, on the acquisition first and on
 * Style as fallback, and can register user units and transformations in the shared UnitDictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

using TwinCAT.Scope2;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;

using TwinCAT.Ads;
using MQTT = TwinCAT.IoT.MQTT;
using SeriesTypes = TwinCAT.Scope2.Charting.ChartingBase.SeriesTypes;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{   
   #region ScopeViewControlXYChannel
   /// <summary>
   /// Holds two acquisitions, the inherited Acquisition for Y and XAcquisition for X, each with its
   /// own overview graph and scope-client channel.
   /// </summary>
   [Serializable]
   public class ScopeViewControlXYChannel : ScopeViewControlChannel, IScopeXYChannel
   {       
      /// <summary>
      /// Overview graph for the X values; AddXOverviewValues casts it to Graph&lt;long,T&gt; with T
      /// matching the X data type, so it must be created with that element type.
      /// </summary>
      private IGraph                                  chartChannelXOverview;
      /// <summary>
      /// Scope-client channel carrying the X samples; it stays null until Connect or ReConnect
      /// runs, and SetClientHandle dereferences it without a check.
      /// </summary>
      internal ClientChannel                          XClientChannel;
      /// <summary>
      /// Backing field for XAcquisition; the property setter moves the DataTypeChanged subscription
      /// whenever the instance is replaced.
      /// </summary>
      private Acquisition                             xAcquisition;                                
      
      #region ScopeViewControlXYChannel
      /// <summary>
      /// Starts with a fresh X acquisition and subscribes to its data type changes. The field is
      /// set directly, so OnXAcquisitionChanged does not run here and no symbol lookup or attribute
      /// parsing happens until an X source is assigned.
      /// </summary>
      public ScopeViewControlXYChannel(ScopeViewControlYAxis parent) : base(parent)
      {
         xAcquisition = new Acquisition();	
         XAcquisition.DataTypeChanged += new EventHandler(XAcquisition_DataTypeChanged);
      }
      /// <summary>
      /// The assignment goes through the interface setter, which wraps the source in a new
      /// Acquisition and raises OnXAcquisitionChanged. The setter attaches the handler to the
      /// instance that results.
      /// </summary>
      internal ScopeViewControlXYChannel ( IScopeXYChannel ichannel) : base(ichannel)
      {
         ((IScopeXYChannel)this).XAcquisition = ichannel.XAcquisition;
         ((IScopeChannel)this).Style = ((IScopeChannel)ichannel).Style;
      }
      /// <summary>
      /// Any change of the X data type rebuilds the graph through the Y acquisition, the same final
      /// step OnXAcquisitionChanged takes after a new X source has been applied.
      /// </summary>
      private void XAcquisition_DataTypeChanged(object sender, EventArgs e)
      {
         Acquisition.NewGraph(true);
      }
      #endregion ScopeViewControlXYChannel
       
      #region Properties
      /// <summary>
      /// The setter compares with != on the interface type, which is a reference comparison, so
      /// assigning the same graph again raises no event.
      /// </summary>
      public IGraph ChartChannelXOverview
      {
         get
         {
            return chartChannelXOverview;
         }
         set
         {	
            if(chartChannelXOverview != value)
            {				
               this.chartChannelXOverview = value;
               OnChartChannelXOverviewChanged();
            }
         }
      }
      #endregion Properties
         
      #region Events
      /// <summary>
      /// Raised by OnChartChannelXOverviewChanged after a different X overview graph has been
      /// stored.
      /// </summary>
      public event EventHandler ChartChannelXOverviewChanged = null;
      /// <summary>
      /// Raises ChartChannelXOverviewChanged with empty arguments if any handler is attached; an
      /// override that skips the base call suppresses the event.
      /// </summary>
      protected internal virtual void OnChartChannelXOverviewChanged()
      {
         if(ChartChannelXOverviewChanged != null)
         {
            ChartChannelXOverviewChanged(this, EventArgs.Empty);
         }
      }
      #endregion
                  
      #region PropertyDefinitions_X_Axis
      /// <summary>
      /// The data acquisition for the x-axis.
      /// <see cref="Acquisition"/>
      /// <seealso cref="Acquisition"/>
      /// <seealso cref="Acquisition"/>
      /// </summary>
      public  Acquisition XAcquisition
      { 
         get
         {
            return xAcquisition;
         }
         set
         {
            // Setting the same instance again does nothing. Otherwise the handler is removed from
            // the old acquisition before the new one is stored, so a replaced acquisition no
            // longer triggers NewGraph; removal with a new delegate works because delegates to the
            // same method on the same target compare equal.
            if(xAcquisition != value)
            {										
               if(xAcquisition != null)
               {
                  xAcquisition.DataTypeChanged -= new EventHandler(XAcquisition_DataTypeChanged);
               }
               xAcquisition = value;
               if(xAcquisition != null)
               {
                  xAcquisition.DataTypeChanged += new EventHandler(XAcquisition_DataTypeChanged);
               }
               // Also runs when null was assigned; in that case only the XAcquisitionChanged event
               // fires.
               OnXAcquisitionChanged();
            }
         }
      }
      #endregion PropertyDefinitions_X_Axis      
   
      #region Events_X_Graph
      /// <summary>
      /// Raised at the end of OnXAcquisitionChanged, after the X acquisition, Style and units have
      /// been updated.
      /// </summary>
      public event EventHandler XAcquisitionChanged = null;
      /// <summary>
      /// Applies the new X source to the channel, then notifies listeners whether or not the setup
      /// ran.
      /// </summary>
      protected internal virtual void OnXAcquisitionChanged()
      {
         if(xAcquisition != null)
         {                           
            // The symbol is resolved through the communication pool by the X acquisition's
            // AmsNetId, then TargetPort, then SymbolName; a null result is accepted by
            // TryParseAttributes and simply applies nothing.
            SymbolAcquisitionInfo symbol = AdsCommunicationPool.Instance[xAcquisition.AmsNetId][xAcquisition.TargetPort].GetSymbolInfo(xAcquisition.SymbolName);
            // This first pass runs even when the Y acquisition has no parent channel yet, so
            // attributes reach the X acquisition and Style early.
            TryParseAttributes(symbol, true);
            // The rest of the setup, including NewGraph, runs only once the Y acquisition is
            // attached to a channel. Acquisition itself is dereferenced here, so it must not be
            // null.
            if(Acquisition.ParentChannel != null)
            {
               xAcquisition.ParentChannel = this;
               // Replaces the X resulting unit with the acquisition's raw unit, which discards any
               // unit that the first attribute pass set.
               this.Style.XResultingUnit = xAcquisition.RawUnit;
               // Second pass, so baseunit, userunit and unittransformation attributes are applied
               // again on top of the raw unit just assigned.
               TryParseAttributes(symbol, true);
               // Comment settings are applied after the attributes and can override them, and the
               // ChannelStyleProperties text comes last, so it wins for the same key.
               // TryParseComment swallows its errors, but TryParseChannelStyleProperties does not,
               // so a rejected value ends this method before NewGraph and the event.
               TryParseComment(true);
               TryParseChannelStyleProperties(xAcquisition.ChannelStyleProperties, true);

               // The graph is rebuilt only after every property has been set, so it is built from
               // the final X settings.
               Acquisition.NewGraph(true);
            }
         }
         if(XAcquisitionChanged!= null)
         {
            XAcquisitionChanged(this, EventArgs.Empty);
         }               
      }
      #endregion Events_X_Graph

      #region ScopeViewControlChannel Members
      #region Methods
      /// <summary>
      /// Registers two scope-client channels under the same Name, first for the Y acquisition and
      /// then for the X acquisition, and tags both with this channel so either can be traced back
      /// to it. The last argument is -1 where ReConnect passes the stored FileHandle.
      /// </summary>
      internal override void Connect(bool forcelocal)
      {
         // A true forcelocal sets UseLocalServer and swaps the target for AmsNetId.Local. A false
         // one leaves the stored UseLocalServer as it is, so a value set by an earlier forced call
         // stays in effect.
         if(forcelocal)
         {
            this.Acquisition.UseLocalServer = forcelocal;
         }
         uint sampleTime = this.Acquisition.SampleTime;         
         // If this AddChannel call throws, the X client channel is not created and XClientChannel
         // keeps its previous value.
         ScopeClientChannel = ParentAxis.ParentChart.ParentScope.ScopeClient.AddChannel(Name, (forcelocal ? AmsNetId.Local : this.Acquisition.AmsNetId), this.Acquisition.UseLocalServer, this.Acquisition.Description, sampleTime, -1);         
         ScopeClientChannel.Tag = this;
         if(forcelocal)
         {
            this.XAcquisition.UseLocalServer = forcelocal;
         }
         // The X side reads its own sample time, so the two client channels can be registered with
         // different rates.
         sampleTime = this.XAcquisition.SampleTime;
         XClientChannel = ParentAxis.ParentChart.ParentScope.ScopeClient.AddChannel(Name, (forcelocal ? AmsNetId.Local : XAcquisition.AmsNetId), this.XAcquisition.UseLocalServer, this.XAcquisition.Description, sampleTime, -1);
         XClientChannel.Tag = this;
      }
      /// <summary>
      /// Same sequence as Connect, except that each AddChannel call gets the acquisition's stored
      /// FileHandle instead of -1.
      /// </summary>
      internal override void ReConnect(bool forcelocal)
      {
         try
         {
            if(forcelocal)
            {
               this.Acquisition.UseLocalServer = forcelocal;
            }
            uint sampleTime = this.Acquisition.SampleTime;
            ScopeClientChannel = ParentAxis.ParentChart.ParentScope.ScopeClient.AddChannel(Name, (forcelocal ? AmsNetId.Local : this.Acquisition.AmsNetId), this.Acquisition.UseLocalServer, this.Acquisition.Description, sampleTime, this.Acquisition.FileHandle);
            ScopeClientChannel.Tag = this;
            if(forcelocal)
            {
               this.XAcquisition.UseLocalServer = forcelocal;
            }
            sampleTime = this.XAcquisition.SampleTime;
            XClientChannel = ParentAxis.ParentChart.ParentScope.ScopeClient.AddChannel(Name, (forcelocal ? AmsNetId.Local : XAcquisition.AmsNetId), this.XAcquisition.UseLocalServer, this.XAcquisition.Description, sampleTime, this.XAcquisition.FileHandle);
            XClientChannel.Tag = this;
         }
         catch (ScopeClientException exc)
         {
            // A ScopeClientException from either AddChannel call is rethrown to the caller; other
            // exceptions pass through uncaught.
            throw exc;
         }
      }
      /// <summary>
      /// Lets the base class handle the Y side, then copies the X acquisition's FileHandle onto the
      /// X client channel; Connect or ReConnect must have created XClientChannel first.
      /// </summary>
      internal override void SetClientHandle()
      {
         base.SetClientHandle ();
         this.XClientChannel.FileHandle = this.XAcquisition.FileHandle;
      }
      /// <summary>
      /// Marks the main graph and both overview graphs as highlighted. ChartChannel is used without
      /// a null check, while each overview graph is skipped when it is null.
      /// </summary>
      internal override void Highlight()
      {
         ChartChannel.Highlighted = true;
         if(ChartChannelOverview != null)
         {
            ChartChannelOverview.Highlighted = true;
         }
         if(ChartChannelXOverview != null)
         {
            ChartChannelXOverview.Highlighted = true;
         }
         // Refresh new Highligth-State ;-)
         SeriesTypes type = ChartChannel.SeriesType;
         // The saved series type is switched to InteractionShape and then restored, so SeriesType
         // is assigned twice with different values and ends where it started.
         ChartChannel.SeriesType = SeriesTypes.InteractionShape;
         ChartChannel.SeriesType = type;
      }
      /// <summary>
      /// Highlights the main graph, plus only the overview graph of the side whose acquisition is
      /// the same reference as selected. If selected is neither acquisition, only ChartChannel is
      /// highlighted; the Y side is checked first.
      /// </summary>
      internal void Highlight(Acquisition selected)
      {
         ChartChannel.Highlighted = true;
         if(this.Acquisition == selected)
         {
            if(ChartChannelOverview != null)
            {
               ChartChannelOverview.Highlighted = true;
            }
         }
         else if(XAcquisition == selected)
         {
            if(ChartChannelXOverview != null)
            {
               ChartChannelXOverview.Highlighted = true;
            }
         }
         // Refresh new Highligth-State ;-)
         SeriesTypes type = ChartChannel.SeriesType;
         // Same SeriesType round trip as in Highlight(), restoring the saved type.
         ChartChannel.SeriesType = SeriesTypes.InteractionShape;
         ChartChannel.SeriesType = type;
      }
      #endregion Methods

      #region Properties
      /// <summary>
      /// Interface view of the X acquisition. The setter wraps value in a new Acquisition before
      /// storing it through XAcquisition, so the channel keeps its own instance rather than the
      /// caller's object.
      /// </summary>
      IScopeChannelAcquisition IScopeXYChannel.XAcquisition
      {
         get
         {
            return XAcquisition;
         }
         set
         {
            XAcquisition = new Acquisition(value);
         }
      }
      #endregion Properties
      #endregion ScopeViewControlChannel Members

      /// <summary>
      /// Reads settings from a "~tcscope(...)" block in a symbol comment, from the X acquisition
      /// when x is true and from the Y one otherwise. Entries are separated by ';' and written as
      /// key:value, and each key names a public property set by reflection. Unlike the attribute
      /// parsers, it adds no X prefix and converts with the current culture instead of en-US.
      /// </summary>
      public void TryParseComment(bool x)
      {
         try
         {
            // The guard checks the Y acquisition even when x is true; a null X acquisition or
            // comment throws inside the try and is ignored by the outer catch.
            if(this.Acquisition != null)
            {
               string text = "";
               if(x)
               {
                  // The whole comment is lower-cased, so the "~tcscope" match is case-insensitive
                  // and every key and value is lower case; IgnoreCase in GetProperty is what lets
                  // such keys still find properties.
                  text = XAcquisition.SymbolComment.ToLower();
               }
               else
               {
                  text = this.Acquisition.SymbolComment.ToLower();
               }
               if(!string.IsNullOrEmpty(text))
               {
                  if(text.Contains(@"~tcscope"))
                  {
                     // The text GetSubstringByString returns for the "~tcscope(" and ")"
                     // delimiters is split at ';', so "a:1;b:2" inside the block gives the entries
                     // "a:1" and "b:2".
                     string[] attributes = GetSubstringByString("~tcscope(", ")", text).Split(';');
                     foreach(string attrib in attributes)
                     {
                        try
                        {
                           string[] attr = attrib.Split(':');
                           // Entries without ':' are skipped, and anything after a second ':' is
                           // dropped, so "a:b:c" sets a to "b".
                           if(attr.Length >= 2)
                           {
                              // Spaces are removed from key and value, so " scale factor : 2 "
                              // becomes key "scalefactor" and value "2".
                              string key = attr[0].Replace(" ", "");
                              string value = attr[1].Replace(" ", "");
                              PropertyInfo pInfo = null;
                              if(x)
                              {
                                 pInfo = XAcquisition.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance);
                              }
                              else
                              {
                                 pInfo = this.Acquisition.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance);
                              }
                              // A property that is missing or read-only on the acquisition is
                              // looked up again on Style under the same key.
                              if ((null != pInfo) && pInfo.CanWrite)
                              {
                                 // The converter for the property type parses the lower-cased
                                 // value; if it or SetValue throws, only this entry is skipped
                                 // because of the inner catch.
                                 object propertyValue = TypeDescriptor.GetConverter(pInfo.PropertyType).ConvertFromString(value.Replace(" ", "").ToLower());
                                 if(x)
                                 {
                                    pInfo.SetValue(XAcquisition, propertyValue, null);
                                 }
                                 else
                                 {
                                    pInfo.SetValue(this.Acquisition, propertyValue, null);
                                 }
                              }
                              else
                              {
                                 pInfo = Style.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance);
                                 if ((null != pInfo) )
                                 {
                                    if(pInfo.CanWrite)
                                    {
                                       object propertyValue = TypeDescriptor.GetConverter(pInfo.PropertyType).ConvertFromString(value.Replace(" ", "").ToLower());
                                       pInfo.SetValue(Style, propertyValue, null);
                                    }
                                 }
                              }
                           }
                        }
                        catch
                        {
                        }
                     }
                  }
               }
            }
         }
         catch
         {
         }
      }

      #region XOverview
      /// <summary>
      /// Appends X samples to the X overview graph, converting the boxed values to the CLR type
      /// that matches the X data type; array symbols are skipped unless ForceOversampling is set.
      /// Each value is unboxed with a direct cast, so it must be boxed as exactly that type, for
      /// example Int16 for INT16 and not Int32, or InvalidCastException follows. A graph of another
      /// element type makes the as-cast null and AddRange throw.
      /// </summary>
      internal void AddXOverviewValues(List<long> times, List<object> values)
      {
         if(!xAcquisition.IsArray || xAcquisition.ForceOversampling)
         {
            Scope2DataType type_idx = this.xAcquisition.DataType;
            switch (type_idx) 
            {
               #region BOOLEAN
               // BIT_ARRAY_8 and BIT are both plotted as bool values.
               case Scope2DataType.BIT_ARRAY_8:
                  List<bool> bools= values.ConvertAll<bool>(delegate(object v){return (bool)v;});                           
                  (this.ChartChannelXOverview as Graph<long,bool>).AddRange(times, bools, null);                                                         
                  break;
               #endregion BOOLEAN

               #region BIT
               case Scope2DataType.BIT:
                  List<bool> bits = values.ConvertAll<bool>(delegate(object v){return (bool)v;});                           
                  (this.ChartChannelXOverview as Graph<long,bool>).AddRange(times, bits, null);                                                         
                  break;
               #endregion BIT

               #region INT16
               case Scope2DataType.INT16:                          
                  List<Int16> int16= values.ConvertAll<Int16>(delegate(object v){return (Int16)v;});                           
                  (this.ChartChannelXOverview as Graph<long,Int16>).AddRange(times, int16, null);                                                         
                  break;
               #endregion INT16

               #region INT32
               case Scope2DataType.INT32:                                                      
                  List<Int32> int32= values.ConvertAll<Int32>(delegate(object v){return (Int32)v;});                           
                  (this.ChartChannelXOverview as Graph<long,Int32>).AddRange(times, int32, null);  
                  break;
               #endregion INT32

               #region INT64
               case Scope2DataType.INT64:
                  List<Int64> int64= values.ConvertAll<Int64>(delegate(object v){return (Int64)v;});                           
                  (this.ChartChannelXOverview as Graph<long,Int64>).AddRange(times, int64, null);
                  break;
               #endregion INT64

               #region INT8
               case Scope2DataType.INT8:                          
                  List<SByte> int8= values.ConvertAll<SByte>(delegate(object v){return (SByte)v;});                           
                  (this.ChartChannelXOverview as Graph<long,sbyte>).AddRange(times, int8, null);                                                         
                  break;
               #endregion INT8

               #region REAL
               case Scope2DataType.REAL32:
                  List<Single> floats= values.ConvertAll<Single>(delegate(object v){return (Single)v;});                           
                  (this.ChartChannelXOverview as Graph<long,Single>).AddRange(times, floats, null);  
                  break;
               #endregion REAL

               #region DOUBLE
               case Scope2DataType.REAL64:
                  List<Double> doubles= values.ConvertAll<Double>(delegate(object v){return (Double)v;});                           
                  (this.ChartChannelXOverview as Graph<long,Double>).AddRange(times, doubles, null);
                  break;
               #endregion DOUBLE

               #region UINT16
               case Scope2DataType.UINT16:
                  List<UInt16> uint16= values.ConvertAll<UInt16>(delegate(object v){return (UInt16)v;});                           
                  (this.ChartChannelXOverview as Graph<long,UInt16>).AddRange(times, uint16, null);
                  break;
               #endregion UINT16

               #region UINT32
               case Scope2DataType.UINT32:
                  List<UInt32> uint32= values.ConvertAll<UInt32>(delegate(object v){return (UInt32)v;});                           
                  (this.ChartChannelXOverview as Graph<long,UInt32>).AddRange(times, uint32, null);
                  break;
               #endregion UINT32

               #region UINT64
               case Scope2DataType.UINT64:
                  List<UInt64> uint64= values.ConvertAll<UInt64>(delegate(object v){return (UInt64)v;});                           
                  (this.ChartChannelXOverview as Graph<long,UInt64>).AddRange(times, uint64, null);
                  break;
               #endregion UINT64

               #region UINT8
               case Scope2DataType.UINT8:
                  List<Byte> uint8= values.ConvertAll<Byte>(delegate(object v){return (Byte)v;});                           
                  (this.ChartChannelXOverview as Graph<long,Byte>).AddRange(times, uint8, null);
                  break;
               #endregion UINT8

               // Any other data type adds nothing, so its samples are dropped without notice.
               default:
                  // nothing to do here
                  break;
            }
         }
      }
      #endregion XOverview

      #region AttributeParsing
      /// <summary>
      /// Feeds every attribute of the symbol's data type and then of the symbol itself to
      /// ReadAttribute, so when both set the same thing the symbol's own value is applied last and
      /// stays. A null symbol or null list applies nothing.
      /// </summary>
      public void TryParseAttributes(SymbolAcquisitionInfo symbol, bool isX)
      {
         try
         {
            if(symbol != null)
            {
               if (symbol.DataTypeAttributes != null)
               {	
                  foreach(SymbolAttribute attr in symbol.DataTypeAttributes)
                  {
                     ReadAttribute(attr, isX);
                  }
               }
               if (symbol.Attributes != null)
               {	
                  foreach(SymbolAttribute attr2 in symbol.Attributes)
                  {
                     ReadAttribute(attr2, isX);
                  }
               }
            }
         }
         catch (Exception exc)
         {
            // Any failure, including a value rejected by a type converter in ReadAttribute, is
            // wrapped with the original as InnerException; attributes read before the failure
            // remain applied.
            throw new Exception("Attributes cannot be read", exc);
         }
      }
      /// <summary>
      /// Applies a style text of key:value pairs separated by any of '&lt;', '&gt;', ',', ';' or
      /// '&amp;', with empty parts dropped, so "&lt;ScaleFactor:2;Offset:1&gt;" yields two pairs.
      /// There is no try/catch, so a value the converter rejects propagates and leaves the earlier
      /// pairs applied.
      /// </summary>
      public void TryParseChannelStyleProperties(string attributeText, bool isX)
      {         
         if(!string.IsNullOrEmpty(attributeText))
         {  
            string[] properties = attributeText.Split(new char[] {'<', '>', ',', ';', '&'}, StringSplitOptions.RemoveEmptyEntries);
            foreach(string property in properties)
            {
               string[] prop_val = property.Split(':');
               if(prop_val.Length >= 2)
               {
                  string key = prop_val[0].Replace(" ", "");
                  if(isX)
                  {
                     // On the X side, scalefactor, offset and bitmask are redirected to X-prefixed
                     // properties, so "ScaleFactor" becomes "XScaleFactor" and is matched
                     // case-insensitively on XAcquisition; other keys are used as written.
                     if(key.ToLower().Equals("scalefactor") || key.ToLower().Equals("offset") || key.ToLower().Equals("bitmask"))
                     {
                        key = "X" + prop_val[0].Replace(" ", "");
                     }
                  }
                  string value = prop_val[1].Replace(" ", "");
                  PropertyInfo pInfo = null;
                  if(isX)
                  {
                     pInfo = XAcquisition.GetType().GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                  }
                  else
                  {
                     pInfo = this.Acquisition.GetType().GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                  }
                     
                  // A missing or read-only acquisition property falls back to Style.
                  if ((null != pInfo) && pInfo.CanWrite)
                  {
                     // The value is lower-cased and parsed with the en-US culture, so "1.5" reads
                     // as one and a half whatever the machine's culture is.
                     object propertyValue = TypeDescriptor.GetConverter(pInfo.PropertyType).ConvertFromString(null, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), value.Replace(" ", "").ToLower());
                     if(isX)
                     {
                        pInfo.SetValue(XAcquisition, propertyValue, null);
                     }
                     else
                     {
                        pInfo.SetValue(this.Acquisition, propertyValue, null);
                     }
                  }
                  else
                  {
                     // Both branches below set the same Style property, so X and Y share one style
                     // target in this fallback.
                     pInfo = Style.GetType().GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                     if ((null != pInfo) )
                     {
                        if(pInfo.CanWrite)
                        {
                           object propertyValue = TypeDescriptor.GetConverter(pInfo.PropertyType).ConvertFromString(null, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), value.Replace(" ", "").ToLower());
                           if(isX)
                           {
                              pInfo.SetValue(Style, propertyValue, null);
                           }
                           else
                           {
                              pInfo.SetValue(Style, propertyValue, null);
                           }
                        }
                     }
                  }
               }
            }
         }
      }
      /// <summary>
      /// Applies one symbol attribute, matched by name case-insensitively. "tcscope" sets
      /// properties from key:value pairs, while "baseunit", "userunit" and "unittransformation"
      /// build unit objects for the X or Y resulting unit of Style; other names are ignored.
      /// </summary>
      private void ReadAttribute(SymbolAttribute attribute, bool isX)
      {    
         if(attribute.Name.ToLower().Equals("tcscope"))
         {
            string attributeText = attribute.Value;             
            if(!string.IsNullOrEmpty(attributeText))
            {  
               // Only '<', '>' and ',' separate entries here, unlike the style text parser, which
               // also splits on ';' and '&'.
               string[] properties = attributeText.Split(new char[] {'<', '>', ','}, StringSplitOptions.RemoveEmptyEntries);
               foreach(string property in properties)
               {
                  string[] prop_val = property.Split(':');
                  if(prop_val.Length >= 2)
                  {
                     string key = prop_val[0].Replace(" ", "");
                     if(isX)
                     {
                        if(key.ToLower().Equals("scalefactor") || key.ToLower().Equals("offset") || key.ToLower().Equals("bitmask"))
                        {
                           key = "X" + prop_val[0].Replace(" ", "");
                        }
                     }
                     string value = prop_val[1].Replace(" ", "");
                     PropertyInfo pInfo = null;
                     if(isX)
                     {
                        pInfo = XAcquisition.GetType().GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                     }
                     else
                     {
                        pInfo = this.Acquisition.GetType().GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                     }
                     
                     // Unlike the other parsers, a property that exists on the acquisition but is
                     // read-only is skipped and not retried on Style; only a missing property
                     // falls back.
                     if ((null != pInfo))
                     {
                        if(pInfo.CanWrite)
                        {
                           // Converter errors are not caught here; TryParseAttributes wraps them.
                           object propertyValue = TypeDescriptor.GetConverter(pInfo.PropertyType).ConvertFromString(null, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), value.Replace(" ", "").ToLower());
                           if(isX)
                           {
                              pInfo.SetValue(XAcquisition, propertyValue, null);
                           }
                           else
                           {
                              pInfo.SetValue(this.Acquisition, propertyValue, null);
                           }
                        }
                     }
                     else
                     {
                        pInfo = Style.GetType().GetProperty(key, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                        if ((null != pInfo) )
                        {
                           if(pInfo.CanWrite)
                           {
                              object propertyValue = TypeDescriptor.GetConverter(pInfo.PropertyType).ConvertFromString(null, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), value.Replace(" ", "").ToLower());
                              if(isX)
                              {
                                 pInfo.SetValue(Style, propertyValue, null);
                              }
                              else
                              {
                                 pInfo.SetValue(Style, propertyValue, null);
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         else if(attribute.Name.ToLower().Equals("baseunit"))
         {            
            // Defaults used when a field is missing or cannot be parsed: base UnitOfOne, no
            // prefix, scale 1, offset 0.
            eUnitBase baseunit = eUnitBase.UnitOfOne;
            eUnitPrefix prefix = eUnitPrefix.none;
            double scale = 1.0;
            double offset = 0.0;
            System.Globalization.CultureInfo invar = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            string attributeText = attribute.Value;             
            if(!string.IsNullOrEmpty(attributeText))
            {
               // Fields are base unit, scale, offset and prefix, at most four; because of the
               // count limit, any further commas stay inside the fourth field.
               string[] attributes = attributeText.Split(new char[] {'<', '>', ','}, 4, StringSplitOptions.RemoveEmptyEntries);
               for (int i = 0; i < attributes.Length; i++)
               {
                  // Removes spaces and any brackets left inside a field, so " 2.5 " parses as 2.5.
                  attributes[i] = attributes[i].Replace(" ", "");
                  attributes[i] = attributes[i].Replace("<", "");
                  attributes[i] = attributes[i].Replace(">", "");
               }
               if (attributes.Length >= 1)
               {
                  int val = (int)baseunit;
                  // A field may be an integer, which is cast straight to the enum without a range
                  // check, or an enum name; anything else falls back to the default.
                  if (Int32.TryParse(attributes[0], out val))
                  {
                     baseunit = (eUnitBase)val;
                  }
                  else if (!Enum.TryParse(attributes[0], out baseunit))
                  {
                     baseunit = eUnitBase.UnitOfOne;
                  }
               }
               if (attributes.Length >= 2)
               {
                  // Scale and offset are parsed with NumberStyles.Float in en-US, so exponents
                  // such as "1e-3" are accepted.
                  if (!Double.TryParse(attributes[1], System.Globalization.NumberStyles.Float, invar, out scale))
                  {
                     scale = 1.0;
                  }
               }
               if (attributes.Length >= 3)
               {
                  if (!Double.TryParse(attributes[2], System.Globalization.NumberStyles.Float, invar, out offset))
                  {
                     offset = 0.0;
                  }
               }
               if (attributes.Length >= 4)
               {
                  int val = (int)prefix;
                  if (Int32.TryParse(attributes[3], out val))
                  {
                     prefix = (eUnitPrefix)val;
                  }
                  else if (!Enum.TryParse(attributes[3], out prefix))
                  {
                     prefix = eUnitPrefix.none;
                  }
               }
               // Only the Unit of the chosen resulting unit is replaced; its user unit and
               // transformation are not touched here.
               if(isX)
               {
                  Style.XResultingUnit.Unit = new Unit(baseunit, prefix, scale, offset);
               }
               else
               {
                  Style.ResultingUnit.Unit = new Unit(baseunit, prefix, scale, offset);
               }
            }
         }  
         else if(attribute.Name.ToLower().Equals("userunit"))
         {
            // User-unit fields in order are base unit, long notation, short notation, scale,
            // prefix and offset; at most seven parts are split, and the seventh is not used.
            eUnitBase baseunit = eUnitBase.UnitOfOne;
            string notation = "";
            string short_notation = "";            
            double scale = 1.0;
            eUnitPrefix prefix = eUnitPrefix.none;
            double offset = 0.0;            
            System.Globalization.CultureInfo invar = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");                  
            string attributeText = attribute.Value;             
            if(!string.IsNullOrEmpty(attributeText))
            {
               string[] attributes = attributeText.Split(new char[] {'<', '>', ','}, 7, StringSplitOptions.RemoveEmptyEntries);
               for (int i = 0; i < attributes.Length; i++)
               {
                  // Because every space is removed, neither notation can contain a space.
                  attributes[i] = attributes[i].Replace(" ", "");
                  attributes[i] = attributes[i].Replace("<", "");
                  attributes[i] = attributes[i].Replace(">", "");
               }
               if (attributes.Length >= 1)
               {
                  int val = (int)baseunit;
                  if (Int32.TryParse(attributes[0], out val))
                  {
                     baseunit = (eUnitBase)val;
                  }
                  else if (!Enum.TryParse(attributes[0], out baseunit))
                  {
                     baseunit = eUnitBase.UnitOfOne;
                  }
               }
               if (attributes.Length >= 2)
               {
                  notation = attributes[1];
               }
               if (attributes.Length >= 3)
               {
                  short_notation = attributes[2];
               }
               if (attributes.Length >= 4)
               {
                  if (!Double.TryParse(attributes[3], System.Globalization.NumberStyles.Float, invar, out scale))
                  {
                     scale = 1.0;
                  }
               }
               if (attributes.Length >= 5)
               {
                  int val = (int)prefix;
                  if (Int32.TryParse(attributes[4], out val))
                  {
                     prefix = (eUnitPrefix)val;
                  }
                  else if (!Enum.TryParse(attributes[4], out prefix))
                  {
                     prefix = eUnitPrefix.none;
                  }
               }
               if (attributes.Length >= 6)
               {
                  if (!Double.TryParse(attributes[5], System.Globalization.NumberStyles.Float, invar, out offset))
                  {
                     offset = 1.0;
                  }
               }
               if (isX)
               {
                  // The unit is reset to the plain base unit only if neither the current
                  // transformation's target nor the current base unit equals the user unit's base,
                  // so a user unit reachable through the transformation keeps the existing unit.
                  if (!Style.XResultingUnit.Transformation.TargetUnit.Equals(baseunit))
                  {
                     // If there is not reachable userunit by pre
                     // and if the base units are not the same
                     // reset it now 
                     if (!Style.XResultingUnit.Unit.BaseUnit.Equals(baseunit))
                     {
                        Style.XResultingUnit.Unit = new Unit(baseunit, eUnitPrefix.none, 1.0, 0.0);
                     }
                  }
                  // The stored scale folds the prefix in as a power of ten of its numeric value:
                  // scale 2 with a prefix whose value is 3 gives 2 * 10^3 = 2000, and with -3
                  // gives 0.002.
                  Style.XResultingUnit.UserUnit = new DerivedUnit(baseunit, prefix, scale * Math.Pow(10, (double)prefix), offset, notation, short_notation);
                  // The user unit is added to the shared UnitDictionary list for its base unit
                  // only when no equal entry is there, so parsing the same attribute again does
                  // not grow the list.
                  if (!UnitDictionary.Instance.UserDict[Style.XResultingUnit.UserUnit.BaseUnit].Contains(Style.XResultingUnit.UserUnit))
                  {
                     UnitDictionary.Instance.UserDict[Style.XResultingUnit.UserUnit.BaseUnit].Add(Style.XResultingUnit.UserUnit);
                  }
               }
               else
               {
                  if (!Style.ResultingUnit.Transformation.TargetUnit.Equals(baseunit))
                  {
                     // If there is not reachable userunit by pre
                     // and if the base units are not the same
                     // reset it now 
                     if (!Style.ResultingUnit.Unit.BaseUnit.Equals(baseunit))
                     {
                        Style.ResultingUnit.Unit = new Unit(baseunit, eUnitPrefix.none, 1.0, 0.0);
                     }
                  }
                  // Same steps as the X branch, applied to ResultingUnit.
                  Style.ResultingUnit.UserUnit = new DerivedUnit(baseunit, prefix, scale * Math.Pow(10, (double)prefix), offset, notation, short_notation);
                  if (!UnitDictionary.Instance.UserDict[Style.ResultingUnit.UserUnit.BaseUnit].Contains(Style.ResultingUnit.UserUnit))
                  {
                     UnitDictionary.Instance.UserDict[Style.ResultingUnit.UserUnit.BaseUnit].Add(Style.ResultingUnit.UserUnit);
                  }
               }
            }
         }
         else if(attribute.Name.ToLower().Equals("unittransformation"))
         {
            // Transformation fields in order are source base unit, target base unit, factor and
            // notation; at most five parts are split, and the fifth is not used.
            eUnitBase basesource = eUnitBase.UnitOfOne;
            eUnitBase basetarget = eUnitBase.UnitOfOne;
            double factor = 1.0;
            string notation = "";
            System.Globalization.CultureInfo invar = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            string attributeText = attribute.Value;             
            if(!string.IsNullOrEmpty(attributeText))
            {
               string[] attributes = attributeText.Split(new char[] {'<', '>', ','}, 5, StringSplitOptions.RemoveEmptyEntries);

               for (int i = 0; i < attributes.Length; i++)
               {
                  attributes[i] = attributes[i].Replace(" ", "");
                  attributes[i] = attributes[i].Replace("<", "");
                  attributes[i] = attributes[i].Replace(">", "");
               }
               if (attributes.Length >= 1)
               {
                  int val = (int)basesource;
                  if (Int32.TryParse(attributes[0], out val))
                  {
                     basesource = (eUnitBase)val;
                  }
                  else if (!Enum.TryParse(attributes[0], out basesource))
                  {
                     basesource = eUnitBase.UnitOfOne;
                  }
               }
               if (attributes.Length >= 2)
               {
                  int val = (int)basetarget;
                  if (Int32.TryParse(attributes[1], out val))
                  {
                     basetarget = (eUnitBase)val;
                  }
                  else if (!Enum.TryParse(attributes[1], out basetarget))
                  {
                     basetarget = eUnitBase.UnitOfOne;
                  }
               }
               if (attributes.Length >= 3)
               {
                  if (!Double.TryParse(attributes[2], System.Globalization.NumberStyles.Float, invar, out factor))
                  {
                     factor = 1.0;
                  }
               }
               // A notation is generated only when a fourth field exists but is empty after spaces
               // are removed. For example, "x,y,2, " has unparsable units that fall back to
               // UnitOfOne, giving "UnitOfOne->UnitOfOne"; with only three fields the notation
               // stays empty.
               if (attributes.Length >= 4)
               {
                  notation = attributes[3];

                  if (string.IsNullOrEmpty(notation))
                     notation = string.Format("{0}->{1}", basesource, basetarget);
               }

               if (isX)
               {
                  // The base unit is reset to the transformation's source, with no prefix, scale 1
                  // and offset 0, only when it differs; a matching base unit keeps its prefix,
                  // scale and offset.
                  if (!Style.XResultingUnit.Unit.BaseUnit.Equals(basesource))
                  {
                     // Base unit reset
                     Style.XResultingUnit.Unit = new Unit(basesource, eUnitPrefix.none, 1.0, 0.0);
                  }
                  Style.XResultingUnit.Transformation = new UnitTransformation(basesource, basetarget, factor, notation);
                  // Registered in the shared TransDict under its source base unit only when the
                  // list holds no equal entry, so repeated parsing adds no duplicates.
                  if (!UnitDictionary.Instance.TransDict[Style.XResultingUnit.Transformation.BaseUnit].Contains(Style.XResultingUnit.Transformation))
                  {
                     UnitDictionary.Instance.TransDict[Style.XResultingUnit.Transformation.BaseUnit].Add(Style.XResultingUnit.Transformation);
                  }
               }
               else
               {
                  if (!Style.ResultingUnit.Unit.BaseUnit.Equals(basesource))
                  {
                     // Base unit reset
                     Style.ResultingUnit.Unit = new Unit(basesource, eUnitPrefix.none, 1.0, 0.0);
                  }
                  // Same steps as the X branch, applied to ResultingUnit.
                  Style.ResultingUnit.Transformation = new UnitTransformation(basesource, basetarget, factor, notation);
                  if (!UnitDictionary.Instance.TransDict[Style.ResultingUnit.Transformation.BaseUnit].Contains(Style.ResultingUnit.Transformation))
                  {
                     UnitDictionary.Instance.TransDict[Style.ResultingUnit.Transformation.BaseUnit].Add(Style.ResultingUnit.Transformation);
                  }
               }
            }
         }
      }
      #endregion AttributeParsing
   }
   #endregion
}
