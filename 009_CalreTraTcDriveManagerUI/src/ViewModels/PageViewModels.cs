/*
 * Declares page refresh modes (normal, upload, automatic upload) and the groups that sort manual
 * data sheet items.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public enum TcDMRefreshMode
    {
        Normal,
        Upload,
        AutoUpload
    }

    public enum ManualDataSheetItemGroup
    {
        Basic,
        OnlineEvaluable,
        NominalPoints,
        Brake,
        TemperatureSensor,
        Feedback,
        BrakeOverloadFactor,
        MiFiCurve,
        LqiCurve
    }
}
