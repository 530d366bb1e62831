/*
 * Names the parts of an NC axis and the process image variables of its encoder and drive. The
 * variables are numbered in separate ranges by part and direction.
 */
namespace CalreTra.TcDriveManagerLib
{
  public enum eNcAxisComponentType
  {
    NcAxis_Encoder = 0,
    NcAxis_Drive = 1,
    NcAxis_Ctrl = 2,
  }

  /// <summary>
  /// Each block has its own range: encoder inputs 0 to 14, encoder outputs 50 to 63, drive inputs
  /// 100 to 104 and drive outputs 150 to 159. No block here belongs to the NcAxis_Ctrl part.
  /// </summary>
  public enum eNcAxisComponentVarSubItem
  {
    NcEncoder_Inputs_nInData1 = 0,
    NcEncoder_Inputs_nInData2 = 1,
    NcEncoder_Inputs_nStatus1 = 2,
    NcEncoder_Inputs_nStatus2 = 3,
    NcEncoder_Inputs_nStatus3 = 4,
    NcEncoder_Inputs_nStatus4 = 5,
    NcEncoder_Inputs_nInData3 = 6,
    NcEncoder_Inputs_nInData4 = 7,
    NcEncoder_Inputs_nInData5 = 8,
    NcEncoder_Inputs_nInData6 = 9,
    NcEncoder_Inputs_nStatus5 = 10,
    NcEncoder_Inputs_nStatus6 = 11,
    NcEncoder_Inputs_nStatus7 = 12,
    NcEncoder_Inputs_nStatus8 = 13,
    NcEncoder_Inputs_nDcInputTime = 14,
    NcEncoder_Outputs_nOutData1 = 50,
    NcEncoder_Outputs_nOutData2 = 51,
    NcEncoder_Outputs_nCtrl1 = 52,
    NcEncoder_Outputs_nCtrl2 = 53,
    NcEncoder_Outputs_nCtrl3 = 54,
    NcEncoder_Outputs_nCtrl4 = 55,
    NcEncoder_Outputs_nOutData3 = 56,
    NcEncoder_Outputs_nOutData4 = 57,
    NcEncoder_Outputs_nOutData5 = 58,
    NcEncoder_Outputs_nOutData6 = 59,
    NcEncoder_Outputs_nCtrl5 = 60,
    NcEncoder_Outputs_nCtrl6 = 61,
    NcEncoder_Outputs_nCtrl7 = 62,
    NcEncoder_Outputs_nCtrl8 = 63,
    NcDrive_Inputs_nInData1 = 100,
    NcDrive_Inputs_nStatus1 = 101,
    NcDrive_Inputs_nStatus2 = 102,
    /// <summary>
    /// Values run on by one within a block whatever the name suffix, so nStatus4 is 103, directly
    /// after nStatus2 at 102.
    /// </summary>
    NcDrive_Inputs_nStatus4 = 103,
    NcDrive_Inputs_nInData3 = 104,
    NcDrive_Outputs_nOutData1 = 150,
    NcDrive_Outputs_nOutData2 = 151,
    NcDrive_Outputs_nCtrl1 = 152,
    NcDrive_Outputs_nCtrl2 = 153,
    NcDrive_Outputs_nCtrl3 = 154,
    NcDrive_Outputs_nCtrl4 = 155,
    NcDrive_Outputs_nOutData3 = 156,
    NcDrive_Outputs_nOutData4 = 157,
    NcDrive_Outputs_nOutData5 = 158,
    NcDrive_Outputs_nOutData6 = 159,
    /// <summary>
    /// 500 lies outside every block, so it cannot clash with a real sub-item.
    /// </summary>
    NcAxisComponentVarSubItem_Unknown = 500,
  }
}
