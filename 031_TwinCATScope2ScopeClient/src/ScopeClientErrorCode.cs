using System;

namespace TwinCAT.Scope2.ScopeClient
{
	/// <summary>
	/// Error codes of TwinCAT.Scope2.ScopeClient
	/// </summary>
	public enum ScopeClientErrorCode
	{
		/// <summary>
		/// No error.
		/// </summary>
		NoError					=  0,

		/// <summary>
		/// Wrong ams address.
		/// </summary>
		ScopeServerNotFound		=  1,

		/// <summary>
		/// Client received a wrong state
		/// </summary>
		ClientStateInvalid		=  2,

		/// <summary>
		/// Invalid parameter.
		/// </summary>
		ClientInvalidParameter	=  3,

		/// <summary>
		/// Server received a wrong state.
		/// </summary>
		ServerStateInvalid		=  4,

		/// <summary>
		/// Client received no response from the server.
		/// </summary>
		ServerWrongResponse   =  5,

		/// <summary>
		/// Error on loading state
		/// </summary>
		ServerSVDFileError    =  6,

		/// <summary>
		/// Channel operation not possible.
		/// </summary>
		ChannelInvalidOperation	= 7,

		/// <summary>
		/// Error invalid channel parameter.
		/// </summary>
		ChannelInvalidParameter	= 8,	

		/// <summary>
		/// Sample time is smaller than the cycletime of the corresponding samplegroup.
		/// </summary>
		ChannelInvalidSampleTime	= 9,

		/// <summary>
		/// It's not possible to view the specified array type.
		/// </summary>
		ArrayTypeIsNotSupported		= 10,

		/// <summary>
		/// Channel object has an invalid datatype, channel cannot connect.
		/// </summary>
		ChannelInvalidDatatype	        = 11,

		/// <summary>
		/// Server time diverges from the client time.
		/// </summary>
		ServerTimeDiverge = 12,

		/// <summary>
		/// Timeout reached
		/// </summary>
		TimeOutOnServerStatus           = 13,

		/// <summary>
		/// Server has sent a unknown notification to the client
		/// </summary>
		UnkownNotification              = 14,

		/// <summary>
		/// Channel not connect.
		/// </summary>
		 ChannelNotConnected            = 15,

		 /// <summary>
		 /// Channel not found.
		 /// </summary>
		 ChannelNotFound                = 16,

		 /// <summary>
		 /// Channel not reachable.
		/// </summary>
		 ChannelNotReachable            = 17,

		/// <summary>
		/// Argument null.
		/// </summary>
		ArgumentNull					= 18,

		/// <summary>
		/// Width to small
		/// </summary>
		DisplayWidthToSmall				= 19,

		/// <summary>
		/// Width to big
		/// </summary>
		DisplayWidthToBig				= 20,

		/// <summary>
		/// Resolution to small
		/// </summary>
		ResolutionToSmall				= 21,

		/// <summary>
		/// Resolution to big
		/// </summary>
		ResolutionToBig					= 22,

		/// <summary>
		/// Time value off range
		/// </summary>		
		TimeValueOutOffRange            = 23,

		/// <summary>
		/// Samples per frame off range
		/// </summary>
		SamplesPerFrameOutOfRange       = 24,

		/// <summary>
		/// Operation impossible only in disconnect state
		/// </summary>
		DisconnectOnOperation	  		= 25,

		/// <summary>
		/// Every code here carries an explicit value because the number, not the name, is what gets
		/// compared and stored. Inserting or renumbering a member would change what existing
		/// callers and logs mean. TargetNotConnected keeps 26 so that the run from NoError (0) to
		/// ChannelTimeDiverge (54) stays unbroken. Any cast from a received integer can then be
		/// range-checked against that block. Because this member has no summary, its XML
		/// documentation output is empty while its neighbours have text.
		/// </summary>
		TargetNotConnected		    	= 26,

		/// <summary>
		/// Group display is stopt
		/// </summary>
		GroupDisplayStopt               = 27,

		/// <summary>
		/// Receive command got timeout
		/// </summary>
		TimeoutOnReceive                = 28,		
		
		/// <summary>
		/// Channel operation denied, channel is still connected.
		/// </summary>
		ChannelStillConnected			= 29,
		
		/// <summary>
		/// The datatype of the scope channel is not supported
		/// </summary>
		DataTypeNotSupported			= 30,
		
		/// <summary>
		/// No element is connected to the scope channel
		/// </summary>
		NoElementConnected				= 31,	
		
		/// <summary>
		/// Datapath is not valid
		/// </summary>
		DataPathInvalid					= 32,
		
		/// <summary>
		/// Datapath length is 0
		/// </summary>
		DataPathEmpty					= 33,

		/// <summary>
		/// The the groups may not changed in RecordMode
		/// </summary>
		SendGroupLiveMode				= 34,
		
		/// <summary>
		/// LocalScopeServer was not found on the device.
		/// </summary>
		LocalScopeServerNotFound		= 35,

		/// <summary>
		/// The server workfolder was not found.
		/// </summary>
		ServerWorkfolderNotFound		= 36,
		
		/// <summary>
		/// The server workfolder is to small.
		/// </summary>
		ServerWorkfolderToSmall			= 37,

