/*
 * Data containers for drive diagnostics: a manager holding per-channel power-stage times, device
 * and channel error counters, one device-level message collection and one message collection per
 * channel, plus the message, ongoing-message and invalid-parameter records these hold. The logic
 * is limited to resetting and to creating per-channel collections on demand. Clear empties every
 * collection but keeps the objects and the per-channel dictionary keys, so references obtained
 * before a Clear still point at live, now empty, collections.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using Privalix.TcDriveCommon;
using CalreTra.TcDriveBase;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    public class	DiagManager
    {
        /// <summary>
        /// Only the power-stage and error-counter collections are created here; DiagMessageColBase
        /// and ChnDiagMessageColsDic start null and must be assigned through their internal setters
        /// before GetChnDiagMessageCol can create anything.
        /// </summary>
        public	DiagManager()
        {
            ChannelPowerStageTime=new Dictionary<int,TimeSpan>();
            DeviceErrorCounter	=	new List<DMErrorCounter>();

            ChannelErrorCounter	=	new Dictionary<int,List<DMErrorCounter>>();
        }

        public Dictionary<int,TimeSpan> ChannelPowerStageTime
        { get; set; }

        public List<DMErrorCounter> DeviceErrorCounter
        { get; set; }
        public Dictionary<int,List<DMErrorCounter>> ChannelErrorCounter
        { get; set; }
        

        /// <summary>
        /// Retain events are recorded in this only of which IsE2prom = true
        /// </summary>
        public DMDiagMessageColBase DiagMessageColBase
        { get;internal set; }


        /// <summary>
        /// OperationData events are recorded in this only. 
        /// AMP Acknowledgement triggered reactions 
        /// IsE2prom = false should be recorded in this
        /// At current iteration, AMP acknowledgements are just reported at device,
        /// channel level for general updatation and indication purpose
        /// </summary>
        public Dictionary<int, DMDiagMessageColBase> ChnDiagMessageColsDic
        { get; internal set; }

        /// <summary>
        /// Each member is null-checked because the public or internal setters may have replaced a
        /// collection with null.
        /// </summary>
        internal void	Clear()
        {
            if (ChannelPowerStageTime != null)
            {
                ChannelPowerStageTime.Clear();
            }
            if (DeviceErrorCounter != null)
            {
                DeviceErrorCounter.Clear();
            }
            if (ChannelErrorCounter != null)
            {
                ChannelErrorCounter.Clear();
            }

            if (DiagMessageColBase != null)
            {
                DiagMessageColBase.Clear();
            }

            if (ChnDiagMessageColsDic != null)
            {
                // Only the contents of each channel's collection are reset; the channel entries
                // themselves stay in the dictionary.
                foreach	(var	pair	in	ChnDiagMessageColsDic)
                {
                    pair.Value.Clear();
                }
            }


        }

        public bool IsLatestMessageOnTop
        { get; internal set; }

        /// <summary>
        /// Returns the stored collection for channel nChn, or creates, stores and returns a new
        /// one; while ChnDiagMessageColsDic is unassigned it returns null and stores nothing.
        /// </summary>
        public DMDiagMessageColBase GetChnDiagMessageCol(int nChn, bool hasOnGoingMessage)
        {
            DMDiagMessageColBase	dmDiagMessageColBase	=	null;

            if (ChnDiagMessageColsDic != null)
            {
                if (!ChnDiagMessageColsDic.ContainsKey(nChn))
            {
                    dmDiagMessageColBase	=	new	DMDiagMessageColBase();
                    // hasOnGoingMessage only matters on first creation: a collection already
                    // stored for the channel is returned unchanged, whether or not it has an
                    // OnGoingMessage.
                    if (hasOnGoingMessage)
                    {
                        dmDiagMessageColBase.OnGoingMessage	=	new	DMOnGoingMessage();
                }

                    ChnDiagMessageColsDic.Add(nChn, dmDiagMessageColBase);
                }
                else
                {
                    dmDiagMessageColBase	=	ChnDiagMessageColsDic[nChn];
                }
            }
            return dmDiagMessageColBase;
        }
    
    }

    public class DMDiagMessageColBase
    {
        public	DMDiagMessageColBase()
        {
            LogDiagItems	=	new	List<DMDiagMessageType>();
        }

        /// <remarks>
        /// This function is to clear diagnosis DeviceCtrl related data
        /// It will not clear BrowsedEnumInfo
        /// </remarks>
        internal	virtual	void	Clear()
        {
            // Timestamps and counters go back to zero and NewestAcknowledgedMessageId to null; the
            // OnGoingMessage object is kept and only emptied, so it still exists after the reset.
            ActualTimestamp	=	default(TimeSpan);
            DeviceOperatingTime	=	default(TimeSpan);
            MessageCount	=	0;
            NewestMessageId	=	0;
            MaxMessageCount	=	0;
            NewestAcknowledgedMessageId	=	null;

            if (OnGoingMessage != null)
            {
                OnGoingMessage.Clear();
            }

            if (LogDiagItems != null)
            {
                LogDiagItems.Clear();
            }
        }

        public TimeSpan ActualTimestamp
        { get; set; }
        public TimeSpan DeviceOperatingTime
        { get; set; }
        public int NewestMessageId
        { get; set; }
        public int MessageCount
        { get; set; }
        public Nullable<int>  NewestAcknowledgedMessageId
        { get; set; }
        public int  MaxMessageCount
        { get; set; }


        public	DMOnGoingMessage	OnGoingMessage
        { get;internal set; }

        /// <summary>
        /// Summary of BrowsedEnumInfo and Logged DriveDiagMessageEntryEx_Int
        /// </summary>
        public	List<DMDiagMessageType>	LogDiagItems
        { get;private set; }
    }

    /// <summary>
    /// Both lists are created in the constructor and have private setters, so Clear can empty them
    /// without null checks; Clear also drops CurrentDiagItem.
    /// </summary>
    public class DMOnGoingMessage
    {
        public	DMOnGoingMessage()
        {
            DiagItems	=	new	List<DMDiagMessageType>();

            InvalidOperationDataListModelCol	=	new	List<InvalidOperationDataListModel>();
        }

        public	void	Clear()
        {
            CurrentDiagItem	=	null;
            DiagItems.Clear();
            InvalidOperationDataListModelCol.Clear();
        }
        public	DMDiagMessageType	CurrentDiagItem
        { get;internal set; }

        public	List<DMDiagMessageType>	DiagItems
        { get;private set; }

        public	List<InvalidOperationDataListModel>	InvalidOperationDataListModelCol
        {get;private set;}
    }

    /// <summary>
    /// ContainerParaData is a public field with no initializer, so it stays null until a caller
    /// sets it; InvalidParaDic starts empty and is keyed by an int.
    /// </summary>
    public class	InvalidOperationDataListModel
    {
        public InvalidOperationDataListModel()
        {
            InvalidParaDic	=	new	Dictionary<int, ParaData>();
        }

        public	ParaData	ContainerParaData;

        public Dictionary<int, ParaData> InvalidParaDic
        {get;private set;}
    }

    public class DMErrorCounter
    {
        public string ErrorName
        { get; set; }

        public int ErrorCount
        { get; set; }
    }

    /// <summary>
    /// CoeDiagType is read-only and is set only by the constructor that takes a CoEDiagType.
    /// </summary>
    public class	DMDiagMessageType:	DMDiagMessageTypeBase
    {
        CoEDiagType	coeDiagType;
        public	CoEDiagType	CoeDiagType
        {
            get
            {
                return coeDiagType;
            }
        }

        public	DMDiagMessageType()
        { }

        /// <summary>
        /// DiagCode is copied from TextID only when coeDiagType is not null, but DiagMessage is
        /// created either way; the parameterless constructor leaves both DiagMessage and
        /// CoeDiagType null.
        /// </summary>
        public DMDiagMessageType(CoEDiagType coeDiagType)
        {
            this.coeDiagType	=	coeDiagType;

            if (coeDiagType != null)
            {
                DiagCode	=	coeDiagType.TextID;
            }
            DiagMessage	=	new	DiagnosticsTypeDiagMessage();
        }

        public DateTime DateTime
        { get;set; }

        public string SlotGroupName
        { get; set; }
        public Nullable<int> SlotGroupId
        { get; set; }
        public string SlotName
        { get; set; }

        public string ModuleName
        { get; set; }
    }

    /// <summary>
    /// Every member is a settable auto-property with no initializer, so Id and DiagCode start at 0,
    /// TimeStamp at zero length and DiagMessage at null.
    /// </summary>
    public class DMDiagMessageTypeBase
    {
        public int Id
        { get; set; }

        public TimeSpan TimeStamp
        { get; set; }

        public int DiagCode
        { get; set; }
        
        public EnumInfoType DiagReset
        { get; set; }

        public EnumInfoType DiagReaction
        { get; set; }

        public EnumInfoType DiagType
        { get; set; }

        public DiagnosticsTypeDiagMessage DiagMessage
        { get; set; }

        public DMDiagMessageTypeBase()
        {}
    }
}
