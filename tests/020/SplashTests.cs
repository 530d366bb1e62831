using System;
using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.BaseUI;
using Xunit;

namespace Tests.BaseUI
{
    [Collection("BaseUI")]
    public class SplashTests
    {
        private static string StatusShown(Form splash)
        {
            Label label = (Label)splash.Controls.Find("lblStatus", true)[0];
            // Invoke reads the label on the thread that owns the splash, which need not be this
            // one.
            return (string)splash.Invoke(new Func<string>(() => label.Text));
        }

        [Fact]
        public void SplashShowsStatusAndProgressAndCloses()
        {
            UiThread.Run(() =>
            {
                SplashScreen.ShowImmediatly();
                try
                {
                    // The splash opens asynchronously, so wait for it before Single looks it up.
                    Ui.Pump(2000, () => Application.OpenForms.OfType<SplashScreen>().Any());
                    Form splash = Application.OpenForms.OfType<SplashScreen>().Single();
                    SplashScreen.SetStatus("Loading");
                    SplashScreen.Progress = 40;
                    Ui.Pump(2000, () => StatusShown(splash) == "Loading");
                    Assert.Equal("Loading", StatusShown(splash));
                    Assert.Equal(40, SplashScreen.Progress);
                    Assert.True(SplashScreen.IsUsed);

                    // Longer than 104 characters: only the last 100 are shown, behind "... ".
                    string text = new string('a', 50) + new string('b', 100);
                    SplashScreen.SetStatus(text);
                    Ui.Pump(2000, () => StatusShown(splash) != "Loading");
                    // 150 characters exceed 104, so only the last 100 are kept, behind "... ", for
                    // 104 in all.
                    Assert.Equal("... " + new string('b', 100), StatusShown(splash));
                }
                finally
                {
                    // Closing in finally keeps a failed assert from leaving the splash open for
                    // later tests.
                    SplashScreen.CloseImmediatly();
                }
                Ui.Pump(3000, () => !SplashScreen.IsUsed);
                Assert.False(SplashScreen.IsUsed);
                // After closing, Progress reads 100 even though it was last set to 40.
                Assert.Equal(100, SplashScreen.Progress);
            });
        }
    }
}