		/// <summary>
		/// Scope server can't allocate memory for configuration or record, 
		/// not enough memory, please increase "Max. Ring Buffer Size [MByte]" in ScopeServer options.
		/// or create a new ScopeServer instance
		/// </summary>
		ServerOutOffMemory				= 38,
		
		/// <summary>
		/// The connection on the chosen channel has to be prepared!
		/// </summary>
		SymbolnameNotFound				= 39,
		
		/// <summary>
		/// Timeout
		/// </summary>
		TimeOut							= 40,
		
		/// <summary>
		/// Device in wrong state, start publisher
		/// </summary>
		SystemStateInvalid				= 41,

		/// <summary>
		/// Could not save data 
		/// </summary>
		SaveDataError					= 42,

		/// <summary>
		/// Server responding with a false code
		/// </summary>
		ServerResponseError				= 43,
		
		/// <summary>
		/// Only MaxSubRecordCount sub records are possible for each group
		/// </summary>
		SubRecordMaximumReached			= 44,
		
		/// <summary>
		/// There was a error on ordering the scope channels by symbol name
		/// </summary>
		OrderedDataError				= 45,
		
		/// <summary>
		/// The PLC sends notifications with a higher size as Scope can bear, channel could not connected
		/// </summary>
		ChannelInvalidNotificationSize	= 46,
		
		/// <summary>
		/// Scope can not connect to the Server
		/// </summary>
		ConnectServerFailed				= 47,

		/// <summary>
		/// The channel could not add to the Scope
		/// </summary>
		AddChannelFailed				= 48,

		/// <summary>
		/// It it not possible to set the record mode
		/// </summary>
		SetRecordModeFailed				= 49,

		/// <summary>
		/// The record of the Scope could not started
		/// </summary>
		StartRecordFailed				= 50,

		/// <summary>
		/// The record of the Scope could not stopped
		/// </summary>
		StopRecordFailed				= 51,
		
		/// <summary>
		/// It's not possible to set the trigger stop time.
		/// </summary>
		SetTriggerStopTimeFailed		= 52,

		/// <summary>
		/// The installed ScopeServer isn't able to support this operation.
		/// </summary>
		ServerInvalidProductLevel	    = 53,

		/// <summary>
		/// ChannelTimeDiverge (54) closes the contiguous client block that starts at 0. A new
		/// client-side code should take 55 and stay below 4096, where the grouped ranges begin.
		/// Each group below starts on a multiple of 256, so its hexadecimal high byte identifies
		/// it: ServerRecorderError 4096 = 0x1000, OPC 4352 = 0x1100, MQTT 4608 = 0x1200, Image 4864
		/// = 0x1300, Analytics 5120 = 0x1400. A group therefore has room for 256 codes before it
		/// would run into the next one. InvalidParameterValue (4615) is labelled generic yet falls
		/// inside the 0x1200 range, directly after MqttNotConnected (4614). A check on the high
		/// byte alone would file it with the MQTT codes, and the next MQTT code cannot take 4615.
		/// Unknown integers cast to this enum keep their value without an error, so a switch over
		/// it needs a default branch.
		/// </summary>
		ChannelTimeDiverge				= 54,


        //Scope2
        //Scope Server

        ServerRecorderError = 4096, //starts at x1000

		//Opc Server

		/// <summary>
		/// The OPC server isn't found in the truststore.
		/// </summary>
		OpcServerNotTrusted				= 4352,

		/// <summary>
		/// The OPC server connection is not possible.
		/// </summary>
		OpcErrorOnConnect			    = 4353,

		/// <summary>
		/// Wrong OPC server credentials.
		/// </summary>
		OpcWrongCredentials				= 4354,

		/// <summary>
		/// The OPC revised sample time is wrong.
		/// </summary>
		OpcWrongRevisedSampleTime       = 4355,

		/// <summary>
		/// The OPC server item is wrong
		/// </summary>
		OpcBadChannel                   = 4356,


		//MQTT Server


		/// <summary>
		/// The MQTT topic is wrong.
		/// </summary>
		MqttTopicNotFound           = 4608,

		/// <summary>
		/// The MQTT record is wrong.
		/// </summary>
		MqttRecordNotFound          = 4609,

		/// <summary>
		/// The MQTT stream is wrong.
		/// </summary>
		MqttStreamNotFound          = 4610,

		/// <summary>
		/// The MQTT host name is wrong.
		/// </summary>
		MqttHostNotFound            = 4611,

		/// <summary>
		/// The MQTT password is wrong.
		/// </summary>
		MqttInvaldiPass             = 4612,

		/// <summary>
		/// Not authorized for this MQTT stream.
		/// </summary>
		MqttNotAuthorized           = 4613,

		/// <summary>
		/// The MQTT client is not connected.
		/// </summary>
		MqttNotConnected            = 4614,


		//Generic

		/// <summary>
		/// Invalid parameter value.
		/// </summary>
		InvalidParameterValue       = 4615,


        //Image


        /// <summary>
        /// Image to large.
        /// </summary>
        ImageToLarge = 4864,

        /// <summary>
        /// Image missing.
        /// </summary>
        ImageMissing = 4865,


        //Analytics


        /// <summary>
        /// File could not be recorded.
        /// </summary>
        AnalyticsRecordFailed = 5120
    }
}
