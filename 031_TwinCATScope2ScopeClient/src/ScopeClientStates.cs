namespace TwinCAT.Scope2.ScopeClient
{
	/// <summary>
	/// Summary for ScopeClientStates
	/// </summary>
	public enum ScopeClientStates
	{
		/// <summary>
		/// Wrong state.
		/// </summary>
		INVALID       = 0,

		/// <summary>
		/// Only connect to another twincat system is possible.
		/// </summary>
		CONFIG        = 1,

		/// <summary>
		/// Connected to a systems, channels can be added and deleted.
		/// </summary>
		CONNECTED    	= 2, 

		/// <summary>
		/// Recording in progress, automatically starting when adding Channels.
		/// </summary>
		RUNNING	   	= 3,

		/// <summary>
		/// Stopt by the user, records representation is possible..
		/// </summary>
		RECORD       	 = 4,

		/// <summary>
		/// For a short time to convert from internal time representation.
		/// </summary>
		REPLY       	= 5,

		/// <summary>
		/// Stop after end display after time is expired.
		/// </summary>
		AUTOSTOP		= 6,

		/// <summary>
		/// Source client has closed connection and other client has stopt the record.
		/// </summary>
		ROUTERSTOP		= 7,

		/// <summary>
		/// ScopeServer has stopt.
		/// </summary>
		SERVERROUTERSTOP	= 8,

		/// <summary>
		/// ScopeServer is restarting.
		/// </summary>
		SERVERRESET	= 9,

		/// <summary>
		/// Survey THE TRIGGER BASED ON THE ADS-NOTIFICATION.
		/// </summary>
		SERVERTRIGGERSTOP	= 10,

		/// <summary>
		/// Timeout when reading the client reconnect command.
		/// </summary>
		OVERLOADSTOP	= 11,
		
		/// <summary>
		/// Timeout when reading the client reconnect command.
		/// </summary>
		UNEXPECTEDSTOP	= 12,

		/// <summary>
		/// States run without gaps from 0 to 13, and TRIGGEROVERLOAD is the highest. INVALID is 0,
		/// so a field of this type that was never assigned reads as INVALID rather than CONFIG.
		/// Values after RECORD (4) name different kinds of stop or reset. Logic that treats "any
		/// stop" alike must list each of them, because their order has no meaning.
		/// </summary>
		TRIGGEROVERLOAD = 13
	}
}
