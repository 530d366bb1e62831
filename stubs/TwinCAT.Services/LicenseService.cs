// Stand-in for the TwinCAT.Services library: the licence services. There is no licence store
// here, so they always refuse: no product, demo or function licence is ever valid, and a product
// key is never accepted.
namespace TwinCAT.Services
{
    using System;
    using System.Linq;
    using TwinCAT.Core;
    using TwinCAT.PlugInFramework;

    public enum LicenseType
    {
        MainLicense,
        Runtime,
        AutomationInterface
    }

    public interface ILicenseCheck
    {
        bool SupportsLicensing { get; }
        bool IsProductLicensed { get; }
        void ReloadLicenses();
        bool TryCheckRequiredLicense(LicenseType requiredLicense, out LicenseType licenseType);
    }

    public interface ILicenseSetTc2
    {
        string ProductKey { get; }
        void SetProductLicense(string productKey);
    }

    public interface ILicenseLimitations
    {
        bool IsTimeLimited { get; }
        DateTime TimeLimit { get; }
    }

    public interface ILicenseInfo
    {
        string FunctionKey { get; }
        bool IsValid { get; }
        int Level { get; }
        DateTime ExpireTime { get; }
    }

    public interface ILicenseServiceTc3
    {
        ILicenseInfo[] LicenseInfos { get; }
    }

    /// <summary>The state of one function licence that the application asked for: never valid here.</summary>
    internal class RefusedLicenseInfo : ILicenseInfo
    {
        public RefusedLicenseInfo(FunctionLicenseInfo function)
        {
            FunctionKey = function.FunctionKey;
        }

        public string FunctionKey { get; private set; }
        public bool IsValid { get { return false; } }
        public int Level { get { return 0; } }
        public DateTime ExpireTime { get { return DateTime.MinValue; } }
    }

    public abstract class LicenseServiceBase<T> : SingletonPlugIn<T>, ILicenseCheck, ILicenseServiceTc3 where T : class, new()
    {
        private ILicenseInfo[] _licenseInfos = new ILicenseInfo[0];

        protected LicenseServiceBase(string name, Guid guid)
            : base(name, guid, new Version(1, 0))
        {
        }

        public bool SupportsLicensing { get { return true; } }
        public bool IsProductLicensed { get { return false; } }
        public bool IsDemoLicensed { get { return false; } }
        public bool IsTimeOut { get { return false; } }

        /// <summary>One entry per function licence that the application registered.</summary>
        public ILicenseInfo[] LicenseInfos
        {
            get { return _licenseInfos; }
        }

        public void ReloadLicenses()
        {
            _licenseInfos = ApplicationInfoService.Instance.LicenseLevels.Select(f => (ILicenseInfo)new RefusedLicenseInfo(f)).ToArray();
        }

        public bool TryCheckRequiredLicense(LicenseType requiredLicense, out LicenseType licenseType)
        {
            licenseType = requiredLicense;
            return false;
        }

        public bool TryCheckRequiredSubLicense(LicenseType requiredLicense, int level, string productName, bool reload, ref LicenseType licenseType)
        {
            return false;
        }
    }

    public class LicenseService : LicenseServiceBase<LicenseService>, ILicenseSetTc2, ILicenseLimitations
    {
        public LicenseService()
            : base("TwinCAT.License", new Guid("1886e070-a57f-4ce8-93f2-744d856f4eb4"))
        {
        }

        /// <summary>No key is stored.</summary>
        public string ProductKey { get { return string.Empty; } }

        public void SetProductLicense(string productKey)
        {
            throw new ErrorException(string.Format("The product key '{0}' is refused.", productKey));
        }

        public bool IsTimeLimited { get { return false; } }
        public DateTime TimeLimit { get { return DateTime.MaxValue; } }
    }

    public class LicenseServiceTc3 : LicenseServiceBase<LicenseServiceTc3>
    {
        public LicenseServiceTc3()
            : base("TwinCAT.LicenseTc3", new Guid("19046f81-5f7b-4454-a210-bc532d07480b"))
        {
        }
    }
}
