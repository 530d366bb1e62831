/*
 * Names the index groups of the scope server commands as uint values in four blocks: 0x7500 onward
 * for scope, record, display, saving, server and client commands, 0x7600 onward for analytics,
 * 0x7700 onward for further queries, and 0x8000 onward for ADS push. Each member has an explicit
 * value, so reordering members leaves the numbers unchanged.
 */
namespace TwinCAT.Scope2.Communications
{
    public enum ScopeReservedIndexGroups : uint
    {
        /// <summary>
        /// 0x7500 to 0x7533 run without gaps: connect and setup of channels and send groups, record
        /// and display control, data saving, server status and settings, config upload, sub-data,
        /// OPC settings and client attach and detach.
        /// </summary>
        CONNECTSCOPE = 0x7500,
        ADDSTATUSNOTIFICATION = 0x7501,
        ADDCHANNEL = 0x7502,
        ADDSENDGROUP = 0x7503,
        SETRECORDPROPERTIES = 0x7504,
        ADDDISPLNOTIFY = 0x7505,
        STARTRECORD = 0x7506,
        STARTDISPLAY = 0x7507,
        STOPDISPLAY = 0x7508,
        GETDISP = 0x7509,
        STOPRECORD = 0x750A,
        RESET = 0x750B,
        DELETESCOPE = 0x750C,
        PICKDATAVALUE = 0x750D,
        SAVEDATA = 0x750E,
        REMOVESENDGROUP = 0x750F,
        BINDCHANNELTOGROUP = 0x7510,
        RELCHANNELFROMGROUP = 0x7511,
        STARTRUN = 0x7512,
        ADDTRIGGERNOTIFICATION = 0x7513,
        BINDTRIGGERGROUP = 0x7514,
        SETTRIGGERACTIONTIME = 0x7515,
        STARTADDITIONALFILESAVE = 0x7516,
        STOPADDITIONALFILESAVE = 0x7517,
        SAVEADDITIONALDATA = 0x7518,
        REMOVEADDITIONALFILESAVE = 0x7519,
        READSERVERSTATUS = 0x751A,
        SERVERRESET = 0x751B,
        UPDATESERVERSETTINGS = 0x751C,
        UPDATESERVERTRACING = 0x751D,
        SCOPESERVERPRODUCTLEVEL = 0x751E,
        SERVERWORKFOLDER = 0x751F,
        RECONNECTCLIENT = 0x7520,
        CLIENTLIVECYCLE = 0x7521,
        SETDISPLAYWIDTH = 0x7522,
        UPLOADCONFIGSTART = 0x7523,
        UPLOADCONFIGDATA = 0x7524,
        UPLOADCONFIGEND = 0x7525,
        CREATESUBDATA = 0x7526,
        CANCELSUBDATA = 0x7527,
        ADDSUBDATANOTIFICATION = 0x7528,
        SAVESUBDATA = 0x7529,
        ADDEXPORTPROGRESSNOTIFICATION = 0x752A,
        SETOPCSERVERSETTINGS = 0x752B,
        SETOPCAUTHENTIFICATION = 0x752C,
        OPCTRUSTSERVERCERTIFICATE = 0x752D,
        CONNECTIONS = 0x752E,
        DETACHCLIENT = 0x752F,
        ATTACHCLIENT = 0x7530,
        DETACHEDCONFING = 0x7531,
        SHADDOWCLIENT = 0x7532,
        READADDITIONALFILESAVE = 0x7533,

        /// <summary>
        /// Analytics block, starting at 0x7600.
        /// </summary>
        ANALYTICS = 0x7600,
        ANALYTICSPATH = 0x7601,
        WRITEANALYTICSPARAMETER = 0x7601,
        SETSENDGROUPOFFSET = 0x7602,
        RESETANALYTICSMODULES = 0x7603,
        WriteMultiAnalyticsParameter = 0x7604,
        ADDANALYTICSSEARCHPATH = 0x7605,

        /// <summary>
        /// Further queries from 0x7700 to 0x7706, such as refreshing a channel, the full version,
        /// extra error info and images.
        /// </summary>
        UPDATEAUTOSTARTPATH = 0x7700,
        SERVERAUTOSTARTFOLDER = 0x7701,
        GETCHANNELRECINFO = 0x7702,
        REFRESHCHANNEL = 0x7703,
        GETFULLVERSION = 0x7704,
        GETADDITIONALERRINFO = 0x7705,
        GETIMAGE = 0x7706,

        /// <summary>
        /// ADS push block, 0x8000 to 0x8003.
        /// </summary>
        ADSPUSHOLD = 0x8000,
        ADSPUSHDATA = 0x8001,
        ADSPUSHSYMBOLIC = 0x8002,
        ADSPUSHCOMMAND = 0x8003
    }
}
