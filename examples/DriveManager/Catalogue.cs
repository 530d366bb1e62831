using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase.Models.OrderCode;

namespace Examples.DriveManager
{
    /// <summary>
    /// Chooses where the pools of the drive base read the peripherals database, as a developer
    /// sets it in the registry: the signed database next to the assembly (Database), or the
    /// developer peripherals root (Peripherals, the same sheets in the root's layout), which the
    /// pools read unsigned, its additional files found through the local network path. The pools
    /// read the choice once per process.
    /// </summary>
    public static class Catalogue
    {
        private const string DriveBaseKey = @"Software\Privalix\TwinCAT3\3.1\TcDriveBase";

        /// <summary>The developer peripherals root shipped beside the assembly.</summary>
        public static string DeveloperRoot
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(MotorPool).Assembly.Location), "Peripherals"); }
        }

        /// <param name="root">Another developer root in the same layout, when not the one shipped.</param>
        public static void Use(bool developerRoot, string root = null)
        {
            root = root ?? DeveloperRoot;
            lock (DriveBaseKey)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DriveBaseKey))
                {
                    // Values already set stay untouched, so that pools loading meanwhile read them whole.
                    if (developerRoot && (!(key.GetValue("UseTfsPeripherals") is int use) || use != 1 || (string)key.GetValue("PeripheralsTfsRoot") != root))
                    {
                        key.SetValue("UseTfsPeripherals", 1);
                        key.SetValue("PeripheralsTfsRoot", root);
                    }
                    else if (!developerRoot)
                    {
                        key.DeleteValue("UseTfsPeripherals", false);
                        key.DeleteValue("PeripheralsTfsRoot", false);
                    }
                }
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Path.Combine(DriveBaseKey, @"Datamanager\Path")))
                {
                    if (developerRoot && (string)key.GetValue("LocalNetworkDataPath") != root)
                        key.SetValue("LocalNetworkDataPath", root);
                    else if (!developerRoot)
                        key.DeleteValue("LocalNetworkDataPath", false);
                }
            }
        }

        /// <summary>The article models of the pools that sell articles (motors by their addenda).</summary>
        public static IEnumerable<IArticleModel> ArticleModels
        {
            get
            {
                return MotorAddendaPoolExtra.Instance.ModelList.Cast<IArticleModel>()
                    .Concat(DrivePoolExtra.Instance.ModelList).Concat(GearboxPoolExtra.Instance.ModelList)
                    .Concat(CablePoolExtra.Instance.ModelList).Concat(BrakeResistancePoolExtra.Instance.ModelList)
                    .Concat(AccessoriesPoolExtra.Instance.ModelList);
            }
        }

        /// <summary>The article model with this general order code (or the one that replaced it).</summary>
        public static IArticleModel FindModel(string generalOrderCode)
        {
            return new IArticleModel[]
            {
                MotorAddendaPoolExtra.Instance.LookupFromOrderCode(generalOrderCode), DrivePoolExtra.Instance.LookupFromOrderCode(generalOrderCode),
                GearboxPoolExtra.Instance.LookupFromOrderCode(generalOrderCode), CablePoolExtra.Instance.LookupFromOrderCode(generalOrderCode),
                BrakeResistancePoolExtra.Instance.LookupFromOrderCode(generalOrderCode), AccessoriesPoolExtra.Instance.LookupFromOrderCode(generalOrderCode),
            }.FirstOrDefault(m => m != null);
        }

        /// <summary>
        /// The order code configuration of the article that a full order code configures, or null.
        /// An article whose options do not fit the code refuses it.
        /// </summary>
        public static OrderCode Configure(string orderCode)
        {
            foreach (var model in ArticleModels)
            {
                var configuration = OrderCode.GenerateOrderCode(model);
                try
                {
                    if (configuration.SetConfigurationFromOrderCode(orderCode))
                        return configuration;
                }
                catch (Privalix.TcDriveCommon.Systems.ParametrizationException)
                {
                }
            }
            return null;
        }
    }
}
