/*
 * Keeps one encrypted license for the whole process and hands out its decrypted form on request.
 * AddProcessLicenses reads the license from an embedded assembly resource and deserializes it with
 * XmlSerializer. It decrypts the license, rejects it if it has expired, and only then stores the
 * encrypted form in s_license. FindLicense and GetAvailableLicense decrypt that stored copy again
 * on every call and return null when nothing is stored or validation fails. CheckProductUri builds
 * on FindLicense, so it checks nothing until AddProcessLicenses has succeeded. The Save and Load
 * methods only move an EncryptedLicense to and from XML files or streams and never touch the
 * stored license.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A global manager for application license objects.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The application license is used licensed SDK related products at runtime. 
    /// This class is the main entry into licensing.
    /// </para>
    /// <para>
    /// The AddProcessLicence() method is used to add a license for all domains in 
    /// the current process it is typically called when a process starts up.
    /// </para>
    /// </remarks>
    /// <exception cref="NormeTra.UaBase.ServiceResultException" />
    public static class ApplicationLicenseManager
    {
        #region Public Methods
        /// <summary>
        /// Finds a license which matches the specified product.
        /// </summary>
        /// <param name="productKey">The product key.</param>
        /// <returns>The encypted license for the product</returns>    
        public static ApplicationLicense FindLicense(string productKey)
        {
            // A null or empty key returns null before the lock is taken, so it never waits on a
            // concurrent AddProcessLicenses.
            if (string.IsNullOrEmpty(productKey))
            {
                TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey is NULL.");
                return null;
            }
            ApplicationLicense license = null;

            lock (s_lock)
            {
                // Unlike in ValidateLicense, an exception from this constructor is not caught here
                // and reaches the caller while the lock is held.
                LicensedProduct product = new LicensedProduct(productKey);

                // validate the license key.
                if (s_license == null)
                {
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense failed because AddProcessLicenses was not called.");
                    return null;
                }

                // This is an exact, case-sensitive string comparison, so a key that differs only
                // in letter case is rejected.
                if (s_license.ProductKey != productKey)
                {
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey mismatch ({0} != {1}).", s_license.ProductKey, productKey);
                    return null;
                }

                // This first pass decrypts with the key stored inside the license itself, and
                // ValidateLicense turns any exception into null.
                license = ValidateLicense(s_license);

                if (license == null)
                {
                    TraceBase<TraceStackModuleInfo>.Error(
                        "Validate License against self failed: Id={0} Key={1}",
                        s_license.ProductId,
                        s_license.ProductKey
                        );

                    return null;
                }

                // validate the product key.
                license = product.ValidateLicence(s_license.EncryptedData);

                // The second pass uses the product built from the caller's key and replaces the
                // result of the first pass. Exceptions from ValidateLicence are not caught on this
                // path.
                if (license == null)
                {
                    TraceBase<TraceStackModuleInfo>.Error(
                        "Validate ProductKey against license failed: Id={0} Key={1}", 
                        s_license.ProductId,
                        s_license.ProductKey
                        );

                    return null;
                }
                
                // The lock is released as the method returns, so the decrypted license handed back
                // is not shared state.
                return license;
            }
        }

        /// <summary>
        /// Gets a single process license.
        /// </summary>
        /// <remarks>
        /// Only one license may be added per process.
        /// </remarks>
        /// <returns></returns>
        public static ApplicationLicense GetAvailableLicense()
        {
            ApplicationLicense license = null;

            lock (s_lock)
            {
                // With no stored license the method returns null and, unlike FindLicense, logs
                // nothing.
                if (s_license != null)
                {
                    // The decrypted result is never cached, so every call repeats the decryption
                    // while holding the lock.
                    license = ValidateLicense(s_license);
                }
            }

            return license;
        }

        /// <summary>
        /// Validates the license and converts it to an application license.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns></returns>
        private static ApplicationLicense ValidateLicense(EncryptedLicense license)
        {
            LicensedProduct product = null;

            try
            {
                // Key parsing and decryption sit in separate try blocks so the log shows which
                // step failed. Either failure yields null rather than an exception.
                product = new LicensedProduct(license.ProductKey);
            }
            catch (Exception e)
            {            
                TraceBase<TraceStackModuleInfo>.Error(e, "The ProductKey for ProductId ({0}) does not appear to be valid. Ignoring.", license.ProductId);
                return null;
            }

            ApplicationLicense decryptedLicense = null;

            try
            {
                decryptedLicense = product.ValidateLicence(license.EncryptedData);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "The application license for ProductId ({0}) does not appear to be valid. Ignoring.", license.ProductId);
                return null;
            }

            // all done.
            return decryptedLicense;
        }
        /// <summary>
        /// Saves the license in a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="license">The licenses.</param>
        public static void SaveLicence(string filePath, EncryptedLicense license)
        {
            // FileMode.Create truncates any existing file, and FileShare.None keeps other readers
            // and writers out until the stream is disposed.
            using (Stream ostrm = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                SaveLicence(ostrm, license);
            }
        }

        /// <summary>
        /// Saves the license in a stream.
        /// </summary>
        /// <param name="ostrm">The output stream.</param>
        /// <param name="license">The licenses.</param>
        public static void SaveLicence(Stream ostrm, EncryptedLicense license)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));

                serializer.Serialize(ostrm, license);
            }
            catch (Exception)
            {
                // The caught exception is not attached, so callers get only this message with a
                // null product.
                throw new ApplicationLicenseException((LicensedProduct)null, "Could not save license.");
            }          
        }
        /// <summary>
        /// Loads the licenses from a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public static EncryptedLicense LoadLicenses(string filePath)
        {
            // FileShare.ReadWrite lets the file be read even while another handle has it open for
            // writing.
            using (Stream istrm = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return LoadLicense(istrm);
            }
        }

        /// <summary>
        /// Loads the licenses from a stream.
        /// </summary>
        /// <param name="istrm">The input stream.</param>
        public static EncryptedLicense LoadLicense(Stream istrm)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));
            
            // Malformed XML makes Deserialize throw InvalidOperationException, which propagates
            // unchanged because nothing here catches it.
            EncryptedLicense license = (EncryptedLicense)serializer.Deserialize(istrm);

            // all done.
            return license;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Adds a license to the current process.
        /// </summary>
        /// <param name="assembly">The assembly containing the resource.</param>
        /// <param name="resourcePath">The resource path for the stream containing the license.</param>
        public static void AddProcessLicenses(Assembly assembly, string resourcePath)
        {
            // This entry trace pairs with the exit trace in the finally block, which runs even
            // when the method throws.
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ApplicationLicenseManager.AddProcessLicenses");
            }

            try
            {
                // An empty path is rejected with the same ArgumentNullException as a null one.
                if (String.IsNullOrEmpty(resourcePath))
                {
                    throw new ArgumentNullException("resourcePath");
                }

                if (assembly == null)
                {
                    // A null assembly falls back to the assembly whose code called this method.
                    assembly = Assembly.GetCallingAssembly();
                }

                // find the file which contains the embedded certificate data.
                Stream strm = assembly.GetManifestResourceStream(resourcePath);

                // check if the assembly was renamed after compilation.
                if (strm == null)
                {
                    // Manifest names usually carry a namespace prefix, so a case-insensitive
                    // suffix match is used and the first hit wins. For example, "License.xml"
                    // matches "MyApp.Resources.License.xml".
                    foreach (string resourceName in assembly.GetManifestResourceNames())
                    {
                        if (resourceName.EndsWith(resourcePath, StringComparison.OrdinalIgnoreCase))
                        {
                            strm = assembly.GetManifestResourceStream(resourceName);
                            break;
                        }
                    }

                    // can't find the license file.
                    if (strm == null)
                    {
                        // The format placeholders are numbered so the path appears before the
                        // assembly name in the message.
                        throw new ApplicationLicenseException(String.Format(
                            "The application license was not found. Path='{1}' Assembly='{0}'",
                            assembly.GetName().Name,
                            resourcePath));
                    }
                }

                // load the license object.
                using (Stream istrm = strm)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(EncryptedLicense));

                    EncryptedLicense license = null;

                    try
                    {
                        // The using block disposes the resource stream on every exit path,
                        // including the throws below.
                        license = (EncryptedLicense)serializer.Deserialize(strm);
                    }
                    catch (Exception e)
                    {
                        // The version reported is that of the assembly containing this class,
                        // which is the SDK whose license is expected.
                        Version sdkversion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                        string message = "The application license for could not be parsed. ";
                        message += "Please ensure you have a license file for NormeTra .NET SDK Version " + String.Format("{0}.{1}.{2}.{3}", sdkversion.Major, sdkversion.Minor, sdkversion.Build, sdkversion.Revision);
                        TraceBase<TraceStackModuleInfo>.Error(e, message);
                        throw new ApplicationLicenseException(message);
                    }
                
                    // find the product key for the product on this system.
                    LicensedProduct product = null;

                    try
                    {
                        // If this constructor throws, the error is only logged and product stays
                        // null. The decryption call below then throws inside its own try, so the
                        // failure is reported as an invalid license.
                        product = new LicensedProduct(license.ProductKey);
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "The ProductKey for ProductId ({0}) does not appear to be valid. Ignoring.", license.ProductId);                       
                    }

                    // decrypt the license.
                    ApplicationLicense applicationLicense = null;

                    try
                    {
                        applicationLicense = product.ValidateLicence(license.EncryptedData);
                    }
                    catch (Exception e)
                    {
                        Version sdkversion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                        string message = "The application license for ProductId (" + license.ProductId + ") is not valid. ";
                        message += "Please ensure you have a license file for NormeTra .NET SDK Version " + String.Format("{0}.{1}.{2}.{3}", sdkversion.Major, sdkversion.Minor, sdkversion.Build, sdkversion.Revision);
                        TraceBase<TraceStackModuleInfo>.Error(e, message);                      
                        // The original exception is kept as the inner exception so the cause of
                        // the decryption failure is preserved.
                        throw new ApplicationLicenseException(product, message, e);
                    }

                    // An ExpiryDate equal to DateTime.MinValue means no expiry, and both date
                    // checks are skipped. Otherwise the date is compared against UTC now.
                    if (applicationLicense.ExpiryDate > DateTime.MinValue)
                    {
                        if (applicationLicense.ExpiryDate < DateTime.UtcNow)
                        {
                            string error = "The application license for ProductId (" + license.ProductId + ") expired on " + applicationLicense.ExpiryDate.ToString("yyyy-MM-dd") + ".";
                            TraceBase<TraceStackModuleInfo>.Error(error);
                            throw new ApplicationLicenseException(product, error);
                        }
                        else
                        {
                            string info = "The application license for ProductId (" + license.ProductId + ") expires on " + applicationLicense.ExpiryDate.ToString("yyyy-MM-dd") + ".";
                            if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                            {
                                TraceBase<TraceStackModuleInfo>.Info(info);
                            }
                        }
                    }

                    // A trial license is only logged, not rejected, and is still stored below.
                    if (applicationLicense.IsTrial)
                    {
                        string error = "The application license for ProductId (" + license.ProductId + ") is only a trial and will stop working after 1 hour.";
                        TraceBase<TraceStackModuleInfo>.Error(error);
                    }

                    // save license.
                    lock (s_lock)
                    {
                        // The license is stored only after every check has passed, so a failed
                        // call leaves any earlier license in place. A successful call replaces the
                        // earlier one.
                        s_license = license;
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ApplicationLicenseManager.AddProcessLicenses");       
                }       
            }
        }

        /// <summary>
        /// Clears the process licenses.
        /// </summary>
        public static void ClearProcessLicenses()
        {
            lock (s_lock)
            {
                // This message is written without checking IncludeInfo, unlike the other Info
                // traces in this class.
                TraceBase<TraceStackModuleInfo>.Info("ClearProcessLicenses called!!!");
                s_license = null;
            }
        }

        /// <summary>
        /// Throws an exception if the application license does not allow thje product uri of the application.
        /// </summary>
        /// <param name="application"></param>
        public static void CheckProductUri(ApplicationDescription application)
        {
            if (application != null)
            {
                // A ClientAndServer application passes through both blocks, so its ProductUri must
                // satisfy both the client and the server restriction.
                if (application.ApplicationType == ApplicationType.Client || application.ApplicationType == ApplicationType.ClientAndServer)
                {
                    // FindLicense returns null unless the stored ProductKey equals this fixed key
                    // exactly, and a null result skips the check without error.
                    ApplicationLicense l = FindLicense("PRODUCT_KEY_PLACEHOLDER");
                    if (l != null)
                    {
                        // An empty ProductUriClient in the license allows any URI. Otherwise the
                        // match must be exact and case-sensitive.
                        if (!String.IsNullOrEmpty(l.ProductUriClient) && l.ProductUriClient != application.ProductUri)
                        {
                            throw new ApplicationLicenseException("Client Product URI does not match the license Product URI.");
                        }
                    }
                }

                if (application.ApplicationType == ApplicationType.Server || application.ApplicationType == ApplicationType.ClientAndServer)
                {
                    ApplicationLicense l = FindLicense("PRODUCT_KEY_PLACEHOLDER");
                    if (l != null)
                    {
                        if (!String.IsNullOrEmpty(l.ProductUriServer) && l.ProductUriServer != application.ProductUri)
                        {
                            throw new ApplicationLicenseException("Server Product URI does not match the license Product URI.");
                        }
                    }
                }
            }
        }
    #endregion

    #region Private Fields
    /// <summary>
    /// Every read and write of s_license goes through this lock: FindLicense, GetAvailableLicense,
    /// AddProcessLicenses and ClearProcessLicenses.
    /// </summary>
    private static object s_lock = new ApplicationLicenseManagerLock();
    /// <summary>
    /// The license is kept in encrypted form, and each lookup decrypts it again through
    /// LicensedProduct.
    /// </summary>
    private static EncryptedLicense s_license;
    #endregion
  }
}
