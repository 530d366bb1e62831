/*
 * Filters absolute feedback position choices: all, only singleturn, or only multiturn.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public enum AbsoluteFeedbackPosFilterEnum { All, Singleturn, Multiturn }
}
