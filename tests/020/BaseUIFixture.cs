using TwinCAT.BaseUI;
using TwinCAT.PlugInFramework;
using Xunit;

namespace Tests.BaseUI
{
    /// <summary>Loads the base UI's plug-ins into the container once, as the host does before any splash is used.</summary>
    public class BaseUIFixture
    {
        public BaseUIFixture()
        {
            if (ServiceContainer.Current.GetService(ProgressSplashService.ServiceName) == null)
            {
                ServiceContainer.Current.Compose(typeof(ProgressSplashService).Assembly);
                ServiceContainer.Current.Connect(null);
            }
        }
    }

    /// <summary>The splash screen, the plug-ins and the application info are process-wide, so these tests run one after another and apart from the others.</summary>
    [CollectionDefinition("BaseUI", DisableParallelization = true)]
    public class BaseUICollection : ICollectionFixture<BaseUIFixture>
    {
    }
}
