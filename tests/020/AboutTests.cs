using System;
using System.Linq;
using System.Windows.Forms;
using Examples.Scope;
using TwinCAT.BaseUI;
using TwinCAT.PlugInFramework;
using TwinCAT.Services;
using Xunit;

namespace Tests.BaseUI
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel; these change shared singletons such as
    /// ApplicationInfoService and LicenseService.
    /// </summary>
    [Collection("BaseUI")]
    public class AboutTests
    {
        [Fact]
        public void AboutBoxShowsProductVersionAndRefusedLicence()
        {
            UiThread.Run(() =>
            {
                ApplicationInfoService info = SingletonPlugIn<ApplicationInfoService>.Instance;
                info.ProductName = "Scope View";
                info.ProductVersion = new Version(3, 4, 3);
                using (var about = new AboutDialog())
                {
                    about.Show();
                    Ui.Pump(300);
                    Assert.Equal("About Scope View", about.Text);
                    Assert.Equal("Scope View", about.ProductName);
                    Assert.Equal("3.4.3", about.VersionText);
                    Assert.Equal("Not licensed", about.SerialKeyText);
                }
            });
        }

        [Fact]
        public void TypedKeyIsNotTakenUnderTwinCat2()
        {
            UiThread.Run(() =>
            {
                ApplicationInfoService info = SingletonPlugIn<ApplicationInfoService>.Instance;
                // The TwinCAT version lives on a shared singleton, so it is saved here and
                // restored in the finally block for the tests that follow.
                Version version = info.TwinCATVersion;
                info.TwinCATVersion = new Version(2, 11);
                try
                {
                    using (var about = new AboutDialog())
                    {
                        about.Show();
                        Ui.Pump(300);
                        TextBox key = about.Controls.Find("textBoxProductKey", true).OfType<TextBox>().Single();
                        Assert.False(key.ReadOnly);
                        key.Text = "abcde-12345";
                        // Validation passes, yet the typed key is not taken: SerialKeyText stays
                        // empty and the product stays unlicensed.
                        Assert.True(about.ValidateChildren());
                        Assert.Equal(string.Empty, about.SerialKeyText);
                        Assert.False(SingletonPlugIn<LicenseService>.Instance.IsProductLicensed);
                    }
                }
                finally
                {
                    info.TwinCATVersion = version;
                }
            });
        }
    }
}
