/*
 * Describes the ADS addressing and the binary layouts of NC motion objects, and offers static
 * async helpers that read and write axis, group, encoder and drive data through a TcDM2Ads client.
 * Each helper builds an index group by adding an object id to a per-object base such as
 * NCIDXG_AXPARMS. It then calls the client's Read or Write with an offset from the tables and a
 * payload built or parsed with BitConverter at fixed byte positions. Larger replies are parsed by
 * the constructors of NCADS_AXISPARAM_STRUCT and NCADS_AXISSTATE_ONLINESTRUCT2. No state is kept
 * between calls. Most helpers check the id and the connection first and let AdsErrorException
 * reach the caller, while some turn failures into null, zero or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Globalization;
using System.Runtime.InteropServices;
using TwinCAT.Ads;
using CalreTra.TcDriveManagerLib.Culture;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Static holder of NC index groups, offsets, start-type codes and payload structs, plus
    /// helpers that combine them. Nothing here is instance state, so helpers can be called in any
    /// order and from any caller holding a connected TcDM2Ads. Every helper takes the client and an
    /// object id on each call.
    /// </summary>
    public class NcAds
    {
        //
        // Unit flags of an axis
        //
        public const uint nUNITFLAGS_VELOMIN = 1;
        /// <summary>
        /// POSMILLI scales positions by 1000 in both directions. StartNcAxisFuncReversing divides
        /// caller positions by 1000 before sending them, and GetNcAxisPositionOnline multiplies the
        /// NC value by 1000. So 0.25 from the NC is reported as 250, and 250 from a caller is sent
        /// as 0.25.
        /// </summary>
        public const uint nUNITFLAGS_POSMILLI = 2;
        /// <summary>
        /// POSMODULO makes GetNcAxisPositionOnline report the modulo actual position
        /// (fPosIstModulo) instead of the absolute one (fPosIst).
        /// </summary>
        public const uint nUNITFLAGS_POSMODULO = 4;
        /// <summary>
        /// The flags are single bits 1, 2 and 4, so any mix fits in one word and each is tested
        /// with a bitwise AND. A value of 0 sets none of them: both scale factors stay 1.0 and the
        /// absolute position is used.
        /// </summary>
        public const uint nDEF_UNITFLAGS = 0;

        //
        // ADS-Types
        //
        /// <summary>
        /// ADS/NC object type RO-Manager 
        /// </summary>
        public static UInt32 ADSTYPE_R0MANAGER = (UInt32)1;

        /// <summary>
        /// ADS/NC object type Channel
        /// </summary>
        public static UInt32 ADSTYPE_CHANNEL = (UInt32)2;
        /// <summary>
        /// ADS/NC object type Group
        /// </summary>
        public static UInt32 ADSTYPE_GROUP = (UInt32)3;
        /// <summary>
        /// ADS/NC object type Axis
        /// </summary>
        public static UInt32 ADSTYPE_AXIS = (UInt32)4;
        /// <summary>
        /// ADS/NC object type Encoder
        /// </summary>
        public static UInt32 ADSTYPE_ENCODER = (UInt32)5;
        /// <summary>
        /// ADS/NC object type Controler
        /// </summary>
        public static UInt32 ADSTYPE_CONTROLLER = (UInt32)6;
        /// <summary>
        /// ADS/NC object type Drive
        /// </summary>
        public static UInt32 ADSTYPE_DRIVE = (UInt32)7;
        /// <summary>
        /// ADS/NC object type Tabular
        /// </summary>
        public static UInt32 ADSTYPE_TABULAR = (UInt32)10;

        //
        // ADS-Areas
        //
        /// <summary>
        /// ADS area to read the configured parameters of an NC object
        /// </summary>
        public static UInt32 ADSAREA_PARAMETERS = (UInt32)0;
        /// <summary>
        /// ADS state area of the NC object
        /// </summary>
        public static UInt32 ADSAREA_STATES = (UInt32)1;
        /// <summary>
        /// ADS to execute commands on the NC object
        /// </summary>
        public static UInt32 ADSAREA_FUNCS = (UInt32)2;
        /// <summary>
        /// ADS area of the NC object with real-time states in the NC-task cycle time
        /// </summary>
        public static UInt32 ADSAREA_CYCLEDATA = (UInt32)3;
        /// <summary>
        /// ADS area of the NC rto-manager object to start up new NC objects
        /// </summary>
        public static UInt32 ADSAREA_CREATEDATA = (UInt32)4;

        //
        // ADS-Indexgroups/offsets 
        //

        // Task handling
        public static UInt32 NCIDXG_TASKHANDLING = (UInt32)0x01FE0000;
        /// <summary>
        /// These offsets are used together with NCIDXG_TASKHANDLING. An offset means nothing
        /// without its group, because many offset values repeat across groups.
        /// </summary>
        public static UInt32 NCIDXO_THD_SEMAMASTER = (UInt32)1;
        public static UInt32 NCIDXO_TIMECOMPSHIFT = (UInt32)2;

        // Forward
        public static UInt32 NCIDXG_FORWARD = (UInt32)0x01FF0000;
        /// <summary>
        /// Offsets 1 to 4 go with NCIDXG_FORWARD, which lies above every per-object block declared
        /// below.
        /// </summary>
        public static UInt32 NCIDXO_FRW_TO_SAF = (UInt32)1;
        public static UInt32 NCIDXO_FRW_TO_SVB = (UInt32)2;
        public static UInt32 NCIDXO_FRW_TO_SVB_SAF = (UInt32)3;
        public static UInt32 NCIDXO_FRW_TO_SAF_SVB = (UInt32)4;

        // Ranges
        public static UInt32 NCIDXG_IDMASK = (UInt32)0x000000FF;
        /// <summary>
        /// The masks split an index group into its parts. For 0x4103, RANGEMASK gives 0x4100 and
        /// IDMASK gives 3, so the group addresses object 3 in the axis-state range.
        /// </summary>
        public static UInt32 NCIDXG_RANGEMASK = (UInt32)0x0000FF00;
        /// <summary>
        /// RANGESUBMASK keeps only the area nibble. 0x4103 &amp; 0xF00 gives 0x100, which equals
        /// NCIDXG_TYPESTATE and so identifies a state group whatever the object type.
        /// </summary>
        public static UInt32 NCIDXG_RANGESUBMASK = (UInt32)0x00000F00;

        //TYPE-Ranges
        public static UInt32 NCIDXG_TYPEPARMS = (UInt32)0x000000;
        /// <summary>
        /// The four area offsets 0x000, 0x100, 0x200 and 0x300 are added to each object base below.
        /// They give the parameter, state, function and I/O-area groups of that object type.
        /// </summary>
        public static UInt32 NCIDXG_TYPESTATE = (UInt32)0x000100;
        public static UInt32 NCIDXG_TYPEFUNCS = (UInt32)0x000200;
        public static UInt32 NCIDXG_TYPEIOAREA = (UInt32)0x000300;

        // R0Manager
        public static UInt32 NCIDXG_R0MANPARMS = (UInt32)0x001000;
        /// <summary>
        /// Each NC object type owns a block of four groups based at its ADSTYPE value times 0x1000.
        /// Parameters sit at +0x000, state at +0x100, functions at +0x200 and the I/O area at
        /// +0x300. Type 1 gives 0x1000 to 0x1300 here, and tabular type 10 gives 0xA000 to 0xA300.
        /// </summary>
        public static UInt32 NCIDXG_R0MANSTATE = (UInt32)0x001100;
        public static UInt32 NCIDXG_R0MANFUNCS = (UInt32)0x001200;
        public static UInt32 NCIDXG_R0MANIOAREA = (UInt32)0x001300;
        /// <summary>
        /// The create groups share the 0x1400 page and differ only in the low byte, from 0x01 to
        /// 0x09.
        /// </summary>
        public static UInt32 NCIDXG_R0CREATECHANNEL = (UInt32)0x001401;
        public static UInt32 NCIDXG_R0CREATEGROUP   = (UInt32)0x001402;
        public static UInt32 NCIDXG_R0CREATEAXIS    = (UInt32)0x001403;
        public static UInt32 NCIDXG_R0CREATEENCODER = (UInt32)0x001404;
        public static UInt32 NCIDXG_R0CREATECONTR   = (UInt32)0x001405;
        public static UInt32 NCIDXG_R0CREATEDRIVE   = (UInt32)0x001406;
        public static UInt32 NCIDXG_R0EFEEDGROUP    = (UInt32)0x001407;
        public static UInt32 NCIDXG_R0INFOMESSAGE   = (UInt32)0x001408; 
        public static UInt32 NCIDXG_R0NEWSTARTUP    = (UInt32)0x001409; 

        
        
        // Channel
        public static UInt32 NCIDXG_CHNPARMS = (UInt32)0x002000;
        /// <summary>
        /// The channel block follows the per-type rule with type 2: 0x2000, 0x2100, 0x2200, 0x2300.
        /// </summary>
        public static UInt32 NCIDXG_CHNSTATE = (UInt32)0x002100;
        public static UInt32 NCIDXG_CHNFUNCS = (UInt32)0x002200;
        public static UInt32 NCIDXG_CHNIOAREA = (UInt32)0x002300;

        // Group
        public static UInt32 NCIDXG_GROUPPARMS = (UInt32)0x003000;
        /// <summary>
        /// The group block uses type 3. GetNCSAFTaskCycleTime reads from NCIDXG_GROUPPARMS plus the
        /// id it is given.
        /// </summary>
        public static UInt32 NCIDXG_GROUPSTATE = (UInt32)0x003100;
        public static UInt32 NCIDXG_GROUPFUNCS = (UInt32)0x003200;
        public static UInt32 NCIDXG_GROUPIOAREA = (UInt32)0x003300;

        // Axis
        public static UInt32 NCIDXG_AXPARMS = (UInt32)0x004000;
        /// <summary>
        /// Helpers add the axis id to these bases, so NCIDXG_AXPARMS + 3 = 0x4003 addresses the
        /// parameters of axis 3. The id has to fit in the low byte kept by NCIDXG_IDMASK, because
        /// 0x4000 + 256 already equals NCIDXG_AXSTATE.
        /// </summary>
        public static UInt32 NCIDXG_AXSTATE = (UInt32)0x004100;
        public static UInt32 NCIDXG_AXFUNCS = (UInt32)0x004200;
        public static UInt32 NCIDXG_AXIOAREA = (UInt32)0x004300;

        // Encoder
        public static UInt32 NCIDXG_ENCPARMS = (UInt32)0x005000;
        /// <summary>
        /// ReInitEncActaulPosition and GetNcEncoderReferencSystem add their axis id argument to
        /// these encoder bases. They therefore address the encoder whose id equals that number.
        /// </summary>
        public static UInt32 NCIDXG_ENCSTATE = (UInt32)0x005100;
        public static UInt32 NCIDXG_ENCFUNCS = (UInt32)0x005200;
        public static UInt32 NCIDXG_ENCIOAREA = (UInt32)0x005300;

        // Controller
        public static UInt32 NCIDXG_CTRLPARMS = (UInt32)0x006000;
        /// <summary>
        /// The controller block uses type 6. Its parameter offsets are listed under the Controller
        /// heading further down.
        /// </summary>
        public static UInt32 NCIDXG_CTRLSTATE = (UInt32)0x006100;
        public static UInt32 NCIDXG_CTRLFUNCS = (UInt32)0x006200;
        public static UInt32 NCIDXG_CTRLIOAREA = (UInt32)0x006300;

        // Drive
        public static UInt32 NCIDXG_DRIVEPARMS = (UInt32)0x007000;
        /// <summary>
        /// GetNcDriveParamDouble reads from NCIDXG_DRIVEPARMS plus the id it is given, using
        /// offsets such as those listed under the Drive heading.
        /// </summary>
        public static UInt32 NCIDXG_DRIVESTATE = (UInt32)0x007100;
        public static UInt32 NCIDXG_DRIVEFUNCS = (UInt32)0x007200;
        public static UInt32 NCIDXG_DRIVEIOAREA = (UInt32)0x007300;

        // Tabular object (cam and characteristic curves)
        public static UInt32 NCIDXG_TABPARMS = (UInt32)0x00A000;
        /// <summary>
        /// The tabular block uses type 10, hence the 0xA000 base rather than 0x8000 or 0x9000.
        /// </summary>
        public static UInt32 NCIDXG_TABSTATE = (UInt32)0x00A100;
        public static UInt32 NCIDXG_TABFUNCS = (UInt32)0x00A200;
        public static UInt32 NCIDXG_TABIOAREA = (UInt32)0x00A300;

        //
        // Offsets
        //

        // R0Manager
        public static UInt32 NCIDXO_R0P_SAF1TASKCTIME = (UInt32)0x10;
        /// <summary>
        /// These task cycle-time offsets run consecutively from 0x10 to 0x13 in the R0-manager
        /// parameter group.
        /// </summary>
        public static UInt32 NCIDXO_R0P_SAF2TASKCTIME = (UInt32)0x11;
        public static UInt32 NCIDXO_R0P_SVB1TASKCTIME = (UInt32)0x12;
        public static UInt32 NCIDXO_R0P_SVB2TASKCTIME = (UInt32)0x13;
        public static UInt32 NCIDXO_R0P_GLOBALTIMECOMPSHIFT = (UInt32)0x14;
        public static UInt32 NCIDXO_R0P_CHECKDRIVEOUTPUT = (UInt32)0x20;

        /// <summary>
        /// Each *LIST offset equals 0x30 plus the matching *COUNT offset. For example, AXISCOUNT
        /// 0x3 pairs with AXISLIST 0x33, and TABULARCOUNT 0xA pairs with TABULARLIST 0x3A.
        /// </summary>
        public static UInt32 NCIDXO_R0S_CHNCOUNT = (UInt32)0x1;
        public static UInt32 NCIDXO_R0S_GROUPCOUNT = (UInt32)0x2;
        public static UInt32 NCIDXO_R0S_AXISCOUNT = (UInt32)0x3;
        public static UInt32 NCIDXO_R0S_ENCODERCOUNT = (UInt32)0x4;
        public static UInt32 NCIDXO_R0S_CONTROLERCOUNT = (UInt32)0x5;
        public static UInt32 NCIDXO_R0S_DRIVECOUNT = (UInt32)0x6;
        public static UInt32 NCIDXO_R0S_TABULARCOUNT = (UInt32)0x000A;
        public static UInt32 NCIDXO_R0S_CTERRCOUNT1 = (UInt32)0x10;
        public static UInt32 NCIDXO_R0S_CTERRCOUNT2 = (UInt32)0x11;
        public static UInt32 NCIDXO_R0S_IOERRCOUNT1 = (UInt32)0x14;
        public static UInt32 NCIDXO_R0S_IOERRCOUNT2 = (UInt32)0x15;
        public static UInt32 NCIDXO_R0S_SAF1CALCTIME = (UInt32)0x20;
        public static UInt32 NCIDXO_R0S_SAF2CALCTIME = (UInt32)0x21;
        public static UInt32 NCIDXO_R0S_CHNLIST = (UInt32)0x31;
        public static UInt32 NCIDXO_R0S_GROUPLIST = (UInt32)0x32;
        public static UInt32 NCIDXO_R0S_AXISLIST = (UInt32)0x33;
        public static UInt32 NCIDXO_R0S_ENCODERLIST = (UInt32)0x34;
        public static UInt32 NCIDXO_R0S_CONTROLERLIST = (UInt32)0x35;
        public static UInt32 NCIDXO_R0S_DRIVELIST = (UInt32)0x36;
        public static UInt32 NCIDXO_R0S_TABULARLIST = (UInt32)0x3A;
        /// <summary>
        /// The *IDS offsets step by 0x100 and so do not collide with the single-step count and list
        /// offsets above.
        /// </summary>
        public static UInt32 NCIDXO_R0S_ENCODERIDS    = (UInt32)0x00000100;
        public static UInt32 NCIDXO_R0S_CONTROLLERIDS = (UInt32)0x00000200;
        public static UInt32 NCIDXO_R0S_DRIVEIDS      = (UInt32)0x00000300;

        /// <summary>
        /// This is the same value as NCIDXO_R0P_CHECKDRIVEOUTPUT (0x20). The two differ only by the
        /// group they are sent to, the function group versus the parameter group.
        /// </summary>
        public static UInt32 NCIDXO_R0F_RESETERRCOUNT = (UInt32)0x20;

        // Channel
        public static UInt32 NCIDXO_CHNP_ID = (UInt32)0x1;
        /// <summary>
        /// The channel parameter offsets start at 0x1. Offsets 0x1 to 0x3 (id, name, type) follow
        /// the same pattern as the group, axis and tabular parameter offsets.
        /// </summary>
        public static UInt32 NCIDXO_CHNP_NAME = (UInt32)0x2;
        public static UInt32 NCIDXO_CHNP_TYPE = (UInt32)0x3;
        public static UInt32 NCIDXO_CHNP_ITPTYPE = (UInt32)0x4;
        public static UInt32 NCIDXO_CHNP_BUFFERSIZE = (UInt32)0x5;
        public static UInt32 NCIDXO_CHNP_JOBLISTNR = (UInt32)0x6;
        public static UInt32 NCIDXO_CHNP_LOADERLOG = (UInt32)0x7;
        public static UInt32 NCIDXO_CHNP_EXECTRACE = (UInt32)0x8;
        public static UInt32 NCIDXO_CHNP_DUMPFILES = (UInt32)0x9;
        public static UInt32 NCIDXO_CHNP_FEEDERLOG = (UInt32)0xA;
        public static UInt32 NCIDXO_CHNP_LOGMSGLEVEL = (UInt32)0xB;
        public static UInt32 NCIDXO_CHNP_MDEFS = (UInt32)0x10;
        public static UInt32 NCIDXO_CHNP_MDEFSDESC = (UInt32)0x11;
        public static UInt32 NCIDXO_CHNP_G70FACTOR = (UInt32)0x12;
        public static UInt32 NCIDXO_CHNP_G71FACTOR = (UInt32)0x13;
        public static UInt32 NCIDXO_CHNP_AXESSYMBOLDESC = (UInt32)0x14;
        public static UInt32 NCIDXO_CHNP_ENABLEDEFAULTGCODE = (UInt32)0x15;

        /// <summary>
        /// Constant int literals convert implicitly to UInt32, so these lines without a cast hold
        /// the same kind of value as the cast ones.
        /// </summary>
        public static UInt32 NCIDXO_CHNP_GRPID = 0x21;
        public static UInt32 NCIDXO_CHNP_ITPOUTPORT = 0x31;
        public static UInt32 NCIDXO_CHNP_CARTESIANTOFFSET = 0x32;
        public static UInt32 NCIDXO_CHNP_ITPPRELSH = 0x40;
        public static UInt32 NCIDXO_CHNP_BNECKREACTION = 0x50;
        public static UInt32 NCIDXO_CHNP_BNECKLOOKAHEAD = 0x51;
        public static UInt32 NCIDXO_CHNP_CHAMFER = 0x52;
        public static UInt32 NCIDXO_CHNP_IPOLRULES = 0x53;
        public static UInt32 NCIDXO_CHNP_BACKUPFEEDENTRIES = 0x54;
        public static UInt32 NCIDXO_CHNP_CYCLICITFDWORD = 0x55;
        public static UInt32 NCIDXO_CHNP_CYCLICITFDOUBLE = 0x56;


        /// <summary>
        /// Channel state offsets. The single-step values 0x1 to 0x16 are distinct from the
        /// 0x100-step values further down.
        /// </summary>
        public static UInt32 NCIDXO_CHNS_ERROR = (UInt32)0x1;
        public static UInt32 NCIDXO_CHNS_GROUPCOUNT = (UInt32)0x2;
        public static UInt32 NCIDXO_CHNS_ITPSTATE = (UInt32)0x3;
        public static UInt32 NCIDXO_CHNS_ITPOPMODE = (UInt32)0x4;
        public static UInt32 NCIDXO_CHNS_BUFPROG = (UInt32)0x5;
        public static UInt32 NCIDXO_CHNS_BUFFERED = (UInt32)0x6;
        public static UInt32 NCIDXO_CHNS_BUFPROGTXT = (UInt32)0x7;
        public static UInt32 NCIDXO_CHNS_ITPSIMULATION = (UInt32)0x8;
        public static UInt32 NCIDXO_CHNS_ABORTEDTXTIDX = (UInt32)0x10;
        public static UInt32 NCIDXO_CHNS_GRPTXTLINE = (UInt32)0x11;
        public static UInt32 NCIDXO_CHNS_ACTUALFILEINFO = (UInt32)0x12;
        public static UInt32 NCIDXO_CHNS_ACTUALIPOLRULES = (UInt32)0x13;
        public static UInt32 NCIDXO_CHNS_ACTUALZEROSHIFT = (UInt32)0x14;
        public static UInt32 NCIDXO_CHNS_ACTUALROT = (UInt32)0x15;
        public static UInt32 NCIDXO_CHNS_ACTUALFEEDERINFO = (UInt32)0x16;

        /// <summary>
        /// These channel state offsets step by 0x100 (0x100, 0x700, 0x800, 0x900) and sit above the
        /// single-step state offsets.
        /// </summary>
        public static UInt32 NCIDXO_CHNS_AXISIDS = (UInt32)0x00000100;
        public static UInt32 NCIDXO_CHNS_ITPRATE = (UInt32)0x00000700;
        public static UInt32 NCIDXO_CHNS_GRPRAWBUF = (UInt32)0x00000800;
        public static UInt32 NCIDXO_CHNS_GRPCOOKBUF = (UInt32)0x00000900;

        /// <summary>
        /// Channel function offsets. 0xF and 0x10 are adjacent but separate entries.
        /// </summary>
        public static UInt32 NCIDXO_CHNF_LOADPROG = (UInt32)0x1;
        public static UInt32 NCIDXO_CHNF_STARTPROG = (UInt32)0x2;
        public static UInt32 NCIDXO_CHNF_STARTMDI = (UInt32)0x3;
        public static UInt32 NCIDXO_CHNF_LOADPROGTXT = (UInt32)0x4;
        public static UInt32 NCIDXO_CHNF_ITPOPMODE = (UInt32)0x5;
        public static UInt32 NCIDXO_CHNF_SUBROUTINEPATH = (UInt32)0x6;
        public static UInt32 NCIDXO_CHNF_ITPSIMULATION = (UInt32)0x8;
        public static UInt32 NCIDXO_CHNF_R0RESET = (UInt32)0xf;
        public static UInt32 NCIDXO_CHNF_RESET = (UInt32)0x10;
        public static UInt32 NCIDXO_CHNF_STOP = (UInt32)0x11;
        public static UInt32 NCIDXO_CHNF_RETRY = (UInt32)0x12;
        public static UInt32 NCIDXO_CHNF_SKIP = (UInt32)0x13;
        public static UInt32 NCIDXO_CHNF_ENABLERETRACE = (UInt32)0x14;
        public static UInt32 NCIDXO_CHNF_DISABLERETRACE = (UInt32)0x15;
        public static UInt32 NCIDXO_CHNF_ENABLEBLOCKSEARCH = (UInt32)0x18;
        public static UInt32 NCIDXO_CHNF_STEPONAFTERBLOCKSEARCH = (UInt32)0x19;
        public static UInt32 NCIDXO_CHNF_SAVENPV = (UInt32)0x20;
        public static UInt32 NCIDXO_CHNF_LOADNPV = (UInt32)0x21;
        public static UInt32 NCIDXO_CHNF_SAVEWZK = (UInt32)0x22;
        public static UInt32 NCIDXO_CHNF_LOADWZK = (UInt32)0x23;
        public static UInt32 NCIDXO_CHNF_SAVESNAPSHOT = (UInt32)0x24;
        public static UInt32 NCIDXO_CHNF_LOADSNAPSHOT = (UInt32)0x25;
        public static UInt32 NCIDXO_CHNF_SETTOOLPARAMZERO = (UInt32)0x26;
        public static UInt32 NCIDXO_CHNF_SETZEROSHIFTZERO = (UInt32)0x27;
        public static UInt32 NCIDXO_CHNF_GOAHEAD = (UInt32)0x30;
        public static UInt32 NCIDXO_CHNF_DELDTG = (UInt32)0x40;
        public static UInt32 NCIDXO_CHNF_MEASEVENT = (UInt32)0x41;
        public static UInt32 NCIDXO_CHNF_EXECIDLEINFO = (UInt32)0x50;
        public static UInt32 NCIDXO_CHNF_BLOCKSKIPPING = (UInt32)0x51;
        public static UInt32 NCIDXO_CHNF_ITPOPERATIONMODE = (UInt32)0x52;
        public static UInt32 NCIDXO_CHNF_SCANNINGFLAG = (UInt32)0x53;
        public static UInt32 NCIDXO_CHNF_SCANNING = (UInt32)0x54;
        public static UInt32 NCIDXO_CHNF_TXTIDX = (UInt32)0x55;
        public static UInt32 NCIDXO_CHNF_ITPERROR = (UInt32)0x56;
        public static UInt32 NCIDXO_CHNF_RESETFASTMFUNC = (UInt32)0x60;

        /// <summary>
        /// Channel I/O-area offsets. 0x00 to 0x03 and 0x80 are plain byte-range offsets.
        /// </summary>
        public static UInt32 NCIDXO_CHNI_PLCTONCIFACE = (UInt32)0x00;
        public static UInt32 NCIDXO_CHNI_DISPLAYTXT = (UInt32)0x01;
        public static UInt32 NCIDXO_CHNI_AXISOVR = (UInt32)0x02;
        public static UInt32 NCIDXO_CHNI_SPINDELOVR = (UInt32)0x03;
        public static UInt32 NCIDXO_CHNI_NCTOPLCIFACE = (UInt32)0x80;

        /// <summary>
        /// These two offsets use high bits (0x20000000 and 0x10000000), far above every other
        /// channel I/O offset.
        /// </summary>
        public static UInt32 NCIDXO_CHNI_GRPDISPTXT = (UInt32)0x20000000;
        public static UInt32 NCIDXO_CHNI_REGISTER = (UInt32)0x10000000;

        // Group
        public static UInt32 NCIDXO_GRP_ID = (UInt32)0x1;
        public static UInt32 NCIDXO_GRP_NAME = (UInt32)0x2;
        public static UInt32 NCIDXO_GRP_TYPE = (UInt32)0x3;
        public static UInt32 NCIDXO_GRP_SAFCYCLETIME = (UInt32)0x4;
        public static UInt32 NCIDXO_GRP_SVBCYCLETIME = (UInt32)0x5;
        public static UInt32 NCIDXO_GRP_SINGLESTEP = (UInt32)0x6;
        public static UInt32 NCIDXO_GRP_SETPOINTGENERATORTYPE = (UInt32)0xA;
        public static UInt32 NCIDXO_GRP_MAXSVBENTRIES = (UInt32)0xB;
        public static UInt32 NCIDXO_GRP_MAXSAFENTRIES = (UInt32)0xC;
        public static UInt32 NCIDXO_GRP_GROUPCYCLETIMEDIVISOR = (UInt32)0x10;
        public static UInt32 NCIDXO_GRP_CHNID = (UInt32)0x21;
        public static UInt32 NCIDXO_GRP_NRINCHN = (UInt32)0x24;
        public static UInt32 NCIDXO_GRP_VELOMIN = (UInt32)0x505;
        public static UInt32 NCIDXO_GRP_VELOREDUC2 = (UInt32)0x507;
        public static UInt32 NCIDXO_GRP_CHORDLENGTHCALC = (UInt32)0x508;
        public static UInt32 NCIDXO_GRP_ENABLESOFTPOSLIMITS = (UInt32)0x509;
        public static UInt32 NCIDXO_GRP_ITPOVERRIDETYPE = (UInt32)0x50A;
        public static UInt32 NCIDXO_GRP_SAFTABLELENGTH = (UInt32)0x50C;
        public static UInt32 NCIDXP_GRP_DELAUXAXISTB = (UInt32)0x513;
        public static UInt32 NCIDXO_GRP_NOMOTIONWINDOW = (UInt32)0x604;
        public static UInt32 NCIDXO_GRP_NOMOTIONFILTERTIME = (UInt32)0x605;
        public static UInt32 NCIDXO_GRP_DEADTIMECOMPENSATION = (UInt32)0x606;
        public static UInt32 NCIDXO_GRP_FIFODIM = (UInt32)0x701;
        public static UInt32 NCIDXO_GRP_FIFOLEN = (UInt32)0x702;
        public static UInt32 NCIDXO_GRP_FIFOIPOLTYPE = (UInt32)0x703;
        public static UInt32 NCIDXO_GRP_FIFOOVERRIDETYPE = (UInt32)0x704;
        public static UInt32 NCIDXO_GRP_ACS2MCS = (UInt32)0x801;
        public static UInt32 NCIDXO_GRP_MCS2ACS = (UInt32)0x802;

        /// <summary>
        /// Group state offsets 0x1 to 0x12 are single steps. The 0x110 and 0x5xx values below form
        /// separate ranges.
        /// </summary>
        public static UInt32 NCIDXO_GRS_ERROR = (UInt32)0x1;
        public static UInt32 NCIDXO_GRS_MASTERAXIS = (UInt32)0x2;
        public static UInt32 NCIDXO_GRS_SLAVEAXIS = (UInt32)0x3;
        public static UInt32 NCIDXO_GRS_SVBSTATE = (UInt32)0x4;
        public static UInt32 NCIDXO_GRS_SAFSTATE = (UInt32)0x5;
        public static UInt32 NCIDXO_GRS_MOTIONSTATE = (UInt32)0x6;
        public static UInt32 NCIDXO_GRS_SAFSUBSTATE = (UInt32)0x7;
        public static UInt32 NCIDXO_GRS_CALIBRATIONSTATE = (UInt32)0x8;
        public static UInt32 NCIDXO_GRS_COUPLESTATE = (UInt32)0x9;
        public static UInt32 NCIDXO_GRS_COUPLETABLEID = (UInt32)0xA;
        public static UInt32 NCIDXO_GRS_SVBENTRIES = (UInt32)0xB;
        public static UInt32 NCIDXO_GRS_SAFENTRIES = (UInt32)0xC;
        public static UInt32 NCIDXO_GRS_BLOCKNUMBER = (UInt32)0xD;
        public static UInt32 NCIDXO_GRS_SVBFREEENTRIES = (UInt32)0xE;
        public static UInt32 NCIDXO_GRS_SAFFREEENTRIES = (UInt32)0xF;
        public static UInt32 NCIDXO_GRS_CURRENTENTRYINDEX = (UInt32)0x10;
        public static UInt32 NCIDXO_GRS_ESTOPACTIVE = (UInt32)0x11;
        public static UInt32 NCIDXO_GRS_MULTIMASTERSLAVE = (UInt32)0x12;

        /// <summary>
        /// These group state offsets come in runs of five consecutive values (0x541 to 0x545 and
        /// 0x561 to 0x565), one per suffix Q1 to Q5.
        /// </summary>
        public static UInt32 NCIDXO_GRS_DYNRESOLUTION = (UInt32)0x110;
        public static UInt32 NCIDXO_GRS_REMTOTALLENGTH = (UInt32)0x522;
        public static UInt32 NCIDXO_GRS_PROGRAMMEDVELO = (UInt32)0x523;
        public static UInt32 NCIDXO_GRS_3DTARGETPOS = (UInt32)0x530;
        public static UInt32 NCIDXO_GRS_AUXAXISTARGETPOS = (UInt32)0x531;
        public static UInt32 NCIDXO_GRS_GEOINFO_HPARAM = (UInt32)0x532;
        public static UInt32 NCIDXO_GRS_VREDURADIUSQ1 = (UInt32)0x541;
        public static UInt32 NCIDXO_GRS_VREDURADIUSQ2 = (UInt32)0x542;
        public static UInt32 NCIDXO_GRS_VREDURADIUSQ3 = (UInt32)0x543;
        public static UInt32 NCIDXO_GRS_VREDURADIUSQ4 = (UInt32)0x544;
        public static UInt32 NCIDXO_GRS_VREDURADIUSQ5 = (UInt32)0x545;
        public static UInt32 NCIDXO_GRS_3DAXISIDS = (UInt32)0x550;
        public static UInt32 NCIDXO_GRS_AXISIDS = (UInt32)0x552;
        public static UInt32 NCIDXO_GRS_KINEMATICAXISIDS = (UInt32)0x553;
        public static UInt32 NCIDXO_GRS_LOCALDEVIATIONQ1 = (UInt32)0x561;
        public static UInt32 NCIDXO_GRS_LOCALDEVIATIONQ2 = (UInt32)0x562;
        public static UInt32 NCIDXO_GRS_LOCALDEVIATIONQ3 = (UInt32)0x563;
        public static UInt32 NCIDXO_GRS_LOCALDEVIATIONQ4 = (UInt32)0x564;
        public static UInt32 NCIDXO_GRS_LOCALDEVIATIONQ5 = (UInt32)0x565;

        // Group functions
        public static UInt32 NCIDXO_GRF_RESET = (UInt32)0x1;
        /// <summary>
        /// Group function offsets from 0x1 to 0x9 reuse the same numbers as the axis functions
        /// further down. For example, both NCIDXO_GRF_STOP and NCIDXO_AXF_STOP are 0x2.
        /// </summary>
        public static UInt32 NCIDXO_GRF_STOP = (UInt32)0x2;
        public static UInt32 NCIDXO_GRF_CLEAR = (UInt32)0x3;
        public static UInt32 NCIDXO_GRF_EMERGENCYSTOP = (UInt32)0x4;
        public static UInt32 NCIDXO_GRF_PARAMETRIZEDSTOP = (UInt32)0x5;
        public static UInt32 NCIDXO_GRF_STEPONAFTERESTOP = (UInt32)0x6;
        public static UInt32 NCIDXO_GRF_INITIALIZE = (UInt32)0x7;
        public static UInt32 NCIDXO_GRF_INITIALIZECLEARBUF = (UInt32)0x8;
        public static UInt32 NCIDXO_GRF_ORIENTEDSTOP = (UInt32)0x9;
        public static UInt32 NCIDXO_GRF_RELEASEMOTIONLOCK = (UInt32)0x18;
        public static UInt32 NCIDXO_GRF_AXCONFIG = (UInt32)0x50;
        public static UInt32 NCIDXO_GRF_SINGLEAXCONFIG = (UInt32)0x51;
        public static UInt32 NCIDXO_GRF_AXESCONFIG = (UInt32)0x52;
        public static UInt32 NCIDXO_GRF_AXDISCONNECT = (UInt32)0x53;
        public static UInt32 NCIDXO_GRF_KINEMATICAXESCONFIG = (UInt32)0x54;
        public static UInt32 NCIDXO_GRF_FEED = (UInt32)0x60;
        public static UInt32 NCIDXO_GRF_FEED2 = (UInt32)0x61;
        /// <summary>
        /// In this range the group function equals the axis function plus 0x100.
        /// NCIDXO_GRF_CALIBRPTP 0x110 pairs with NCIDXO_AXF_CALIBR 0x10, and NCIDXO_GRF_STARTPTP
        /// 0x120 pairs with NCIDXO_AXF_START 0x20.
        /// </summary>
        public static UInt32 NCIDXO_GRF_CALIBRPTP = (UInt32)0x110;
        public static UInt32 NCIDXO_GRF_NEWTARGPOSPTP = (UInt32)0x111;
        public static UInt32 NCIDXO_GRF_NEWTARGPOSANDVELO = (UInt32)0x112;
        public static UInt32 NCIDXO_GRF_CHANGEDYNAMICPARAM = (UInt32)0x115;
        public static UInt32 NCIDXO_GRF_SETEXTERNALERROR = (UInt32)0x119;
        public static UInt32 NCIDXO_GRF_SETPOSPTP = (UInt32)0x11A;
        public static UInt32 NCIDXO_GRF_SETCALFLAGPTP = (UInt32)0x11B;
        public static UInt32 NCIDXO_GRF_SETACTPOSPTP = (UInt32)0x11C;
        public static UInt32 NCIDXO_GRF_SETDRIVEPOS = (UInt32)0x11D;
        public static UInt32 NCIDXO_GRF_SETENCODERSCALING = (UInt32)0x11E;
        public static UInt32 NCIDXO_GRF_NEWFLYINGPOS = (UInt32)0x11F;
        public static UInt32 NCIDXO_GRF_STARTPTP = (UInt32)0x120;
        public static UInt32 NCIDXO_GRF_STARTEXTPTP = (UInt32)0x121;
        public static UInt32 NCIDXO_GRF_STARTVELOCHANGE = (UInt32)0x122;
        public static UInt32 NCIDXO_GRF_STARTEXTSETVAL = (UInt32)0x123;
        public static UInt32 NCIDXO_GRF_STOPEXTSETVAL = (UInt32)0x124;
        public static UInt32 NCIDXO_GRF_REVERSINGSEQUENCE = (UInt32)0x125;
        public static UInt32 NCIDXO_GRF_STARTDRVOUTPTP = (UInt32)0x126;
        public static UInt32 NCIDXO_GRF_STOPDRVOUTPTP = (UInt32)0x127;
        public static UInt32 NCIDXO_GRF_STARTORCHANGEDRVOUTPTP = (UInt32)0x128;
        public static UInt32 NCIDXO_GRF_JUMPTOOVERRIDE = (UInt32)0x129;
        /// <summary>
        /// The two GFF-named offsets follow the same +0x100 rule: 0x12A pairs with
        /// NCIDXO_AXF_CALCANDSETENCOFFSET 0x2A, and 0x12C with NCIDXO_AXF_SETHOMINGSTATE 0x2C.
        /// </summary>
        public static UInt32 NCIDXO_GFF_CALCANDSETENCOFFSET = (UInt32)0x12A;
        public static UInt32 NCIDXO_GFF_SETHOMINGSTATE = (UInt32)0x12C;
        public static UInt32 NCIDXO_GRF_STARTSCOMP = (UInt32)0x130;
        public static UInt32 NCIDXO_GRF_STOPSCOMP = (UInt32)0x131;
        public static UInt32 NCIDXO_GRF_VELOREVERSINGSEQUENCE = (UInt32)0x132;
        public static UInt32 NCIDXO_GRF_SINUSSEQUENCE = (UInt32)0x133;
        public static UInt32 NCIDXO_GRF_PHASING = (UInt32)0x134;
        public static UInt32 NCIDXO_GRF_CPL = (UInt32)0x140;
        public static UInt32 NCIDXO_GRF_DECPL = (UInt32)0x141;
        public static UInt32 NCIDXO_GRF_CPLCHANGE = (UInt32)0x142;
        public static UInt32 NCIDXO_GRF_TABCPLCHANGE = (UInt32)0x143;
        public static UInt32 NCIDXO_GRF_STOPSLAVE = (UInt32)0x144;
        public static UInt32 NCIDXO_GRF_CPLTAB = (UInt32)0x145;
        public static UInt32 NCIDXO_GRF_TABSLVACTIVCOR = (UInt32)0x146;
        public static UInt32 NCIDXO_GRF_TABSLVLEAVECYC = (UInt32)0x147;
        public static UInt32 NCIDXO_GRF_TABSLVSCALING = (UInt32)0x149;

        public static UInt32 NCIDXO_GRF_CPLSOLOTAB = (UInt32)0x14A;
        public static UInt32 NCIDXO_GRF_CPLSYNCHRONIZING = (UInt32)0x14B;
        public static UInt32 NCIDXO_GRF_CPLLINEARMULTIMASTER = (UInt32)0x14C;
        public static UInt32 NCIDXO_GRF_CAMSCALING = (UInt32)0x14D;

        /// <summary>
        /// The enable and disable offsets keep the +0x100 rule: NCIDXO_GRF_DISABLE 0x150 pairs with
        /// NCIDXO_AXF_DISABLE 0x50, and NCIDXO_GRF_DRIVEENABLE 0x161 with NCIDXO_AXF_DRIVEENABLE
        /// 0x61.
        /// </summary>
        public static UInt32 NCIDXO_GRF_DISABLE = (UInt32)0x150;
        public static UInt32 NCIDXO_GRF_ENABLE = (UInt32)0x151;
        public static UInt32 NCIDXO_GRF_CHANGEAXISCTRLLOOP = (UInt32)0x152;
        public static UInt32 NCIDXO_GRF_DRIVEDISABLE = (UInt32)0x160;
        public static UInt32 NCIDXO_GRF_DRIVEENABLE = (UInt32)0x161;
        public static UInt32 NCIDXO_GRF_RELEASEBRAKE = (UInt32)0x362;

        /// <summary>
        /// The FIFO function offsets share the 0x700 page with the FIFO group parameters (0x701 to
        /// 0x704).
        /// </summary>
        public static UInt32 NCIDXO_GRF_STARTFIFO = (UInt32)0x701;
        public static UInt32 NCIDXO_GRF_WRITEFIFOENTRIES = (UInt32)0x710;
        public static UInt32 NCIDXO_GRF_OVERWRITEFIFOENTRIES = (UInt32)0x711;

        /// <summary>
        /// This is the same value, 0x801, as NCIDXO_GRP_ACS2MCS. Only the function group versus the
        /// parameter group tells them apart.
        /// </summary>
        public static UInt32 NCIDXO_GRF_STARTKINEMATIC = (UInt32)0x801;

        // selection of mapped structured variables for axes
        //
        public static UInt32 NCIDXO_AXmappedENC = (UInt32)0x00010000;
        /// <summary>
        /// These high-word selectors route an axis offset to the axis's encoder (1), controller (2)
        /// or drive (3). OR-ing one onto a sub-object offset builds a mapped axis offset.
        /// 0x00010000 | 0x6 = 0x10006, which is NCIDXO_AXP_SCALE below.
        /// </summary>
        public static UInt32 NCIDXO_AXmappedCTR = (UInt32)0x00020000;
        public static UInt32 NCIDXO_AXmappedDRV = (UInt32)0x00030000;

        // Axis parameters
        public static UInt32 NCIDXO_AXP_PARAMSTRUCT = (UInt32)0x0;
        /// <summary>
        /// Offset 0 selects the whole parameter block. GetNcAxisParam reads from offset 0 and
        /// parses the reply with NCADS_AXISPARAM_STRUCT.
        /// </summary>
        public static UInt32 NCIDXO_AXP_ID = (UInt32)0x1;
        public static UInt32 NCIDXO_AXP_NAME = (UInt32)0x2;
        public static UInt32 NCIDXO_AXP_TYPE = (UInt32)0x3;
        public static UInt32 NCIDXO_AXP_CYCLETIME = (UInt32)0x4;
        public static UInt32 NCIDXO_AXP_UNITNAME = (UInt32)0x5;
        public static UInt32 NCIDXO_AXP_VELOREFSEARCH = (UInt32)0x6;
        public static UInt32 NCIDXO_AXP_VELOSYNCSEARCH = (UInt32)0x7;
        /// <summary>
        /// 0x8 and 0x9 are the literal offsets StartNcAxisManuell reads to get the slow and fast
        /// manual velocity for its manual start types.
        /// </summary>
        public static UInt32 NCIDXO_AXP_VELOSLOWMANUAL = (UInt32)0x8;
        public static UInt32 NCIDXO_AXP_VELOFASTMANUAL = (UInt32)0x9;
        public static UInt32 NCIDXO_AXP_VELOFAST = (UInt32)0xA;
        public static UInt32 NCIDXO_AXP_POSAREAENABLE = (UInt32)0xF;
        public static UInt32 NCIDXO_AXP_POSAREARANGE = (UInt32)0x10;
        public static UInt32 NCIDXO_AXP_MOTCNTRLENABLE = (UInt32)0x11;
        public static UInt32 NCIDXO_AXP_MOTCNTRLTIME = (UInt32)0x12;
        public static UInt32 NCIDXO_AXP_LOOPENABLE = (UInt32)0x13;
        public static UInt32 NCIDXO_AXP_LOOPDISTANCE = (UInt32)0x14;
        public static UInt32 NCIDXO_AXP_TARGETPOSENA = (UInt32)0x15;
        public static UInt32 NCIDXO_AXP_TARGETPOSRANGE = (UInt32)0x16;
        public static UInt32 NCIDXO_AXP_TARGETPOSTIME = (UInt32)0x17;
        public static UInt32 NCIDXO_AXP_PULSDISTPOS = (UInt32)0x18;
        public static UInt32 NCIDXO_AXP_PULSDISTNEG = (UInt32)0x19;
        public static UInt32 NCIDXO_AXP_ERRORREACTIONMODE = (UInt32)0x1A;
        public static UInt32 NCIDXO_AXP_ERRORREACTIONDELAY = (UInt32)0x1B;
        public static UInt32 NCIDXO_AXP_SWITCHTOACTVALUESIFDISABLED = (UInt32)0x1C;
        public static UInt32 NCIDXO_AXP_POSDIFFFADINGACCELERATION = (UInt32)0x1D;
        public static UInt32 NCIDXO_AXP_FASTAXISSTOPSIGNALTYPE = (UInt32)0x1E;
        public static UInt32 NCIDXO_AXP_ALLOWMOTIONCOMMANDSTOSLAVE = (UInt32)0x20;
        public static UInt32 NCIDXO_AXP_ALLOWMOTIONCOMMANDSTOEXTSETGENAXIS = (UInt32)0x21;
        /// <summary>
        /// UNITFLAGS is read as a 4-byte word by StartNcAxisFuncReversing and both
        /// GetNcAxisPositionOnline overloads. They test it against the nUNITFLAGS bits.
        /// </summary>
        public static UInt32 NCIDXO_AXP_UNITFLAGS = (UInt32)0x26;
        public static UInt32 NCIDXO_AXP_VELOMAXIMUM = (UInt32)0x27;
        public static UInt32 NCIDXO_AXP_MOTCNTRLRANGE = (UInt32)0x28;
        public static UInt32 NCIDXO_AXP_PEHCONTROLENA = (UInt32)0x29;
        public static UInt32 NCIDXO_AXP_PEHCONTROLTIME = (UInt32)0x2A;
        public static UInt32 NCIDXO_AXP_BACKLASHCOMPENA = (UInt32)0x2B;
        public static UInt32 NCIDXO_AXP_BACKLASH = (UInt32)0x2C;
        public static UInt32 NCIDXO_AXP_DATAPERSISTENCE = (UInt32)0x30;
        public static UInt32 NCIDXO_AXP_HWAMSADDR = (UInt32)0x31;
        public static UInt32 NCIDXO_AXP_HWCHNNO = (UInt32)0x32;
        public static UInt32 NCIDXO_AXP_APPLICATIONREQUEST = (UInt32)0x33;
        public static UInt32 NCIDXO_AXP_ACCMAXIMUM = (UInt32)0xF1;
        public static UInt32 NCIDXO_AXP_DECMAXIMUM = (UInt32)0xF2;
        public static UInt32 NCIDXO_AXP_ACC = (UInt32)0x101;
        public static UInt32 NCIDXO_AXP_DEC = (UInt32)0x102;
        public static UInt32 NCIDXO_AXP_JERK = (UInt32)0x103;
        public static UInt32 NCIDXO_AXP_DELAY = (UInt32)0x104;
        public static UInt32 NCIDXO_AXP_OVERRIDETYPE = (UInt32)0x105;
        public static UInt32 NCIDXO_AXP_VELOJUMPFACTOR = (UInt32)0x106;
        public static UInt32 NCIDXO_AXP_REDUCTIONFEEDBACK = (UInt32)0x107;
        public static UInt32 NCIDXO_AXP_TOLERANCEBALLAUXAXIS = (UInt32)0x108;
        public static UInt32 NCIDXO_AXP_MAXPOSDEVIATIONAUXAXIS = (UInt32)0x109;
        public static UInt32 NCIDXO_AXP_FASTACC = (UInt32)0x10A;
        public static UInt32 NCIDXO_AXP_FASTDEC = (UInt32)0x10B;
        public static UInt32 NCIDXO_AXP_FASTJERK = (UInt32)0x10C;
        /// <summary>
        /// These offsets carry the encoder selector in the high word, and the low word matches the
        /// encoder's own offset. NCIDXO_AXP_SCALE 0x10006 pairs with NCIDXO_ENCP_SCALE 0x6, and
        /// NCIDXO_AXP_OFFSET 0x10007 pairs with NCIDXO_ENCP_OFFSET 0x7.
        /// </summary>
        public static UInt32 NCIDXO_AXP_SCALE = NCIDXO_AXmappedENC | (UInt32)0x6;
        public static UInt32 NCIDXO_AXP_OFFSET = NCIDXO_AXmappedENC | (UInt32)0x7;
        public static UInt32 NCIDXO_AXP_ENABLESOFTENDMIN = NCIDXO_AXmappedENC | (UInt32)0xB;
        public static UInt32 NCIDXO_AXP_ENABLESOFTENDMAX = NCIDXO_AXmappedENC | (UInt32)0xC;
        public static UInt32 NCIDXO_AXP_SOFTENDMIN = NCIDXO_AXmappedENC | (UInt32)0xD;
        public static UInt32 NCIDXO_AXP_SOFTENDMAX = NCIDXO_AXmappedENC | (UInt32)0xE;
        /// <summary>
        /// These use the controller selector. NCIDXO_AXP_GAINPOS = 0x20000 | 0x102, and its low
        /// word equals NCIDXO_CTRP_GAINP.
        /// </summary>
        public static UInt32 NCIDXO_AXP_ENABLEPOSDIFF = NCIDXO_AXmappedCTR | (UInt32)0x10;
        public static UInt32 NCIDXO_AXP_POSDIFFMAX = NCIDXO_AXmappedCTR | (UInt32)0x12;
        public static UInt32 NCIDXO_AXP_GAINPOS = NCIDXO_AXmappedCTR | (UInt32)0x102;
        /// <summary>
        /// This uses the drive selector: 0x30000 | 0x101 = 0x30101.
        /// </summary>
        public static UInt32 NCIDXO_AXP_VELOREF = NCIDXO_AXmappedDRV | (UInt32)0x101;

        // Axis states
        public static UInt32 NCIDXO_AXS_ONLINESTRUCT = (UInt32)0x0;
        /// <summary>
        /// Offset 0 of the state group is the start of the online block. GetNcAxisStateOnline reads
        /// 256 bytes there, and NCADS_AXISSTATE_ONLINESTRUCT2 parses them.
        /// </summary>
        public static UInt32 NCIDXO_AXS_ERROR = (UInt32)0x1;
        /// <summary>
        /// The actual-position, velocity, acceleration and increment states are encoder-mapped. For
        /// example, NCIDXO_AXS_ACTPOS = 0x10000 | 0x2 = 0x10002.
        /// </summary>
        public static UInt32 NCIDXO_AXS_ACTPOS = NCIDXO_AXmappedENC | (UInt32)0x2;
        public static UInt32 NCIDXO_AXS_ACTVELO = NCIDXO_AXmappedENC | (UInt32)0x5;
        public static UInt32 NCIDXO_AXS_ACTACC = NCIDXO_AXmappedENC | (UInt32)0x6;
        public static UInt32 NCIDXO_AXS_MODULOACTPOS = NCIDXO_AXmappedENC | (UInt32)0x3;
        public static UInt32 NCIDXO_AXS_MODULOACTTURNS = NCIDXO_AXmappedENC | (UInt32)0x4;
        public static UInt32 NCIDXO_AXS_ACTINCREMENTS = NCIDXO_AXmappedENC | (UInt32)0x7;
        public static UInt32 NCIDXO_AXS_SETTASKCYCLE = (UInt32)0x9;
        public static UInt32 NCIDXO_AXS_SETPOS = (UInt32)0xA;
        public static UInt32 NCIDXO_AXS_MODULOSETPOS = (UInt32)0xB;
        public static UInt32 NCIDXO_AXS_MODULOSETTURNS = (UInt32)0xC;
        public static UInt32 NCIDXO_AXS_SETDIR = (UInt32)0xD;
        public static UInt32 NCIDXO_AXS_SETVELO = (UInt32)0xE;
        public static UInt32 NCIDXO_AXS_SETACC = (UInt32)0xF;
        public static UInt32 NCIDXO_AXS_SETJERK = (UInt32)0x10;
        public static UInt32 NCIDXO_AXS_SETTORQUE = (UInt32)0x11;
        public static UInt32 NCIDXO_AXS_SETCOUPLINGFACTOR = (UInt32)0x12;
        public static UInt32 NCIDXO_AXS_TARGETPOSITION = (UInt32)0x13;
        public static UInt32 NCIDXO_AXS_REMAININGTIMEANDPOS = (UInt32)0x14;
        public static UInt32 NCIDXO_AXS_SETCMDNO = (UInt32)0x15;
        public static UInt32 NCIDXO_AXS_LASTPOSITIONINGTIME = (UInt32)0x16;
        public static UInt32 NCIDXO_AXS_SETOVERRIDE = (UInt32)0x17;
        public static UInt32 NCIDXO_AXS_READSTOPINFO = (UInt32)0x18;
        public static UInt32 NCIDXO_AXS_SETTASKCYCLE_WITHOUTCORR = (UInt32)0x19;
        public static UInt32 NCIDXO_AXS_SETPOS_WITHOUTCORR = (UInt32)0x1A;
        public static UInt32 NCIDXO_AXS_SETVELO_WITHOUTCORR = (UInt32)0x1E;
        public static UInt32 NCIDXO_AXS_SETACC_WITHOUTCORR = (UInt32)0x1F;
        /// <summary>
        /// The WITHOUTCORR variants sit at 0x19 to 0x1F and are listed out of numeric order. 0x1D
        /// is declared after 0x1E and 0x1F.
        /// </summary>
        public static UInt32 NCIDXO_AXS_SETDIR_WITHOUTCORR = (UInt32)0x1D;
        public static UInt32 NCIDXO_AXS_COUPLESTATE = (UInt32)0x20;
        public static UInt32 NCIDXO_AXS_CPLPARAMS = (UInt32)0x22;
        public static UInt32 NCIDXO_AXS_CPLFACTOR = (UInt32)0x23;
        public static UInt32 NCIDXO_AXS_AXISCTRLLOOPIDX = (UInt32)0x24;
        public static UInt32 NCIDXO_AXS_AXISSETPOINTGENIDX = (UInt32)0x25;
        public static UInt32 NCIDXO_AXS_CPLCHARACVALUES = (UInt32)0x26;
        public static UInt32 NCIDXO_AXS_CAMINFO = (UInt32)0x27;
        public static UInt32 NCIDXO_AXS_MULTICAMSTATUS = (UInt32)0x28;
        public static UInt32 NCIDXO_AXS_ERRORPREWARNING = (UInt32)0x29;
        public static UInt32 NCIDXO_AXS_POSDIFFFADINGSTATEPOS = (UInt32)0x2A;
        public static UInt32 NCIDXO_AXS_POSDIFFFADINGSTATEVELO = (UInt32)0x2B;
        public static UInt32 NCIDXO_AXS_POSDIFFFADINGSTATEACC = (UInt32)0x2C;
        public static UInt32 NCIDXO_AXS_INITIALIZECOMMANDCOUNTER = (UInt32)0x2D;
        public static UInt32 NCIDXO_AXS_RESETCOMMANDCOUNTER = (UInt32)0x2E;
        /// <summary>
        /// The position difference is a controller-mapped state: 0x20000 | 0xF = 0x2000F.
        /// </summary>
        public static UInt32 NCIDXO_AXS_POSDIFF = NCIDXO_AXmappedCTR | (UInt32)0xF;

        // Axis functions
        public static UInt32 NCIDXO_AXF_RESET = (UInt32)0x1;
        /// <summary>
        /// StopNcAxis sends this offset, with a single zero byte, to NCIDXG_AXFUNCS plus the axis
        /// id. ResetNcAxis does the same with NCIDXO_AXF_RESET.
        /// </summary>
        public static UInt32 NCIDXO_AXF_STOP = (UInt32)0x2;
        public static UInt32 NCIDXO_AXF_CLEAR = (UInt32)0x3;
        public static UInt32 NCIDXO_AXF_EMERGENCYSTOP = (UInt32)0x4;
        public static UInt32 NCIDXO_AXF_PARAMETRIZEDSTOP = (UInt32)0x5;
        public static UInt32 NCIDXO_AXF_INITIALIZE = (UInt32)0x7;
        public static UInt32 NCIDXO_AXF_ORIENTEDSTOP = (UInt32)0x9;
        public static UInt32 NCIDXO_AXF_CALIBR = (UInt32)0x10;
        public static UInt32 NCIDXO_AXF_NEWTARGPOS = (UInt32)0x11;
        public static UInt32 NCIDXO_AXF_NEWTARGPOSANDVELO = (UInt32)0x12;
        public static UInt32 NCIDXO_AXF_CHANGEDYNAMICPARAM = (UInt32)0x15;
        public static UInt32 NCIDXO_AXF_UNIVERSALSTART = (UInt32)0x16;
        public static UInt32 NCIDXO_AXF_DECPLUNIVERSALSTART = (UInt32)0x17;
        public static UInt32 NCIDXO_AXF_RELEASEMOTIONLOCK = (UInt32)0x18;
        public static UInt32 NCIDXO_AXF_SETEXTERNALERROR = (UInt32)0x19;
        public static UInt32 NCIDXO_AXF_SETPOS = (UInt32)0x1A;
        public static UInt32 NCIDXO_AXF_SETCALFLAG = (UInt32)0x1B;
        public static UInt32 NCIDXO_AXF_SETACTPOS = (UInt32)0x1C;
        public static UInt32 NCIDXO_AXF_SETDRIVEPOS = (UInt32)0x1D;
        public static UInt32 NCIDXO_AXF_SETENCODERSCALING = (UInt32)0x1E;
        /// <summary>
        /// SetNcAxisActaulPosition sends this offset with the 32-byte payload from
        /// NCADS_NEWFLYINGPOS.GetBytes.
        /// </summary>
        public static UInt32 NCIDXO_AXF_NEWFLYINGPOS = (UInt32)0x1F;
        /// <summary>
        /// StartNcAxisManuell sends this offset with the 24-byte NCADS_START1D payload.
        /// </summary>
        public static UInt32 NCIDXO_AXF_START = (UInt32)0x20;
        public static UInt32 NCIDXO_AXF_STARTEXT = (UInt32)0x21;
        public static UInt32 NCIDXO_AXF_STARTVELOCHANGE = (UInt32)0x22;
        public static UInt32 NCIDXO_AXF_STARTEXTSETVAL = (UInt32)0x23;
        public static UInt32 NCIDXO_AXF_STOPEXTSETVAL = (UInt32)0x24;
        /// <summary>
        /// StartNcAxisFuncReversing sends this offset with the 40-byte NCADS_REVERSINGSEQUENCE
        /// payload.
        /// </summary>
        public static UInt32 NCIDXO_AXF_REVERSINGSEQUENCE = (UInt32)0x25;
        public static UInt32 NCIDXO_AXF_STARTDRVOUT = (UInt32)0x26;
        /// <summary>
        /// StopNcAxisFunc sends this offset with a one-byte zero payload.
        /// </summary>
        public static UInt32 NCIDXO_AXF_STOPDRVOUT = (UInt32)0x27;
        public static UInt32 NCIDXO_AXF_STARTORCHANGEDRVOUT = (UInt32)0x28;
        public static UInt32 NCIDXO_AXF_JUMPTOOVERRIDE = (UInt32)0x29;
        public static UInt32 NCIDXO_AXF_CALCANDSETENCOFFSET = (UInt32)0x2A;
        public static UInt32 NCIDXO_AXF_STOPEXTSETVALANDCONTINUE = (UInt32)0x2B;
        public static UInt32 NCIDXO_AXF_SETHOMINGSTATE = (UInt32)0x2C;
        public static UInt32 NCIDXO_AXF_STARTSCOM = (UInt32)0x30;
        public static UInt32 NCIDXO_AXF_STOPSCOM = (UInt32)0x31;
        public static UInt32 NCIDXO_AXF_VELOREVERSINGSEQUENCE = (UInt32)0x32;
        public static UInt32 NCIDXO_AXF_SINUSSEQUENCE = (UInt32)0x33;
        public static UInt32 NCIDXO_AXF_PHASING = (UInt32)0x34;
        public static UInt32 NCIDXO_AXF_CPL = (UInt32)0x40;
        public static UInt32 NCIDXO_AXF_DECPL = (UInt32)0x41;
        public static UInt32 NCIDXO_AXF_CPLCHANGE = (UInt32)0x42;
        public static UInt32 NCIDXO_AXF_TABCPLCHANGE = (UInt32)0x43;
        public static UInt32 NCIDXO_AXF_STOPSLAVE = (UInt32)0x44;
        public static UInt32 NCIDXO_AXF_CPLTAB = (UInt32)0x45;
        public static UInt32 NCIDXO_AXF_TABSLVACTIVCOR = (UInt32)0x46;
        public static UInt32 NCIDXO_AXF_TABSLVLEAVECYC = (UInt32)0x47;
        public static UInt32 NCIDXO_AXF_TABSLVCOROFFSET = (UInt32)0x48;
        public static UInt32 NCIDXO_AXF_TABSLVSCALING = (UInt32)0x49;
        public static UInt32 NCIDXO_AXF_CPLSOLOTAB = (UInt32)0x4A;
        public static UInt32 NCIDXO_AXF_CPLSYNCHRONIZING = (UInt32)0x4B;
        public static UInt32 NCIDXO_AXF_CPLLINEARMULTIMASTER = (UInt32)0x4C;
        public static UInt32 NCIDXO_AXF_CAMSCALING = (UInt32)0x4D;
        public static UInt32 NCIDXO_AXF_DISABLE = (UInt32)0x50;
        public static UInt32 NCIDXO_AXF_ENABLE = (UInt32)0x51;
        public static UInt32 NCIDXO_AXF_CHANGEAXISCTRLLOOP = (UInt32)0x52;
        public static UInt32 NCIDXO_AXF_DRIVEDISABLE = (UInt32)0x60;
        public static UInt32 NCIDXO_AXF_DRIVEENABLE = (UInt32)0x61;
        public static UInt32 NCIDXO_AXF_RELEASEBRAKE = (UInt32)0x62;
        public static UInt32 NCIDXO_AXF_RECONFIGURATE = (UInt32)0x70;

        // Encoder
        public static UInt32 NCIDXO_ENCP_OFFSET = (UInt32)0x7;
        /// <summary>
        /// The encoder's own offsets 0x6 and 0x7 are the low words of the mapped axis offsets
        /// NCIDXO_AXP_SCALE and NCIDXO_AXP_OFFSET.
        /// </summary>
        public static UInt32 NCIDXO_ENCP_SCALE = (UInt32)0x6;
        public static UInt32 NCIDXO_ENCP_SCALE_NUMERATOR = (UInt32)0x23;
        public static UInt32 NCIDXO_ENCP_SCALE_DENOMINATOR = (UInt32)0x24;
        public static UInt32 NCIDXO_ENCP_SCALE_FACTORS = (UInt32)0x25;

        /// <summary>
        /// The external-latch state offsets run from 0x200 to 0x208. Separate positive and negative
        /// variants follow at 0x210 and 0x211.
        /// </summary>
        public static UInt32 NCIDXO_ENCS_READPOSITIONBUFFER = (UInt32)0x16;
        public static UInt32 NCIDXO_ENCS_EXTLATCHSTATE = (UInt32)0x200;
        public static UInt32 NCIDXO_ENCS_EXTLATCHACTIVE = (UInt32)0x201;
        public static UInt32 NCIDXO_ENCS_EXTLATCHVALID = (UInt32)0x202;
        public static UInt32 NCIDXO_ENCS_EXTLATCHHARDINC = (UInt32)0x203;
        public static UInt32 NCIDXO_ENCS_EXTLATCHSOFTINC = (UInt32)0x204;
        public static UInt32 NCIDXO_ENCS_EXTLATCHPOS = (UInt32)0x205;
        public static UInt32 NCIDXO_ENCS_EXTLATCHDELTAHARDINC = (UInt32)0x206;
        public static UInt32 NCIDXO_ENCS_EXTLATCHDELTASOFTINC = (UInt32)0x207;
        public static UInt32 NCIDXO_ENCS_EXTLATCHDELTAPOS = (UInt32)0x208;
        public static UInt32 NCIDXO_ENCS_EXTLATCHACTIVE_POS = (UInt32)0x210;
        public static UInt32 NCIDXO_ENCS_EXTLATCHACTIVE_NEG = (UInt32)0x211;

        public static UInt32 NCIDXO_ENCF_SETPOS = (UInt32)0x1A;
        /// <summary>
        /// ReInitEncActaulPosition writes this offset with no payload data.
        /// </summary>
        public static UInt32 NCIDXO_ENCF_REINITIALIZEPOS = (UInt32)0x1B;
        public static UInt32 NCIDXO_ENCF_NEWFLYINGPOS = (UInt32)0x1F;
        public static UInt32 NCIDXO_ENCF_ACTTOUCHPROBE = (UInt32)0x200;
        public static UInt32 NCIDXO_ENCF_ACTEXTLATCH = (UInt32)0x201;
        /// <summary>
        /// Two pairs here share a value. ACTEXTLATCH and ACTEXTLATCH_POS are both 0x201, and
        /// DEACTTOUCHPROBE and DEACTEXTLATCH are both 0x205. A lookup from value back to name
        /// cannot tell them apart.
        /// </summary>
        public static UInt32 NCIDXO_ENCF_ACTEXTLATCH_POS = (UInt32)0x201;
        public static UInt32 NCIDXO_ENCF_ACTEXTLATCH_NEG = (UInt32)0x202;
        public static UInt32 NCIDXO_ENCF_DEACTTOUCHPROBE = (UInt32)0x205;
        public static UInt32 NCIDXO_ENCF_DEACTEXTLATCH = (UInt32)0x205;
        public static UInt32 NCIDXO_ENCF_SETEXTLATCH = (UInt32)0x210;

        // Controller
        public static UInt32 NCIDXO_CTRP_AUTOOFFSETENA = (UInt32)0x10;
        public static UInt32 NCIDXO_CTRP_AUTOOFFSETHOLD = (UInt32)0x11;
        public static UInt32 NCIDXO_CTRP_AUTOOFFSETFADE = (UInt32)0x12;
        public static UInt32 NCIDXO_CTRP_CTRLOUTPUTLIMIT = (UInt32)0x100;
        /// <summary>
        /// The controller offsets group by hundreds: 0x1xx position loop, 0x2xx velocity loop and
        /// 0x25x observer. 0x102 is also the low word of NCIDXO_AXP_GAINPOS.
        /// </summary>
        public static UInt32 NCIDXO_CTRP_GAINP = (UInt32)0x102;
        public static UInt32 NCIDXO_CTRP_TNP = (UInt32)0x103;
        public static UInt32 NCIDXO_CTRP_TVP = (UInt32)0x104;
        public static UInt32 NCIDXO_CTRP_TDP = (UInt32)0x105;
        public static UInt32 NCIDXO_CTRP_GAINPEXT = (UInt32)0x106;
        public static UInt32 NCIDXO_CTRP_VELOPEXT = (UInt32)0x107;
        public static UInt32 NCIDXO_CTRP_KAP = (UInt32)0x108;
        public static UInt32 NCIDXO_CTRP_KCP = (UInt32)0x10F;
        public static UInt32 NCIDXO_CTRP_POSFILTERTIME = (UInt32)0x120;
        public static UInt32 NCIDXO_CTRP_GAINV = (UInt32)0x202;
        public static UInt32 NCIDXO_CTRP_TNV = (UInt32)0x203;
        public static UInt32 NCIDXO_CTRP_TVV = (UInt32)0x204;
        public static UInt32 NCIDXO_CTRP_TDV = (UInt32)0x205;
        public static UInt32 NCIDXO_CTRP_ILIMITV = (UInt32)0x206;
        public static UInt32 NCIDXO_CTRP_DLIMITV = (UInt32)0x207;
        public static UInt32 NCIDXO_CTRP_VELOPT2FILTERTIME = (UInt32)0x220;
        public static UInt32 NCIDXO_CTRP_VELOFILTERTIME = (UInt32)0x221;
        public static UInt32 NCIDXO_CTRP_OBSERVERMODE = (UInt32)0x250;
        public static UInt32 NCIDXO_CTRP_MOTORTORQUECONSTANT = (UInt32)0x251;
        public static UInt32 NCIDXO_CTRP_MOTORMOMENTOFINERTIA = (UInt32)0x252;
        public static UInt32 NCIDXO_CTRP_BANDWIDTH = (UInt32)0x253;
        public static UInt32 NCIDXO_CTRP_CORRECTIONFACTOR = (UInt32)0x254;
        public static UInt32 NCIDXO_CTRP_ORDER1FILTERTIMECONST = (UInt32)0x255;

        // Drive
        public static UInt32 NCIDXO_DRVP_SCALEFACTORACTTORQUE = (UInt32)0x31;
        public static UInt32 NCIDXO_DRVP_FILTERTIMEACTTORQUE = (UInt32)0x32;
        public static UInt32 NCIDXO_DRVP_FILTERTIMEACTTORQUEDERIVATIVE = (UInt32)0x33;
        /// <summary>
        /// This is a drive function offset declared among the drive parameters. Its name prefix
        /// DRVF, not DRVP, marks the difference.
        /// </summary>
        public static UInt32 NCIDXO_DRVF_REMOVEANDDELETETAB = (UInt32)0x102;

        // Tabular object
        public static UInt32 NCIDXO_TABP_ID = (UInt32)0x1;
        /// <summary>
        /// Tabular parameter offsets. Offsets 0x1 to 0x4 cover identity, and 0x10 and above cover
        /// table size and content.
        /// </summary>
        public static UInt32 NCIDXO_TABP_NAME = (UInt32)0x2;
        public static UInt32 NCIDXO_TABP_SUBTYPE = (UInt32)0x3;
        public static UInt32 NCIDXO_TABP_MAINTYPE = (UInt32)0x4;
        public static UInt32 NCIDXO_TABP_ROWS = (UInt32)0x10;
        public static UInt32 NCIDXO_TABP_COLS = (UInt32)0x11;
        public static UInt32 NCIDXO_TABP_ELEMENTS = (UInt32)0x12;
        public static UInt32 NCIDXO_TABP_STEPSIZE = (UInt32)0x13;
        public static UInt32 NCIDXO_TABP_MASTERPERIOD = (UInt32)0x14;
        public static UInt32 NCIDXO_TABP_SDIFFPERMPERIOD = (UInt32)0x15;
        public static UInt32 NCIDXO_TABP_SLAVEPERIOD = (UInt32)0x16;
        public static UInt32 NCIDXO_TABP_CAMONLINECHANGEMODE = (UInt32)0x1A;
        public static UInt32 NCIDXO_TABP_ELEMENT = (UInt32)0x20;
        public static UInt32 NCIDXO_TABP_READSLAVEPOS = (UInt32)0x21;
        public static UInt32 NCIDXO_TABP_READMOTIONFUNCVALUES = (UInt32)0x22;
        public static UInt32 NCIDXO_TABP_READSLAVEVALUES = (UInt32)0x23;
        public static UInt32 NCIDXO_TABP_READMASTERPOSITIONS = (UInt32)0x24;
        public static UInt32 NCIDXO_TABP_CHARACTERISTICVALUES = (UInt32)0x50;
        /// <summary>
        /// The row and column selectors use the top byte (0x01, 0x02, 0x05, 0x06), above every
        /// other tabular offset.
        /// </summary>
        public static UInt32 NCIDXO_TABP_ROW = (UInt32)0x01000000;
        public static UInt32 NCIDXO_TABP_COL = (UInt32)0x02000000;
        public static UInt32 NCIDXO_TABP_MOTIONFUNC_ROW = (UInt32)0x05000000;
        public static UInt32 NCIDXO_TABP_MOTIONFUNC_COL = (UInt32)0x06000000;

        public static UInt32 NCIDXO_TABS_USERCOUNTER = (UInt32)0xA;

        /// <summary>
        /// The tabular function offsets put the operation in the high word: create 1, delete 2,
        /// initialize 3. NCIDXO_TABF_CREATE and NCIDXO_TABF_CREATE_CAMMING are both 0x00010000, and
        /// the other create variants differ in the low word (0x1, 0x10).
        /// </summary>
        public static UInt32 NCIDXO_TABF_CREATE = (UInt32)0x00010000;
        public static UInt32 NCIDXO_TABF_CREATE_CAMMING = (UInt32)0x00010000;
        public static UInt32 NCIDXO_TABF_CREATE_CHARACTERISTIC = (UInt32)0x00010001;
        public static UInt32 NCIDXO_TABF_CREATE_MOTIONFUNCTION = (UInt32)0x00010010;
        public static UInt32 NCIDXO_TABF_DELETE = (UInt32)0x00020000;
        public static UInt32 NCIDXO_TABF_INITIALIZE = (UInt32)0x00030000;

        /// <summary>
        /// Parses the axis parameter block returned by GetNcAxisParam into public fields. Each
        /// field is read from a fixed byte offset with BitConverter, which uses host byte order.
        /// The constructor does all the work, and nothing is written back.
        /// </summary>
        public class NCADS_AXISPARAM_STRUCT
        {
            /// <summary>
            /// Holds the same array the caller passed in. Assigning an array copies the reference,
            /// not the bytes.
            /// </summary>
            private byte[] arrByte;
            public NCADS_AXISPARAM_STRUCT(byte[] arrByte)
            {
                this.arrByte = arrByte;
                // For a null buffer or one shorter than 648 bytes, no field is set. Numbers stay 0
                // and the four name arrays stay null, so a null sAxisName is the way to detect an
                // unparsed block.
                if (arrByte != null)
                {
                    // 648 is the end of the last field read: fDecelerationMaximum occupies bytes
                    // 640 to 647. Longer buffers, such as the 1024 bytes GetNcAxisParam requests,
                    // are accepted, and the extra bytes are ignored.
                    if (arrByte.Length >= 648)
                    {
                        nAxisId = BitConverter.ToUInt32(arrByte, 0);
                        nAxisType = BitConverter.ToUInt32(arrByte, 4);
                        // The 32 name bytes (offsets 8 to 39) are copied raw and not decoded to a
                        // string, so any padding bytes remain in the array.
                        sAxisName = new byte[32];
                        for (int index = 0; index < 32; index++)
                        {
                            sAxisName[index] = arrByte[index + 8];
                        }

                        // The cycle time starts at 40, right after the 8-byte header and the
                        // 32-byte name.
                        fAxisCycleTime = BitConverter.ToDouble(arrByte, 40);
                        // A 16-bit flag at 48 is followed by a double at 56, so bytes 50 to 55 are
                        // skipped. The same flag-then-padded-double pattern repeats at 64/72,
                        // 80/88, 96/104, 168/176 and 184/192, keeping every double on an 8-byte
                        // boundary.
                        bEnablePositionAreaControl = BitConverter.ToUInt16(arrByte, 48);
                        fPositionAreaControlRange = BitConverter.ToDouble(arrByte, 56);
                        bEnableMotionControl = BitConverter.ToUInt16(arrByte, 64);
                        fMotionControlTime = BitConverter.ToDouble(arrByte, 72);
                        bEnableLoop = BitConverter.ToUInt16(arrByte, 80);
                        fLoopDistance = BitConverter.ToDouble(arrByte, 88);
                        bEnableTargetPosControl = BitConverter.ToUInt16(arrByte, 96);
                        fTargetPosControlRange = BitConverter.ToDouble(arrByte, 104);
                        fTargetPosControlTime = BitConverter.ToDouble(arrByte, 112);
                        fVeloMaximum = BitConverter.ToDouble(arrByte, 120);
                        fRefVeloSearch = BitConverter.ToDouble(arrByte, 128);
                        fRefVeloSync = BitConverter.ToDouble(arrByte, 136);
                        fVeloSlowManual = BitConverter.ToDouble(arrByte, 144);
                        fVeloFastManual = BitConverter.ToDouble(arrByte, 152);
                        fMotionControlRange = BitConverter.ToDouble(arrByte, 160);
                        bEnablePEHTimeControl = BitConverter.ToUInt16(arrByte, 168);
                        fPEHControlTime = BitConverter.ToDouble(arrByte, 176);
                        bEnableBacklashCompensation = BitConverter.ToUInt16(arrByte, 184);
                        fBacklash = BitConverter.ToDouble(arrByte, 192);
                        // This copies 24 raw bytes from 200 to 223. The two 16-bit fields that
                        // follow start at exactly 224.
                        sAmsNetId = new byte[24];
                        for (int index = 0; index < 24; index++)
                        {
                            sAmsNetId[index] = arrByte[index + 200];
                        }

                        // The port and channel number fill bytes 224 to 227. The next double
                        // starts at 232, leaving 228 to 231 unused.
                        nPort = BitConverter.ToUInt16(arrByte, 224);
                        nChnNo = BitConverter.ToUInt16(arrByte, 226);
                        fAccelerationDefault = BitConverter.ToDouble(arrByte, 232);
                        fDecelerationDefault = BitConverter.ToDouble(arrByte, 240);
                        fJerkDefault = BitConverter.ToDouble(arrByte, 248);
                        // The encoder section starts at 256 with id and type, followed by its
                        // 32-byte name at 264 to 295.
                        nEncId = BitConverter.ToUInt32(arrByte, 256);
                        nEncType = BitConverter.ToUInt32(arrByte, 260);
                        sEncName = new byte[32];
                        for (int index = 0; index < 32; index++)
                        {
                            sEncName[index] = arrByte[index + 264];
                        }

                        fEncScaleFactorNumerator = BitConverter.ToDouble(arrByte, 296);
                        fEncScaleFactorDenominator = BitConverter.ToDouble(arrByte, 304);
                        fEncScaleFactor = BitConverter.ToDouble(arrByte, 312);
                        fEncOffset = BitConverter.ToDouble(arrByte, 320);
                        bEncIsInverse = BitConverter.ToUInt16(arrByte, 328);
                        fEncModuloFactor = BitConverter.ToDouble(arrByte, 336);
                        // nEncMode (344 to 347) is followed by two 16-bit flags at 348 and 350,
                        // which together fill exactly up to the double at 352.
                        nEncMode = BitConverter.ToUInt32(arrByte, 344);
                        bEncEnableSoftEndMinControl = BitConverter.ToUInt16(arrByte, 348);
                        bEncEnableSoftEndMaxControl = BitConverter.ToUInt16(arrByte, 350);
                        fEncSoftEndMin = BitConverter.ToDouble(arrByte, 352);
                        fEncSoftEndMax = BitConverter.ToDouble(arrByte, 360);
                        nEncMaxIncrement = BitConverter.ToUInt32(arrByte, 368);
                        nEncRefSoftSyncMask = BitConverter.ToUInt32(arrByte, 372);
                        // The 16-bit flag at 376 is followed by a 4-byte value at 380, so bytes
                        // 378 and 379 are skipped to keep the 4-byte field aligned.
                        bEncEnablePosCorrection = BitConverter.ToUInt16(arrByte, 376);
                        nEncReferenceSystem = BitConverter.ToUInt32(arrByte, 380);
                        fEncPosCorrectionFilterTime = BitConverter.ToDouble(arrByte, 384);
                        bEncRefSearchInverse = BitConverter.ToUInt16(arrByte, 392);
                        bEncRefSyncInverse = BitConverter.ToUInt16(arrByte, 394);
                        nEncRefMode = BitConverter.ToUInt32(arrByte, 396);
                        fEncRefPosition = BitConverter.ToDouble(arrByte, 400);
                        // The controller section starts at 408 with id and type, followed by its
                        // 32-byte name at 416 to 447.
                        nCtrlId = BitConverter.ToUInt32(arrByte, 408);
                        nCtrlType = BitConverter.ToUInt32(arrByte, 412);
                        sCtrlName = new byte[32];
                        for (int index = 0; index < 32; index++)
                        {
                            sCtrlName[index] = arrByte[index + 416];
                        }

                        // The two 16-bit flags at 448 and 450 are followed by a double at 456,
                        // leaving 452 to 455 unused.
                        bCtrlEnablePosDiffControl = BitConverter.ToUInt16(arrByte, 448);
                        bCtrlEnableVeloDiffControl = BitConverter.ToUInt16(arrByte, 450);
                        fCtrlPosDiffMax = BitConverter.ToDouble(arrByte, 456);
                        fCtrlPosDiffMaxTime = BitConverter.ToDouble(arrByte, 464);
                        fCtrlPosKp = BitConverter.ToDouble(arrByte, 472);
                        fCtrlPosTn = BitConverter.ToDouble(arrByte, 480);
                        fCtrlPosTv = BitConverter.ToDouble(arrByte, 488);
                        fCtrlPosTd = BitConverter.ToDouble(arrByte, 496);
                        fCtrlPosExtKp = BitConverter.ToDouble(arrByte, 504);
                        fCtrlPosExtVelo = BitConverter.ToDouble(arrByte, 512);
                        fCtrlAccKa = BitConverter.ToDouble(arrByte, 520);
                        // The drive section starts at 528 with id and type, followed by its
                        // 32-byte name at 536 to 567.
                        nDriveId = BitConverter.ToUInt32(arrByte, 528);
                        nDriveType = BitConverter.ToUInt32(arrByte, 532);
                        sDriveName = new byte[32];
                        for (int index = 0; index < 32; index++)
                        {
                            sDriveName[index] = arrByte[index + 536];
                        }

                        // The 16-bit flag at 568 is followed by a 4-byte word at 572, so 570 and
                        // 571 are skipped.
                        bDriveIsInverse = BitConverter.ToUInt16(arrByte, 568);
                        nDriveControlDWord = BitConverter.ToUInt32(arrByte, 572);
                        fDriveVeloReferenz = BitConverter.ToDouble(arrByte, 576);
                        fDriveOutputReferenz = BitConverter.ToDouble(arrByte, 584);
                        fDriveOutputScaleFactorAcc = BitConverter.ToDouble(arrByte, 592);
                        fDriveOutputScaleFactorTorque = BitConverter.ToDouble(arrByte, 600);
                        fDriveInputScaleFactorTorque = BitConverter.ToDouble(arrByte, 608);
                        fDriveInputFilterTimeTorque = BitConverter.ToDouble(arrByte, 616);
                        fDriveInputFilterTimeTorqueDerivative = BitConverter.ToDouble(arrByte, 624);
                        fAccelerationMaximum = BitConverter.ToDouble(arrByte, 632);
                        fDecelerationMaximum = BitConverter.ToDouble(arrByte, 640);   
                    }
                }
            }
            /// <summary>
            /// The fields keep the wire types. The 16-bit flags stay UInt16 rather than bool, and
            /// names stay byte arrays, so callers interpret them themselves.
            /// </summary>
            public uint nAxisId;
            public uint nAxisType;
            public byte[]
                sAxisName;
            public double fAxisCycleTime;
            public UInt16 bEnablePositionAreaControl;
            public double fPositionAreaControlRange;
            public UInt16 bEnableMotionControl;
            public double fMotionControlTime;
            public UInt16 bEnableLoop;
            public double fLoopDistance;
            public UInt16 bEnableTargetPosControl;
            public double fTargetPosControlRange;
            public double fTargetPosControlTime;
            public double fVeloMaximum;
            public double fRefVeloSearch;
            public double fRefVeloSync;
            public double fVeloSlowManual;
            public double fVeloFastManual;
            public double fMotionControlRange;
            public UInt16 bEnablePEHTimeControl;
            public double fPEHControlTime;
            public UInt16 bEnableBacklashCompensation;
            public double fBacklash;
            public byte[]
                sAmsNetId;
            public UInt16 nPort;
            public UInt16 nChnNo;
            public double fAccelerationDefault;
            public double fDecelerationDefault;
            public double fJerkDefault;
            public uint nEncId;
            public uint nEncType;
            public byte[]
                sEncName;
            public double fEncScaleFactorNumerator;
            public double fEncScaleFactorDenominator;
            public double fEncScaleFactor;
            public double fEncOffset;
            public UInt16 bEncIsInverse;
            public double fEncModuloFactor;
            public uint nEncMode;
            public UInt16 bEncEnableSoftEndMinControl;
            public UInt16 bEncEnableSoftEndMaxControl;
            public double fEncSoftEndMin;
            public double fEncSoftEndMax;
            public uint nEncMaxIncrement;
            public uint nEncRefSoftSyncMask;
            public UInt16 bEncEnablePosCorrection;
            public uint nEncReferenceSystem;
            public double fEncPosCorrectionFilterTime;
            public UInt16 bEncRefSearchInverse;
            public UInt16 bEncRefSyncInverse;
            public uint nEncRefMode;
            public double fEncRefPosition;
            public uint nCtrlId;
            public uint nCtrlType;
            public byte[]
                sCtrlName;
            public UInt16 bCtrlEnablePosDiffControl;
            public UInt16 bCtrlEnableVeloDiffControl;
            public double fCtrlPosDiffMax;
            public double fCtrlPosDiffMaxTime;
            public double fCtrlPosKp;
            public double fCtrlPosTn;
            public double fCtrlPosTv;
            public double fCtrlPosTd;
            public double fCtrlPosExtKp;
            public double fCtrlPosExtVelo;
            public double fCtrlAccKa;
            public uint nDriveId;
            public uint nDriveType;
            public byte[]
                sDriveName;
            public UInt16 bDriveIsInverse;
            public uint nDriveControlDWord;
            public double fDriveVeloReferenz;
            public double fDriveOutputReferenz;
            public double fDriveOutputScaleFactorAcc;
            public double fDriveOutputScaleFactorTorque;
            public double fDriveInputScaleFactorTorque;
            public double fDriveInputFilterTimeTorque;
            public double fDriveInputFilterTimeTorqueDerivative;
            public double fAccelerationMaximum;
            public double fDecelerationMaximum;
        }


        /// <summary>
        /// Parses the 256-byte online state block read by GetNcAxisStateOnline into public fields
        /// at fixed offsets, in host byte order.
        /// </summary>
        public class NCADS_AXISSTATE_ONLINESTRUCT2
        {
            /// <summary>
            /// Keeps the caller's array by reference, and nothing in the class reads it after
            /// construction.
            /// </summary>
            private byte[] arrByte;

            public NCADS_AXISSTATE_ONLINESTRUCT2(byte[] arrByte)
            {
                this.arrByte = arrByte;
                if (arrByte != null)
                {
                    // Parsing runs only for buffers of at least 164 bytes. The fields read end at
                    // byte 160 (fActTorque at 152 to 159). On a null or shorter buffer every field
                    // stays 0.
                    if (arrByte.Length >= 164)
                    {
                        // The error code is read as a signed 32-bit value, unlike the unsigned
                        // words that follow.
                        nError = BitConverter.ToInt32(arrByte, 0);
                        nReserved1 = BitConverter.ToInt32(arrByte, 4);
                        fPosIst = BitConverter.ToDouble(arrByte, 8);
                        fPosIstModulo = BitConverter.ToDouble(arrByte, 16);
                        fPosSoll = BitConverter.ToDouble(arrByte, 24);
                        fPosSollModulo = BitConverter.ToDouble(arrByte, 32);
                        fVeloIst = BitConverter.ToDouble(arrByte, 40);
                        fVeloSoll = BitConverter.ToDouble(arrByte, 48);
                        // The override and a reserved word fill 56 to 63, so the doubles continue
                        // at 64 without a gap.
                        nOverride = BitConverter.ToUInt32(arrByte, 56);
                        nReserved2 = BitConverter.ToUInt32(arrByte, 60);
                        fPosDiff = BitConverter.ToDouble(arrByte, 64);
                        fPosDiffMin = BitConverter.ToDouble(arrByte, 72);
                        fPosDiffMax = BitConverter.ToDouble(arrByte, 80);
                        fCtrlOutput = BitConverter.ToDouble(arrByte, 88);
                        fTotalOutput = BitConverter.ToDouble(arrByte, 96);
                        // Four 32-bit words fill 104 to 119, and the next double starts at 120.
                        nStateDWord = BitConverter.ToUInt32(arrByte, 104);
                        nDeCtrlDWord = BitConverter.ToUInt32(arrByte, 108);
                        nCoupleState = BitConverter.ToUInt32(arrByte, 112);
                        nActiveCtrlLoopIdx = BitConverter.ToUInt32(arrByte, 116);
                        fActAcc = BitConverter.ToDouble(arrByte, 120);
                        fSetAcc = BitConverter.ToDouble(arrByte, 128);
                        fSetJerk = BitConverter.ToDouble(arrByte, 136);
                        fSetTorque = BitConverter.ToDouble(arrByte, 144);
                        fActTorque = BitConverter.ToDouble(arrByte, 152);
                    }
                }
            }
            public int nError;
            public int nReserved1;
            public double fPosIst;
            public double fPosIstModulo;
            public double fPosSoll;
            public double fPosSollModulo;
            public double fVeloIst;
            public double fVeloSoll;
            public uint nOverride;
            public uint nReserved2;
            public double fPosDiff;
            public double fPosDiffMin;
            public double fPosDiffMax;
            public double fCtrlOutput;
            public double fTotalOutput;
            public uint nStateDWord;
            public uint nDeCtrlDWord;
            public uint nCoupleState;
            public uint nActiveCtrlLoopIdx;
            public double fActAcc;
            public double fSetAcc;
            public double fSetJerk;
            public double fSetTorque;
            public double fActTorque;
        }

        /// <summary>
        /// Payload for the axis start function. GetBytes lays it out as 24 bytes: the two 32-bit
        /// words at 0 and 4, the target position at 8 and the velocity at 16.
        /// </summary>
        public struct NCADS_START1D
        {
            public uint nStartType;
            public uint nReserved;
            public double fPosTarget;
            public double fVeloRequ;

            /// <summary>
            /// Appending the fields in declaration order inserts no padding. The two 4-byte words
            /// already bring the first double to offset 8. BitConverter writes in host byte order.
            /// </summary>
            internal byte[] GetBytes()
            {
                List<byte> liResult = new List<byte>();
                liResult.AddRange(BitConverter.GetBytes(nStartType));
                liResult.AddRange(BitConverter.GetBytes(nReserved));
                liResult.AddRange(BitConverter.GetBytes(fPosTarget));
                liResult.AddRange(BitConverter.GetBytes(fVeloRequ));
                return liResult.ToArray();
            }
        }

        /// <summary>
        /// Payload for the reversing sequence, 40 bytes in total: two 32-bit words, then four
        /// doubles at 8, 16, 24 and 32.
        /// </summary>
        public struct NCADS_REVERSINGSEQUENCE
        {
            public uint nStartType;
            public uint nReserved;
            public double fPosition1;
            public double fPosition2;
            public double fVeloRequ;
            public double fIdleTime;

            /// <summary>
            /// The field order here sets the wire layout. Reordering the AddRange calls moves the
            /// values to other offsets.
            /// </summary>
            internal byte[] GetBytes()
            {
                List<byte> liResult = new List<byte>();
                liResult.AddRange(BitConverter.GetBytes(nStartType));
                liResult.AddRange(BitConverter.GetBytes(nReserved));
                liResult.AddRange(BitConverter.GetBytes(fPosition1));
                liResult.AddRange(BitConverter.GetBytes(fPosition2));
                liResult.AddRange(BitConverter.GetBytes(fVeloRequ));
                liResult.AddRange(BitConverter.GetBytes(fIdleTime));
                return liResult.ToArray();
            }
        }

        /// <summary>
        /// Payload for the new-flying-position function, 32 bytes in total: two words at 0 and 4,
        /// two doubles at 8 and 16, and two reserved words at 24 and 28.
        /// </summary>
        public struct NCADS_NEWFLYINGPOS
        {
            public uint nPosSetType;
            public uint nCtrlDWord;
            public double fPreviousActualPos;
            public double fNewActualPos;
            public uint nReserved1;
            public uint nReserved2;

            /// <summary>
            /// Serializes the fields in declaration order. Unset fields, such as fPreviousActualPos
            /// in SetNcAxisActaulPosition, are sent as zero.
            /// </summary>
            internal byte[] GetBytes()
            {
                List<byte> liResult = new List<byte>();
                liResult.AddRange(BitConverter.GetBytes(nPosSetType));
                liResult.AddRange(BitConverter.GetBytes(nCtrlDWord));
                liResult.AddRange(BitConverter.GetBytes(fPreviousActualPos));
                liResult.AddRange(BitConverter.GetBytes(fNewActualPos));
                liResult.AddRange(BitConverter.GetBytes(nReserved1));
                liResult.AddRange(BitConverter.GetBytes(nReserved2));
                return liResult.ToArray();
            }
        }

        public struct AmsAddrAndChnNo
        {
            public AmsAddress m_amsAddrHardwareAxis;
            public Int16 m_chnNoHardwareAxis;
        }

        public struct AmsAddrAndChnNo2
        {
            public AmsAddress m_amsAddrHardwareAxis;
            public Int16 m_chnNoHardwareAxis;
            public Int16 m_Reserved1;
            public int m_NcDriveId;
            public int m_NcDriveIndex;
            public int m_NcDriveType;
            public int m_NcEncoderId;
            public int m_NcEncoderIndex;
            public int m_NcEncoderType;
            public int m_NcAxisId;
            public int m_NcAxisType;
            public UInt32 m_TcSoftDriveObjId;
            public Int32 m_Reserved3;
            public Int32 m_Reserved4;
            public Int32 m_Reserved5;
            public Int32 m_Reserved6;
        }

        public struct NCADS_ACTTOUCHPROBE
        {
            public uint nProbeUnit;
            public uint nSignalEdge;
            public uint nProbeMode;
            public uint nSignalSource;
            public uint nReserved2;
            public uint nReserved3;
        }

        /// <summary>
        /// Local view of the axis enable word and override, filled by GetNcAxisEnable and consumed
        /// by SetNcAxisEnable. The three bools map to bits 1, 2 and 4 of the word at I/O offset 1.
        /// </summary>
        public struct NCADS_AXISENABLE
        {
            public bool bController;
            public bool bFeedFw;
            public bool bFeedBw;
            /// <summary>
            /// Whole percent. The helpers multiply it by 10000 on write and divide by 10000 with
            /// integer truncation on read.
            /// </summary>
            public uint nOverride_InPercent;
        }

        public struct NCADS_BITWISEIOACCESS
        {
            public short nByteOffset;
            public short nBitSelectMask;
            public short nValue;
        }

        public struct NCADS_CHANGEDYNAMICPARAM1
        {
            public double fAcc;
            public double fDec;
        }

        public struct NCADS_CHANGEDYNAMICPARAM2
        {
            public double fAcc;
            public double fDec;
            public double fJerk;
        }

        public struct NCADS_COMPENSATION
        {
            public uint nCompType;
            public uint nReserved;
            public double fAccPlus;
            public double fAccMinus;
            public double fVeloDiff;
            public double fVeloProcess;
            public double fDistance;
            public double fLength;
        }

        /// <summary>
        /// Uses explicit field offsets so that marshaling places each field at the stated byte. The
        /// first 56 bytes follow the same field order as NCADS_COMPENSATION.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct NCADS_COMPENSATION2
        {
            [FieldOffset(0)]
            public uint nCompType;
            [FieldOffset(4)]
            public uint nReserved1;
            [FieldOffset(8)]
            public double fAccPlus;
            [FieldOffset(16)]
            public double fAccMinus;
            [FieldOffset(24)]
            public double fVeloDiff;
            [FieldOffset(32)]
            public double fVeloProcess;
            [FieldOffset(40)]
            public double fDistance;
            [FieldOffset(48)]
            public double fLength;
            /// <summary>
            /// Two 16-bit option words at 56 and 58 fill exactly 4 bytes, so nWarningId starts at
            /// 60.
            /// </summary>
            [FieldOffset(56)]
            public ushort nCompOptions1;
            [FieldOffset(58)]
            public ushort nCompOptions2;
            [FieldOffset(60)]
            public uint nWarningId;
            [FieldOffset(64)]
            public uint nReserved2;
        }

        public struct NCADS_DEACTTOUCHPROBE
        {
            public uint nProbeUnit;
            public uint nSignalEdge;
            public uint nReserved1;
            public uint nReserved2;
            public uint nReserved3;
            public uint nReserved4;
        }

        public struct NCADS_DRIVEOUTPUT
        {
            public uint nOutputType;
            public uint nReserved;
            public double fOutputValue;
        }

        public struct NCADS_EMERGENCYSTOP
        {
            public double fDeceleration;
            public double fJerk;
        }

        public struct NCADS_EXTERNSETVALUES
        {
            public double fExtSetPos;
            public double fExtSetVelo;
            public double fExtSetAcc;
            public Int64 nExtSetDirection;
            public uint nReserved;
            public double fReserved;
        }

        public struct NCADS_NEWFLYINGPOS_OLD
        {
            public double fPreviousActualPos;
            public double fNewActualPos;
        }

        public struct NCADS_NEWPOSEND1D
        {
            public uint nPosEndType;
            public uint nReserved;
            public double fNewPosEnd;
        }

        public struct NCADS_NEWPOSENDANDVELO
        {
            public uint nCommandType;
            public uint nPosEndType;
            public double fNewPosEnd;
            public double fNewVeloRequ;
            public double fActivatePos;
        }

        public struct NCADS_NEWPOSIST1D
        {
            public uint nPosIstType;
            public uint nReserved;
            public double fNewPosIst;
        }

        public struct NCADS_ORIENTEDSTOP
        {
            public double fModuloPos;
            public double fDeceleration;
            public double fJerk;
        }

        public struct NCADS_PHASING
        {
            public uint nPhasingType;
            public uint nControlMask;
            public uint nMasterAxisId;
            public uint nReserved1;
            public double fPhaseShift;
            public double fVelo;
            public double fAcc;
            public double fDec;
            public double fJerk;
            public double fReserved2;
            public double fReserved3;
            public double fReserved4;
            public double fReserved5;
            public uint nReserved6;
            public uint nBufferMode;
            public double fBlendingPos;
        }

        public struct NCADS_POSITIONBUFFER_ROW
        {
            public uint nTimeStamp;
            public uint nReserve;
            public double fActRawPos;
        }

        public struct NCADS_READSTOPINFO
        {
            public double fDec;
            public double fJerk;
        }

        public struct NCADS_REMAININGTIMEANDPOS
        {
            public double fRemainingTime;
            public double fRemainingPos;
        }

        public struct NCADS_RES_READSTOPINFO
        {
            public double fStopDistance;
            public double fStopTime;
        }

        public struct NCADS_RES_TOUCHPROBESTATE
        {
            public uint nTouchProbeRisingEdgeActive;
            public uint nTouchProbeRisingEdgeValid;
            public double fTouchProbeRisingEdgeValue;
            public uint nTouchProbeRisingEdgeCounter;
            public uint nReserved1;
            public uint nTouchProbeFallingEdgeActive;
            public uint nTouchProbeFallingEdgeValid;
            public double fTouchProbeFallingEdgeValue;
            public uint nTouchProbeFallingEdgeCounter;
            public uint[] nReserved2;
        }

        public struct NCADS_RES_UNIVERSALAXISSTART
        {
            public short nCmdNo;
            public short nCmdState;
        }

        public struct NCADS_SETENCODERSCALING
        {
            public short nEncoderScalingFactorType;
            public short nCtrlWord;
            public uint nReserved;
            public double fEncoderScalingFactor;
        }

        public struct NCADS_SINUSSEQUENCE
        {
            public uint nStartType;
            public uint nReserved;
            public double fBaseAmplitude;
            public double fBaseFrequence;
            public double fAmplitudeStart;
            public double fFeedConstantMotor;
            public double fStartFrequence;
            public double fStopFrequence;
            public double fStepDuration;
            public uint nStepCount;
            public uint nMeasureParallel;
        }

        public struct NCADS_START1D_EXT
        {
            public uint nStartType;
            public uint nReserved1;
            public double fPosTarget;
            public double fVeloRequ;

            public bool bDefaultAccPlus;
            public uint nReserved2;
            public double fAccPlus;
            public bool bDefaultAccMinus;
            public uint nReserved3;
            public double fAccMinus;
            public bool bDefaultJerkUnit;
            public uint nReserved4;
            public double fJerkUnit;
        }

        public struct NCADS_START1D_VELOCHANGE
        {
            public uint nStartType;
            public uint nReserved1;
            public double fPosTarget;
            public double fVeloRequ;
            public double fVeloChangePos;
            public double fNewVeloRequ;

            public bool bDefaultAccPlus;
            public uint nReserved2;
            public double fAccPlus;
            public bool bDefaultAccMinus;
            public uint nReserved3;
            public double fAccMinus;
            public bool bDefaultJerkUnit;
            public uint nReserved4;
            public double fJerkUnit;
        }

        public struct NCADS_STARTEXTSETPOINTGEN
        {
            public uint nExtStartType;
            public uint nReserved;
            public double fExtPosEnd;
            public double fReserved;
        }

        public struct NCADS_TOUCHPROBESTATE
        {
            public uint nProbeUnit;
            public uint[] nReserved;
        }

        public struct NCADS_UNIVERSALAXISSTART
        {
            public uint nStartType;
            public uint nControlMask;
            public double fPosTarget;
            public double fVeloRequ;
            public double fAcc;
            public double fDec;
            public double fJerk;
            public uint nBufferMode;
            public uint nReserved;
            public double fBlendingPos;
            public double fVeloStart;
            public double fVeloEnd;
        }

        public struct NCADS_VELOREVERSINGSEQUENCE
        {
            public uint nStartType;
            public uint nReserved1;
            public double fVelocity1;
            public double fVelocity2;
            public double fDrivingTime;
            public double fIdleTime;
            public uint nNoOfCycles;
            public uint nReserved2;
        }

        /// <summary>
        /// Start types keep the basic mode in the low byte: 1 absolute, 2 relative, 3 and 4
        /// endless, 5 modulo, 6 additive, 9 internal absolute.
        /// </summary>
        public static uint NC_STARTTYPE_ABSOLUT = (uint)0x1;
        public static uint NC_STARTTYPE_RELATIV = (uint)0x2;
        public static uint NC_STARTTYPE_ENDLESSPLUS = (uint)0x3;
        public static uint NC_STARTTYPE_ENDLESSMINUS = (uint)0x4;
        public static uint NC_STARTTYPE_MODULO = (uint)0x5;
        /// <summary>
        /// The modulo variants add a subtype in the 0xF00 nibble. 0x305 &amp;
        /// NC_SELECTMASK_STARTTYPE gives 5 (modulo), and 0x305 &amp; NC_STARTMASK_MODULO_SUBTYPE
        /// gives 0x300.
        /// </summary>
        public static uint NC_STARTTYPE_MODULO_SHORT = (uint)0x105;
        public static uint NC_STARTTYPE_MODULO_PLUS = (uint)0x205;
        public static uint NC_STARTTYPE_MODULO_MINUS = (uint)0x305;
        public static uint NC_STARTTYPE_MODULO_CURRENT = (uint)0x405;
        public static uint NC_STARTTYPE_ADDITIVE = (uint)0x6;
        public static uint NC_STARTTYPE_ABS_INTERNAL = (uint)0x9;

        /// <summary>
        /// The manual start types keep 0x10 or 0x20 in the low byte and pick the variant in the
        /// 0xF00 nibble. 0x210 &amp; 0xFF = 0x10 = NC_STARTMASK_ENDLESS_PLUS. StartNcAxisManuell
        /// reads a velocity only for the SLOWMANUAL and FASTMANUAL variants.
        /// </summary>
        public static uint NC_STARTTYPE_ENDLESSPLUS_SLOWMANUAL = (uint)0x110;
        public static uint NC_STARTTYPE_ENDLESSPLUS_FASTMANUAL = (uint)0x210;
        public static uint NC_STARTTYPE_ENDLESSPLUS_FAST = (uint)0x310;
        /// <summary>
        /// The relative-plus variants keep 0x20 (NC_STARTMASK_RELATIV_PLUS) in the low byte. 0x420
        /// &amp; 0xFF = 0x20.
        /// </summary>
        public static uint NC_STARTTYPE_RELATIVPLUS_PULSEDISTANCE = (uint)0x120;
        public static uint NC_STARTTYPE_RELATIVPLUS_1000 = (uint)0x220;
        public static uint NC_STARTTYPE_RELATIVPLUS_100 = (uint)0x320;
        public static uint NC_STARTTYPE_RELATIVPLUS_10 = (uint)0x420;
        public static uint NC_STARTTYPE_RELATIVPLUS_1 = (uint)0x520;

        /// <summary>
        /// Each minus variant is the plus variant plus 1. 0x111 against 0x110 gives a low byte of
        /// 0x11, which is NC_STARTMASK_ENDLESS_MINUS.
        /// </summary>
        public static uint NC_STARTTYPE_ENDLESSMINUS_SLOWMANUAL = (uint)0x111;
        public static uint NC_STARTTYPE_ENDLESSMINUS_FASTMANUAL = (uint)0x211;
        public static uint NC_STARTTYPE_ENDLESSMINUS_FAST = (uint)0x311;
        public static uint NC_STARTTYPE_RELATIVMINUS_PULSEDISTANCE = (uint)0x121;
        public static uint NC_STARTTYPE_RELATIVMINUS_1000 = (uint)0x221;
        public static uint NC_STARTTYPE_RELATIVMINUS_100 = (uint)0x321;
        public static uint NC_STARTTYPE_RELATIVMINUS_10 = (uint)0x421;
        public static uint NC_STARTTYPE_RELATIVMINUS_1 = (uint)0x521;

        /// <summary>
        /// Stop-and-lock and halt live in the top nibble, which NC_SELECTMASK_STOPANDHALT (0xF000)
        /// isolates: 0x2000 &amp; 0xF000 = 0x2000.
        /// </summary>
        public static uint NC_STARTTYPE_STOPANDLOCK = (uint)0x1000;
        public static uint NC_STARTTYPE_HALT = (uint)0x2000;

        public static uint NC_STARTMASK_ENDLESS_PLUS = (uint)0x10;
        public static uint NC_STARTMASK_ENDLESS_MINUS = (uint)0x11;
        public static uint NC_STARTMASK_RELATIV_PLUS = (uint)0x20;
        public static uint NC_STARTMASK_RELATIV_MINUS = (uint)0x21;
        public static uint NC_SELECTMASK_STARTTYPE = (uint)0xFF;
        /// <summary>
        /// This mask keeps the low byte and the top nibble but clears the 0xF00 subtype. 0x305
        /// &amp; 0xF0FF = 0x005.
        /// </summary>
        public static uint NC_SELECTMASK_EXTSTARTTYPE = (uint)0xF0FF;
        public static uint NC_STARTMASK_MODULO_SUBTYPE = (uint)0xF00;
        public static uint NC_SELECTMASK_INTERNALVELO = (uint)0x710;
        public static uint NC_SELECTMASK_STOPANDHALT = (uint)0xF000;

        /// <summary>
        /// Bit 0 of the universal-start control mask, the nControlMask field of
        /// NCADS_UNIVERSALAXISSTART.
        /// </summary>
        public static UInt32 UAS_CTRLMASK_ENABLEBLENDINGPOS = (UInt32)0x00000001;

        /// <summary>
        /// The position-set, scaling, position-end and phasing types reuse the start-type numbers,
        /// so absolute is 1 and relative is 2 in each family.
        /// </summary>
        public static uint NC_POSISTTYPE_ABSOLUT = NC_STARTTYPE_ABSOLUT;
        public static uint NC_POSISTTYPE_RELATIV = NC_STARTTYPE_RELATIV;
        public static uint NC_POSISTTYPE_MODULO = NC_STARTTYPE_MODULO;

        public static uint NC_ENCODERSCALINGTYPE_ABSOLUTE = NC_STARTTYPE_ABSOLUT;
        public static uint NC_ENCODERSCALINGTYPE_RELATIVE = NC_STARTTYPE_RELATIV;
        /// <summary>
        /// Declared as Int16 to match the 16-bit nCtrlWord of NCADS_SETENCODERSCALING. It has the
        /// same bit value, 2, as nNEWFLYINGPOS_MASK_SELECTSUBINDEX.
        /// </summary>
        public static Int16 nSETENCSCALING_MASK_SELECTSUBINDEX = (Int16)0x0002;

        public static uint NC_POSENDTYPE_ABSOLUT = NC_STARTTYPE_ABSOLUT;
        public static uint NC_POSENDTYPE_RELATIV = NC_STARTTYPE_RELATIV;
        public static uint NC_POSENDTYPE_ENDLESSPLUS = NC_STARTTYPE_ENDLESSPLUS;
        public static uint NC_POSENDTYPE_ENDLESSMINUS = NC_STARTTYPE_ENDLESSMINUS;
        public static uint NC_POSENDTYPE_MODULO = NC_STARTTYPE_MODULO;
        public static uint NC_POSENDTYPE_ABS_INTERNAL = NC_STARTTYPE_ABS_INTERNAL;

        /// <summary>
        /// Each command type is a NEWPOS, NEWVELO or NEWPOSANDVELO mask OR-ed with INSTANT (0) or
        /// NONINSTANT (8). 8 | 3 = 11 = NC_COMMANDTYPE_NONINSTANT_NEWPOSANDVELO.
        /// </summary>
        public static uint NC_COMMANDTYPE_INSTANT_NEWPOS = 1;
        public static uint NC_COMMANDTYPE_INSTANT_NEWVELO = 2;
        public static uint NC_COMMANDTYPE_INSTANT_NEWPOSANDVELO = 3;
        public static uint NC_COMMANDTYPE_NONINSTANT_NEWPOS = 9;
        public static uint NC_COMMANDTYPE_NONINSTANT_NEWVELO = 10;
        public static uint NC_COMMANDTYPE_NONINSTANT_NEWPOSANDVELO = 11;
        public static uint NC_COMMANDTYPE_NONINSTANT_REACHVELOATPOS = 14;

        public static uint NC_COMMANDMASK_NEWPOS = 1;
        public static uint NC_COMMANDMASK_NEWVELO = 2;
        public static uint NC_COMMANDMASK_NEWPOSANDVELO = 3;
        /// <summary>
        /// Because INSTANT is 0, every instant command type equals its bare mask, for example
        /// NC_COMMANDTYPE_INSTANT_NEWVELO = 2.
        /// </summary>
        public static uint NC_COMMANDMASK_INSTANT = 0;
        public static uint NC_COMMANDMASK_NONINSTANT = 8;

        public static uint NC_DRIVEOUTPUTTYPE_PERCENT = 1;
        public static uint NC_DRIVEOUTPUTTYPE_VELO = 2;

        /// <summary>
        /// Edge values 0, 1 and 2 are consecutive codes, not bit flags, so "both" is 2 and not 1 |
        /// 2.
        /// </summary>
        public static uint NC_TOUCHPROBEEDGE_RISING = 0;
        public static uint NC_TOUCHPROBEEDGE_FALLING = 1;
        public static uint NC_TOUCHPROBEEDGE_BOTH = 2;

        public static uint NC_TOUCHPROBEMODE_SINGLE    = 1;
        public static uint NC_TOUCHPROBEMODE_CONTINOUS = 2;

        public static uint NC_TOUCHPROBESOURCE_DEFAULT = 0;
        public static uint NC_TOUCHPROBESOURCE_INPUT1 = 1;
        public static uint NC_TOUCHPROBESOURCE_INPUT2 = 2;
        public static uint NC_TOUCHPROBESOURCE_INPUT3 = 3;
        public static uint NC_TOUCHPROBESOURCE_INPUT4 = 4;
        /// <summary>
        /// The two special sources, 128 and 129, sit above the numbered inputs 1 to 4.
        /// </summary>
        public static uint NC_TOUCHPROBESOURCE_ZEROPULSE = 128;
        public static uint NC_TOUCHPROBESOURCE_DRIVEDEFINED = 129;

        /// <summary>
        /// Each reduction kind has an additive variant (odd value) and a limited variant (the next
        /// even value).
        /// </summary>
        public static uint NC_COMPTYPE_VELOREDUCTION_ADDITIVEMOTION = 1;
        public static uint NC_COMPTYPE_VELOREDUCTION_LIMITEDMOTION = 2;
        public static uint NC_COMPTYPE_LENGTHREDUCTION_ADDITIVEMOTION = 3;
        public static uint NC_COMPTYPE_LENGTHREDUCTION_LIMITEDMOTION = 4;
        public static uint NC_COMPTYPE_ACCREDUCTION_ADDITIVEMOTION = 5;
        public static uint NC_COMPTYPE_ACCREDUCTION_LIMITEDMOTION = 6;

        public static uint NC_COMPOPTIONS_AbortAtStandstill = 0;
        public static uint NC_COMPOPTIONS_ResumeAfterStandstill = 1;
        public static uint NC_COMPOPTIONS_ResumeAfterMotionStop = 2;

        public static uint NC_PHASINGTYPE_ABSOLUT = NC_STARTTYPE_ABSOLUT;
        public static uint NC_PHASINGTYPE_RELATIV = NC_STARTTYPE_RELATIV;
        public static uint NC_PHASINGTYPE_STOP = NC_STARTTYPE_STOPANDLOCK;

        /// <summary>
        /// Defined separately but numerically equal to NC_STARTTYPE_ABSOLUT and
        /// NC_STARTTYPE_RELATIV. SetNcAxisActaulPosition passes the caller's value through
        /// unchecked.
        /// </summary>
        public static uint NC_POSSETTYPE_ABSOLUT = 1;
        public static uint NC_POSSETTYPE_RELATIV = 2;

        /// <summary>
        /// Bit flags for the nCtrlDWord of NCADS_NEWFLYINGPOS. SetNcAxisActaulPosition always sets
        /// CLEARPOSLAG and never SELECTSUBINDEX.
        /// </summary>
        public static uint nNEWFLYINGPOS_MASK_CLEARPOSLAG = 1;
        public static uint nNEWFLYINGPOS_MASK_SELECTSUBINDEX = 2;  

        

        /// <summary>
        /// Reads the axis I/O area twice: the enable word at offset 1, then the override at offset
        /// 33. It unpacks both into an NCADS_AXISENABLE. A non-positive id, a missing connection or
        /// a reply shorter than 4 bytes all yield the default struct, with every flag false and
        /// override 0, indistinguishable from a real disabled axis.
        /// </summary>
        public static async Task<NcAds.NCADS_AXISENABLE> GetNcAxisEnable(TcDM2Ads ncAdsClient, int nAxisId)
        {
            NCADS_AXISENABLE stNcAxisEnable = new NCADS_AXISENABLE();

            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        // The I/O group of an axis is NCIDXG_AXIOAREA (0x4300) plus its id, so
                        // axis 2 is read at 0x4302.
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXIOAREA + (uint)nAxisId, 1, 4);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 4)
                            {
                                uint nResult = BitConverter.ToUInt32(arrByte, 0);

                                // Bit 1 sets bController, bit 2 bFeedFw and bit 4 bFeedBw. A word
                                // of 5 gives controller and backward feed enabled and forward feed
                                // disabled.
                                if ((nResult & 1) > 0)
                                    stNcAxisEnable.bController = true;
                                else
                                    stNcAxisEnable.bController = false;
                                if ((nResult & 2) > 0)
                                    stNcAxisEnable.bFeedFw = true;
                                else
                                    stNcAxisEnable.bFeedFw = false;
                                if ((nResult & 4) > 0)
                                    stNcAxisEnable.bFeedBw = true;
                                else
                                    stNcAxisEnable.bFeedBw = false;
                                // The override is read only after the enable word parsed. If this
                                // second read comes back short, the flags are kept and the
                                // override stays 0.
                                arrByte = await ncAdsClient.Read(NCIDXG_AXIOAREA + (uint)nAxisId, 33, 4);
                                if (arrByte != null)
                                {
                                    if (arrByte.Length >= 4)
                                    {
                                        // Integer division truncates. A raw 1,000,000 gives 100
                                        // percent, and 999,999 gives 99.
                                        stNcAxisEnable.nOverride_InPercent = BitConverter.ToUInt32(arrByte, 0) / 10000;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                // Rethrowing keeps ADS failures visible to the caller. Only the checks above turn
                // a failure into a default result.
                throw;
            }
            return stNcAxisEnable;
        }

        /// <summary>
        /// Reads 4 bytes at I/O offset 181 of the axis. Unlike most helpers, it swallows
        /// AdsErrorException, so null covers bad id, no connection, short reply and ADS errors
        /// alike.
        /// </summary>
        public static async Task<UInt32?> GetNcAxisCoupleState(TcDM2Ads ncAdsClient, int nAxisId)
        {
            UInt32? ret = null;
            try
            {
                if (nAxisId > 0)
                {
                    // The null-conditional with ?? false treats a null client as not connected,
                    // without a separate null test.
                    if (ncAdsClient?.IsConnected ?? false)
                    {
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXIOAREA + (uint)nAxisId, 181, 4);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 4)
                            {
                                ret = BitConverter.ToUInt32(arrByte, 0);
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
            }
            return ret;
        }

        /// <summary>
        /// Reads offset 4, the value of NCIDXO_GRP_SAFCYCLETIME, from NCIDXG_GROUPPARMS plus the
        /// given id, so the id is used as a group id. ADS errors are swallowed and yield null.
        /// </summary>
        public static async Task<UInt32?> GetNCSAFTaskCycleTime(TcDM2Ads ncAdsClient, int nAxisId)
        {
            UInt32? ret = null;
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient?.IsConnected ?? false)
                    {
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_GROUPPARMS + (uint)nAxisId, 4, 4);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 4)
                            {
                                ret = BitConverter.ToUInt32(arrByte, 0);
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
            }
            return ret;
        }

        /// <summary>
        /// Packs the three flags into one word, writes it to I/O offset 1, then writes the override
        /// scaled by 10000 to offset 33. It returns true once both writes have completed without
        /// throwing. The Write results are awaited but not examined.
        /// </summary>
        public static async Task<bool> SetNcAxisEnable(TcDM2Ads ncAdsClient, int nAxisId, NcAds.NCADS_AXISENABLE stNcAxisEnable)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        // Example: controller and forward feed on, backward off, gives 1 | 2 = 3.
                        uint nData = (stNcAxisEnable.bController == true) ? (uint)1 : (uint)0;
                        nData = (stNcAxisEnable.bFeedFw == true) ? nData | (uint)2 : nData;
                        nData = (stNcAxisEnable.bFeedBw == true) ? nData | (uint)4 : nData;
                        // The enable word goes out before the override. If the second write
                        // throws, the first has already taken effect on the axis.
                        await ncAdsClient.Write(NCIDXG_AXIOAREA + (uint)nAxisId, 1, BitConverter.GetBytes(nData));

                        // uint multiplication wraps silently in the default unchecked context, so
                        // percent values of 429497 or more produce a wrapped override. 100 percent
                        // becomes 1,000,000.
                        uint nOverride = stNcAxisEnable.nOverride_InPercent * 10000;
                        await ncAdsClient.Write(NCIDXG_AXIOAREA + (uint)nAxisId, 33, BitConverter.GetBytes(nOverride));

                        return true;
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Busy means bit 0x100 of the cyclic status word. A status of 0x109 gives true, and 0x009
        /// gives false. Null comes back for a non-positive id or when the status word could not be
        /// read. ADS errors from the status read propagate.
        /// </summary>
        public static async Task<bool?> IsNcAxisBusy(TcDM2Ads ncAdsClient, int nAxisId)
        {
            if (nAxisId > 0)
            {
                UInt32? nState = await GetNcAxisCyclicStatusWord(ncAdsClient, nAxisId);
                if (nState != null)
                {
                    // The nullable is known non-null here, so the lifted comparison yields a plain
                    // true or false.
                    return (nState & 0x00000100) > 0;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the 4-byte word at I/O offset 129 of the axis. It returns null for a non-positive
        /// id, no connection or a short reply, and rethrows ADS errors.
        /// </summary>
        public static async Task<UInt32?> GetNcAxisCyclicStatusWord(TcDM2Ads ncAdsClient, int nAxisId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXIOAREA + (uint)nAxisId, 129, 4);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 4)
                            {
                                return BitConverter.ToUInt32(arrByte, 0);
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Builds a start payload for the given start type and sends it to NCIDXO_AXF_START. For
        /// the slow and fast manual types it first reads the matching velocity parameter. Every
        /// other start type goes out with velocity 0.0, and the position target is always 0.0.
        /// </summary>
        public static async Task<bool> StartNcAxisManuell(TcDM2Ads ncAdsClient, int nAxisId, uint nStartType)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        NCADS_START1D sStart = new NCADS_START1D();
                        sStart.nStartType = nStartType;
                        // The target is forced to 0.0 because the manual endless types select
                        // direction through the start type, not through a position.
                        sStart.fPosTarget = 0.0;

                        // Offset 8 equals NCIDXO_AXP_VELOSLOWMANUAL. If the read returns fewer
                        // than 8 bytes, fVeloRequ stays 0.0 and the start is still sent.
                        if ((nStartType == NC_STARTTYPE_ENDLESSMINUS_SLOWMANUAL) || (nStartType == NC_STARTTYPE_ENDLESSPLUS_SLOWMANUAL))
                        {
                            byte[] arrByteVelo = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, 8, 8);
                            if ((arrByteVelo != null) && (arrByteVelo.Length >= 8))
                            {
                                sStart.fVeloRequ = BitConverter.ToDouble(arrByteVelo, 0);
                            }
                        }
                        // Offset 9 equals NCIDXO_AXP_VELOFASTMANUAL. The velocity is sent as read,
                        // without the unit-flag scaling used by the reversing helper.
                        if ((nStartType == NC_STARTTYPE_ENDLESSMINUS_FASTMANUAL) || (nStartType == NC_STARTTYPE_ENDLESSPLUS_FASTMANUAL))
                        {
                            byte[] arrByteVelo = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, 9, 8);
                            if ((arrByteVelo != null) && (arrByteVelo.Length >= 8))
                            {
                                sStart.fVeloRequ = BitConverter.ToDouble(arrByteVelo, 0);
                            }
                        }
                        // The result is whatever the client's Write reports for the 24-byte
                        // payload.
                        return await ncAdsClient.Write(NCIDXG_AXFUNCS + (uint)nAxisId, NCIDXO_AXF_START, sStart.GetBytes());
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Writes one zero byte to the stop function of the axis. ADS errors propagate.
        /// </summary>
        public static async Task<bool> StopNcAxis(TcDM2Ads ncAdsClient, int nAxisId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        // A one-byte array is sent, so the write carries a payload even though the
                        // stop function takes no parameters here.
                        await ncAdsClient.Write(NCIDXG_AXFUNCS + (uint)nAxisId, NCIDXO_AXF_STOP, new byte[1]);
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Writes one zero byte to the reset function of the axis, in the same way as StopNcAxis.
        /// ADS errors propagate.
        /// </summary>
        public static async Task<bool> ResetNcAxis(TcDM2Ads ncAdsClient, int nAxisId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        await ncAdsClient.Write(NCIDXG_AXFUNCS + (uint)nAxisId, NCIDXO_AXF_RESET, new byte[1]);
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Reads the axis unit flags, converts the caller's positions and velocity into NC units
        /// and sends an absolute reversing sequence. If the flags cannot be read, nothing is sent
        /// and the result is false.
        /// </summary>
        public static async Task<bool> StartNcAxisFuncReversing(TcDM2Ads ncAdsClient, int nAxisId, double fPosTarget1, double fPosTarget2, double fVeloRequ, double fIdleTime)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        NCADS_REVERSINGSEQUENCE startStruct = new NCADS_REVERSINGSEQUENCE();
                        // Read UnitFlags
                        byte[] buf = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, NCIDXO_AXP_UNITFLAGS, 4);
                        if ((buf != null) && (buf.Length >= 4))
                        {
                            uint unitFlags = BitConverter.ToUInt32(buf, 0);

                            // Positions are divided by 1000 when POSMILLI is set, and velocity by
                            // 60 when VELOMIN is set. With both set, targets 250 and 750 become
                            // 0.25 and 0.75, and a velocity of 120 becomes 2.0.
                            double fPosGeometFactor = 1.0;
                            if ((unitFlags & nUNITFLAGS_POSMILLI) > 0)
                                fPosGeometFactor = 1000.0;
                            double fVeloGeometFactor = 1.0;
                            if ((unitFlags & nUNITFLAGS_VELOMIN) > 0)
                                fVeloGeometFactor = 60.0;

                            startStruct.nStartType = NC_STARTTYPE_ABSOLUT;
                            startStruct.fPosition1 = fPosTarget1 / fPosGeometFactor;
                            startStruct.fPosition2 = fPosTarget2 / fPosGeometFactor;
                            startStruct.fVeloRequ = fVeloRequ / fVeloGeometFactor;
                            // The idle time is passed through unscaled. Only position and velocity
                            // depend on the unit flags.
                            startStruct.fIdleTime = fIdleTime;

                            // The start type is fixed to absolute, so both positions are absolute
                            // targets after scaling.
                            return await ncAdsClient.Write(NCIDXG_AXFUNCS + (uint)nAxisId, NCIDXO_AXF_REVERSINGSEQUENCE, startStruct.GetBytes());
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Sends one zero byte to NCIDXO_AXF_STOPDRVOUT for the axis and returns nothing. A missing
        /// connection or a non-positive id simply skips the write.
        /// </summary>
        public static async Task StopNcAxisFunc(TcDM2Ads ncAdsClient, int nAxisId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        await ncAdsClient.Write(NCIDXG_AXFUNCS + (uint)nAxisId, NCIDXO_AXF_STOPDRVOUT, new byte[1] { 0 });
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
        }



        /// <summary>
        /// Sets the axis actual position through the new-flying-position function. The payload
        /// carries the caller's set type and new position, with CLEARPOSLAG always on and the
        /// previous position left at 0.0.
        /// </summary>
        public static async Task<bool> SetNcAxisActaulPosition(TcDM2Ads ncAdsClient, int nAxisId, uint nPosSetType, double fNewActualPos)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        NcAds.NCADS_NEWFLYINGPOS stPosition = new NCADS_NEWFLYINGPOS();
                        stPosition.nPosSetType = nPosSetType;
                        stPosition.fNewActualPos = fNewActualPos;
                        // CLEARPOSLAG is bit 1 of nCtrlDWord, so the control word sent is always
                        // 1.
                        stPosition.nCtrlDWord = NcAds.nNEWFLYINGPOS_MASK_CLEARPOSLAG;

                        return await ncAdsClient.Write(NCIDXG_AXFUNCS + (uint)nAxisId, NCIDXO_AXF_NEWFLYINGPOS, stPosition.GetBytes());
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Writes the reinitialize-position function with a null payload to NCIDXG_ENCFUNCS plus
        /// the given id, using the axis id as the encoder id.
        /// </summary>
        public static async Task<bool> ReInitEncActaulPosition(TcDM2Ads ncAdsClient, int nAxisId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        return await ncAdsClient.Write(NCIDXG_ENCFUNCS + (uint)nAxisId, NCIDXO_ENCF_REINITIALIZEPOS, null);
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Reads 8 bytes at the given offset of the axis parameter group and returns them as a
        /// double. paraId is passed through unchanged, so encoder-mapped offsets such as
        /// NCIDXO_AXP_SCALE (0x10006) work too. Null means bad id, no connection or a short reply.
        /// </summary>
        public static async Task<double?> GetNcAxisParamDouble(TcDM2Ads ncAdsClient, int nAxisId, uint paraId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, paraId, 8);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 8)
                            {
                                return BitConverter.ToDouble(arrByte, 0);
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Writes the double as 8 bytes in host order to the given axis parameter offset and
        /// returns the client's Write result. It is false when the id or connection check fails.
        /// </summary>
        public static async Task<bool> SetNcAxisParamDouble(TcDM2Ads ncAdsClient, int nAxisId, uint paraId, double fval)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        Byte[] arrByte = BitConverter.GetBytes(fval);
                        return await ncAdsClient.Write(NCIDXG_AXPARMS + (uint)nAxisId, paraId, arrByte);
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Same pattern as GetNcAxisParamDouble with a 2-byte read, which suits the 16-bit flag
        /// parameters.
        /// </summary>
        public static async Task<UInt16?> GetNcAxisParamUInt16(TcDM2Ads ncAdsClient, int nAxisId, uint paraId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, paraId, 2);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 2)
                            {
                                return BitConverter.ToUInt16(arrByte, 0);
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Writes exactly 2 bytes, so the width of the target parameter has to be 16 bits.
        /// </summary>
        public static async Task<bool> SetNcAxisParamUint16(TcDM2Ads ncAdsClient, int nAxisId, uint paraId, UInt16 nVal)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        Byte[] arrByte = BitConverter.GetBytes(nVal);
                        return await ncAdsClient.Write(NCIDXG_AXPARMS + (uint)nAxisId, paraId, arrByte);
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Same pattern with a 4-byte read, suitable for words such as NCIDXO_AXP_UNITFLAGS.
        /// </summary>
        public static async Task<UInt32?> GetNcAxisParamUInt32(TcDM2Ads ncAdsClient, int nAxisId, uint paraId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, paraId, 4);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 4)
                            {
                                return BitConverter.ToUInt32(arrByte, 0);
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return null;
        }

        /// <summary>
        /// Writes exactly 4 bytes to the given axis parameter offset.
        /// </summary>
        public static async Task<bool> SetNcAxisParamUint32(TcDM2Ads ncAdsClient, int nAxisId, uint paraId, UInt32 nVal)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        Byte[] arrByte = BitConverter.GetBytes(nVal);
                        return await ncAdsClient.Write(NCIDXG_AXPARMS + (uint)nAxisId, paraId, arrByte);
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return false;
        }

        /// <summary>
        /// Turns an error code into text. Codes from 0x4000 to 0x4FFF are looked up in the NC
        /// resource table, and any other code is mapped to its AdsErrorCode enum name. Any
        /// exception yields String.Empty.
        /// </summary>
        public static string GetNcErrorDescription(Int32 nCode, CultureInfo culture = null)
        {
            try
            {
                // The range test is half-open: 0x4FFF still uses the resource table, and 0x5000
                // falls through to the enum.
                if (nCode >= 0x4000 && nCode < 0x5000)
                {
                    // X4 formats as four upper-case hex digits, so 16400 (0x4010) becomes the key
                    // "nc_0x4010".
                    var key = "nc_" + ("0x" + nCode.ToString("X4"));
                    // ResourceManager.GetString with a null culture uses the current UI culture. A
                    // missing key returns null, not the empty string.
                    return NcAdsErrorResources.ResourceManager.GetString(key, culture);
                }
                else
                {
                    // Enum.GetName returns null for a value with no named member.
                    return Enum.GetName(typeof(AdsErrorCode), nCode);
                }
            }
            catch (Exception)
            {
            }
            return String.Empty;
        }

        /// <summary>
        /// Reads 4 bytes at the given offset of the axis state group (NCIDXG_AXSTATE plus id). It
        /// returns null for a bad id, no connection or a short reply, and rethrows ADS errors.
        /// </summary>
        public static async Task<UInt32?> GetNcAxisStateUint32Parameter(TcDM2Ads ncAdsClient, int nAxisId, uint paraId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXSTATE + (uint)nAxisId, paraId, 4);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 4)
                            {
                                return BitConverter.ToUInt32(arrByte, 0);
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return null;
        }
        /// <summary>
        /// Reads 256 bytes from offset 0 of the axis state group and wraps them in
        /// NCADS_AXISSTATE_ONLINESTRUCT2. Null comes back only for a bad id, no connection or a
        /// null reply. A short reply still gives an object, with all fields 0.
        /// </summary>
        public static async Task<NCADS_AXISSTATE_ONLINESTRUCT2> GetNcAxisStateOnline(TcDM2Ads ncAdsClient, int nAxisId)
        {
            NcAds.NCADS_AXISSTATE_ONLINESTRUCT2 ncAxisState = null;
            try
            {
                if (nAxisId > 0)
                {
                    if ((ncAdsClient != null) && (ncAdsClient.IsConnected))
                    {
                        uint offset = 0;
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXSTATE + (uint)nAxisId, offset, 256);
                        if (arrByte != null)
                        {
                            ncAxisState = new NCADS_AXISSTATE_ONLINESTRUCT2(arrByte);
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return ncAxisState;
        }
        
        /// <summary>
        /// Reads 1024 bytes from offset 0 of the axis parameter group and wraps them in
        /// NCADS_AXISPARAM_STRUCT, which parses the first 648. Null comes back only for a bad id,
        /// no connection or a null reply. A shorter reply gives an object with null name arrays.
        /// </summary>
        public static async Task<NCADS_AXISPARAM_STRUCT> GetNcAxisParam(TcDM2Ads ncAdsClient, int nAxisId)
        {
            NcAds.NCADS_AXISPARAM_STRUCT ncAxisParam = null;
            try
            {
                if (nAxisId > 0)
                {
                    if ((ncAdsClient != null) && (ncAdsClient.IsConnected))
                    {
                        uint offset = 0;
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, offset, 1024);
                        if (arrByte != null)
                        {
                            ncAxisParam = new NCADS_AXISPARAM_STRUCT(arrByte);
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return ncAxisParam;
        }

        /// <summary>
        /// Fetches the online state, then reads the unit flags, and returns the actual position in
        /// caller units. The value is multiplied by 1000 under POSMILLI and taken from the modulo
        /// field under POSMODULO. Every failure, including an AdsErrorException from the first
        /// call, ends in 0.0, so a real zero position and a failed read look the same.
        /// </summary>
        public static async Task<double> GetNcAxisPositionOnline(TcDM2Ads ncAdsClient, int nAxisId)
        {
            double dPosAct = 0.0;
            try
            {
                NCADS_AXISSTATE_ONLINESTRUCT2 online = await GetNcAxisStateOnline(ncAdsClient, nAxisId);
                if (online != null)
                {
                    // The 0.0 start value is always replaced once the flags are read. If the flags
                    // read fails, dPosAct stays 0.0 rather than being multiplied.
                    double dPosGeometFactor = 0.0;
                    byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, NCIDXO_AXP_UNITFLAGS, 4);
                    if ((arrByte != null) && (arrByte.Length >= 4))
                    {
                        uint unitFlags = BitConverter.ToUInt32(arrByte, 0);
                        if ((unitFlags & nUNITFLAGS_POSMILLI) > 0)
                            dPosGeometFactor = 1000.0;
                        else
                            dPosGeometFactor = 1.0;

                        // Example: NC modulo position 0.12 with POSMILLI and POSMODULO set gives
                        // 0.12 × 1000 = 120.
                        if ((unitFlags & nUNITFLAGS_POSMODULO) > 0)
                            dPosAct = online.fPosIstModulo * dPosGeometFactor;
                        else
                            dPosAct = online.fPosIst * dPosGeometFactor;
                    }
                }
            }
            catch (Exception)
            {
            }
            return dPosAct;
        }

        /// <summary>
        /// This variant takes a state snapshot the caller already holds, saving one 256-byte read.
        /// It still reads the unit flags, with no id or connection check of its own. Any exception
        /// from that read is swallowed and gives 0.0.
        /// </summary>
        public static async Task<double> GetNcAxisPositionOnline(TcDM2Ads ncAdsClient, int nAxisId, NCADS_AXISSTATE_ONLINESTRUCT2 online)
        {
            double dPosAct = 0.0;
            try
            {
                if (online != null)
                {
                    double dPosGeometFactor = 0.0;
                    byte[] arrByte = await ncAdsClient.Read(NCIDXG_AXPARMS + (uint)nAxisId, NCIDXO_AXP_UNITFLAGS, 4);
                    if ((arrByte != null) && (arrByte.Length >= 4))
                    {
                        uint unitFlags = BitConverter.ToUInt32(arrByte, 0);
                        if ((unitFlags & nUNITFLAGS_POSMILLI) > 0)
                            dPosGeometFactor = 1000.0;
                        else
                            dPosGeometFactor = 1.0;

                        if ((unitFlags & nUNITFLAGS_POSMODULO) > 0)
                            dPosAct = online.fPosIstModulo * dPosGeometFactor;
                        else
                            dPosAct = online.fPosIst * dPosGeometFactor;
                    }
                }
            }
            catch (Exception)
            {
            }
            return dPosAct;
        }

        /// <summary>
        /// Reads 4 bytes at offset 25 of NCIDXG_ENCPARMS plus the given id, with no id or
        /// connection check. Any exception gives 0, which is indistinguishable from a stored value
        /// of 0.
        /// </summary>
        public static async Task<uint> GetNcEncoderReferencSystem(TcDM2Ads ncAdsClient, int nAxisId)
        {
            UInt32 uRefSys = 0;
            try
            {
                byte[] arrByte = await ncAdsClient.Read(NCIDXG_ENCPARMS + (uint)nAxisId, 25, 4);
                if ((arrByte != null) && (arrByte.Length >= 4))
                {
                    uRefSys = BitConverter.ToUInt32(arrByte, 0);
                }
            }
            catch (Exception)
            {
            }
            return uRefSys;
        }

        /// <summary>
        /// Reads 8 bytes at the given offset of NCIDXG_DRIVEPARMS plus the id and returns them as a
        /// double. It follows the same null and rethrow rules as GetNcAxisParamDouble.
        /// </summary>
        public static async Task<double?> GetNcDriveParamDouble(TcDM2Ads ncAdsClient, int nAxisId, uint paraId)
        {
            try
            {
                if (nAxisId > 0)
                {
                    if (ncAdsClient != null && ncAdsClient.IsConnected)
                    {
                        byte[] arrByte = await ncAdsClient.Read(NCIDXG_DRIVEPARMS + (uint)nAxisId, paraId, 8);
                        if (arrByte != null)
                        {
                            if (arrByte.Length >= 8)
                            {
                                return BitConverter.ToDouble(arrByte, 0);
                            }
                        }
                    }
                }
            }
            catch (AdsErrorException)
            {
                throw;
            }
            return null;
        }
    }
}
