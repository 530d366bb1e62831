/*
 * Builds, revokes, converts and signs certificates by handing each job to an external generator
 * executable through a temporary settings file. Most public operations follow the same path:
 * locate the executable with GetCertificateGeneratorPath and create a protected temp file with
 * GetTempFile. They then write one "-option value" line per setting followed by an empty line,
 * start the generator with "-f" and that file, wait for it to exit, and read the same file back
 * for "-error", "-thumbprint" or encoded result lines. Two static settings, the generator folder
 * and the temp folder, are shared by every call. The temp file is deleted in a finally block
 * whether the job succeeds or fails.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Globalization;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
#region CertificateFactory Class
	/// <summary>
	/// Creates certificates via a delegate to the command line utility.
	/// </summary>
	public static class CertificateFactory
	{
		#region Private Methods
		/// <summary>
		/// Gets the temporary file.
		/// </summary>
		/// <returns></returns>
		private static string GetTempFile()
		{
			string filePath = null;

			// With no TempFileFolder, Path.GetTempFileName supplies the name and already creates
			// an empty file. With a folder set, a random name is joined to it by a backslash and
			// nothing exists yet, so that folder must already exist.
			if (String.IsNullOrEmpty(TempFileFolder))
			{
				filePath = System.IO.Path.GetTempFileName();
			}
			else
			{
				filePath = TempFileFolder + "\\" + Path.GetRandomFileName();
			}

			// protect access to the file.
			try
			{
				// Creates or truncates the file so it exists before its access rules are changed.
				// The using block releases the handle at once, so the caller's writer can open the
				// file later.
				using (System.IO.File.Create(filePath))
				{
				}

				// The access rules below are Windows ACLs. Elsewhere (Mono) the file keeps its mode,
				// which Path.GetTempFileName sets to owner only.
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				{
					return filePath;
				}
				
				// Reads the file's current security descriptor so it can be rebuilt around the
				// current user alone.
				System.Security.AccessControl.FileSecurity fileSecurity = System.IO.File.GetAccessControl(filePath);
				// The true argument stops inheritance from the parent folder, and the false
				// argument drops the inherited rules instead of keeping them as explicit ones.
				fileSecurity.SetAccessRuleProtection(true, false);

				// Explicit and inherited rules are both enumerated from the descriptor read above,
				// and each is removed from this in-memory copy. Nothing reaches the disk until
				// SetAccessControl runs.
				foreach (System.Security.AccessControl.FileSystemAccessRule ace in fileSecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount)))
				{
					fileSecurity.RemoveAccessRule(ace);
				}

				// This is the only rule left: full control for the identity running this process,
				// so the file's own rules admit that account alone to the settings, passwords and
				// keys that callers write into it.
				System.Security.AccessControl.FileSystemAccessRule rule = new System.Security.AccessControl.FileSystemAccessRule(
					System.Security.Principal.WindowsIdentity.GetCurrent().Name,
					System.Security.AccessControl.FileSystemRights.FullControl,
					System.Security.AccessControl.AccessControlType.Allow);

				fileSecurity.AddAccessRule(rule);
				// Writes the rebuilt descriptor back. Until this line the file still carries the
				// rules it was created with.
				System.IO.File.SetAccessControl(filePath, fileSecurity);
			}
			catch (System.Exception)
			{
				File.Delete(filePath); // make sure part created files are cleaned up.
				// Rethrows the original exception after the partly prepared file is removed, so a
				// caller never receives a path when this method fails.
				throw;
			}

			// The returned file exists and is empty. On Windows it also carries only the current
			// user's rule. Deleting it is the caller's job.
			return filePath;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the certificate generator path.
		/// </summary>
		/// <value>The certificate generator path.</value>
		public static string CertificateGeneratorPath
		{
			// The value is a folder, not the executable itself. When it is null or empty,
			// GetCertificateGeneratorPath uses the folder of the executing assembly and also
			// searches Bin folders above it.
			get { return m_certificateGeneratorPath; }
			set { m_certificateGeneratorPath = value; }
		}

		/// <summary>
		/// Gets or sets the temporary file folder which can be used by all operations which generates temporary files.
		/// </summary>
		/// <value>The temporary file folder.</value>
		public static string TempFileFolder
		{
			// Null or empty selects Path.GetTempFileName in GetTempFile. Otherwise random file
			// names are placed in this folder. File.Create does not create folders, so the folder
			// must exist.
			get { return m_tempFileFolder; }
			set { m_tempFileFolder = value; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Creates a self-signed certificate.
		/// </summary>
		/// <param name="storeType">The store type.</param>
		/// <param name="storePath">The store path where the certificate is stored.</param>
		/// <param name="settings">The settings for the new certificate.</param>
		/// <returns>
		/// The certificate created.
		/// </returns>
		public static ICertificate CreateCertificate(
			string storeType,
			string storePath,
			CreateCertificateSettings settings)
		{
			// Entry and exit traces bracket the whole call. The matching exit trace is in the
			// outer finally, so it is written on every way out, including exceptions.
			if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceStackModuleInfo>.InterfaceCall("=> CertificateFactory.CreateCertificate");
			}

			// Set only for Windows stores. It keeps the Windows store path while storePath is
			// pointed at a temporary folder, and it triggers both the copy into the Windows store
			// and the folder cleanup in the outer finally.
			String originalStorePath = null;

			try
			{
				// An empty store type is inferred from the path: a Windows store path picks
				// "Windows", and anything else picks "Directory".
				if (String.IsNullOrEmpty(storeType))
				{
					storeType = SecurityUtils.IsWindowStorePath(storePath)?"Windows":"Directory";
				}

				// The comparison is ordinal and case-sensitive, so "windows" or "directory" are
				// rejected with NotSupportedException.
				if (storeType != "Directory" && storeType != "Windows")
				{
					throw new NotSupportedException("The certificate store type is not valid.");
				}

				// creating temporary store for Windows
				if (storeType == "Windows")
				{
					originalStorePath = storePath;
					// The result is read back through a Directory store, so a Windows request is
					// first built under a random folder in the system temp path. That folder ends
					// up holding the private key, and the outer finally removes it.
					storePath = System.IO.Path.GetTempPath() + Path.GetRandomFileName();

					if (String.IsNullOrEmpty(originalStorePath))
					{
						// A null or empty target defaults to the local machine personal store path
						// before it is validated below.
						originalStorePath = "LocalMachine\\My";
					}

					if (!SecurityUtils.IsWindowStorePath(originalStorePath))
					{
						throw new System.NotSupportedException("Only LocalMachine or CurrentUser can be used when creating certificates in a Windows store.");
					}

					// These checks run after storePath was redirected, so a failure here still
					// reaches the outer finally. Directory.Exists is false there because the
					// folder was never created, so nothing is deleted.
					if (settings.PrivateKeyFormat == "PEM")
					{
						throw new System.NotSupportedException("PEM keys cannot be saved in a Windows store.");
					}

					// check if password is provided.
					if (!String.IsNullOrEmpty(settings.PrivateKeyPassword))
					{
						throw new System.NotSupportedException("Passwords cannot be set on certificates in a Windows store.");
					}
				}

				// check directory store path.
				if (storeType == "Directory")
				{
					// CreateAlways makes the folder if it is missing. SuppressExceptions turns a
					// resolution failure into an empty result, which the next check reports as a
					// configuration error naming the given path.
					string directoryPath = FilePathUtils.GetAbsoluteDirectoryPath(
						storePath, 
						new FilePathSettings() { CreateAlways = true, SuppressExceptions = true });

					if (String.IsNullOrEmpty(directoryPath))
					{
						throw new StatusException(
							StatusCodes.BadConfigurationError,
							"The specified certificate store does not exist. StorePath='" + storePath + "'");
					}
					
					// From here on storePath is absolute. This matters because the generator runs
					// with its own folder as the working directory, where a relative path would
					// resolve differently.
					storePath = directoryPath;
				}

				// needs to be before the argument validation as this data might be required for the error.
				if (TraceBase<TraceStackModuleInfo>.IncludeData)
				{
					// The block groups the argument lines into one trace entry until EndDataBlock.
					// The values are logged before SetSuitableDefaults runs, so defaults filled in
					// later do not appear, while storePath already shows the redirected or
					// resolved folder.
					TraceBlock block = TraceBase<TraceStackModuleInfo>.StartDataBlock();

					// print all arguments to help diagnose the problem.
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "CreateCertificate {");
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "StorePath={0}", storePath);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "ApplicationName={0}", settings.CommonName);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "SubjectName={0}", settings.SubjectName);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "ApplicationUri={0}", settings.ApplicationUri);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "DomainNames={0}", new Variant((IEnumerable<string>)settings.DomainNames));
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "PublicKeyAlgorithm={0}", settings.KeySize);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "StartTime={0}", settings.StartTime);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "LifetimeInMonths={0}", settings.LifetimeInMonths);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "HashSizeInBits={0}", settings.HashSizeInBits);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "IsCA={0}", settings.IsCA);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "PrivateKeyFormat={0}", settings.PrivateKeyFormat);
					if (TraceBase<TraceStackModuleInfo>.IncludeData) TraceBase<TraceStackModuleInfo>.Data(block, "}");

					TraceBase<TraceStackModuleInfo>.EndDataBlock(block);
				}

				// Resolved outside the inner try, so a missing generator raises its configuration
				// StatusException to the caller directly, without the "via a proxy" wrapping
				// applied further down.
				FileInfo executablePath = GetCertificateGeneratorPath();

				// verify and set settings.
				SetSuitableDefaults(settings);

				// replace '=' with '/'.
				settings.SubjectName = SecurityUtils.ChangeSubjectNameDelimiter(settings.SubjectName, '/');

				// write the settings to a temporary file.
				String tempFile = GetTempFile();

				// Everything from here on, including StatusExceptions raised for generator errors,
				// is caught below and rethrown as a BadUnexpectedError StatusException whose inner
				// exception is the original.
				try
				{
					// The writer is not in a using block. It is closed explicitly before the
					// generator starts, so all buffered lines are flushed and the file is
					// released.
					System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile);
					// The command line comes first. If it is still the first non-empty line when
					// the file is read back, the generator did not rewrite the file, and the read
					// loop reports that.
					writer.WriteLine("-cmd issue");
					writer.WriteLine("-storePath {0}", storePath);

					if (!String.IsNullOrEmpty(settings.CommonName))
					{
						writer.WriteLine("-applicationName {0}", settings.CommonName);
					}

					if (!String.IsNullOrEmpty(settings.SubjectName))
					{
						writer.WriteLine("-subjectName {0}", settings.SubjectName);
					}

					// The password is written as given. TraceCertificateGeneratorfile replaces it
					// with asterisks when the file is logged.
					if (!String.IsNullOrEmpty(settings.PrivateKeyPassword))
					{
						writer.WriteLine("-password {0}", settings.PrivateKeyPassword);
					}

					// The application URI and domain names are sent only for non-CA certificates,
					// which matches SetSuitableDefaults skipping URI generation for a CA.
					if (!settings.IsCA)
					{
						if (!String.IsNullOrEmpty(settings.ApplicationUri))
						{
							writer.WriteLine("-applicationUri {0}", settings.ApplicationUri);
						}

						if (settings.DomainNames != null && settings.DomainNames.Count > 0)
						{
							// Domain names are joined with commas and no leading separator. For
							// example, ["a", "b"] produces the line "-domainNames a,b".
							StringBuilder buffer = new StringBuilder();

							for (int ii = 0; ii < settings.DomainNames.Count; ii++)
							{
								if (buffer.Length > 0)
								{
									buffer.Append(",");
								}

								buffer.Append(settings.DomainNames[ii]);
							}

							writer.WriteLine("-domainNames {0}", buffer.ToString());
						}
					}

					writer.WriteLine("-keySize {0}", settings.KeySize);

					// DateTime.MinValue means "not set", so no start time is sent. The value is
					// the tick difference from the fixed base DateTime, in 100-nanosecond units; a
					// StartTime one day after that base gives 864000000000. The Kind of StartTime
					// is not taken into account.
					if (settings.StartTime > System.DateTime.MinValue)
					{
						writer.WriteLine("-startTime {0}", settings.StartTime.Ticks - (new DateTime(1601, 1, 1)).Ticks);
					}

					writer.WriteLine("-lifetimeInMonths {0}", settings.LifetimeInMonths);
					// Hash sizes below 160 bits are replaced by 256: 0 or 128 becomes 256, while
					// 160, 256 or 384 pass through. Create, Sign and CreateRequest replace only 0.
					writer.WriteLine("-hashSize {0}", (settings.HashSizeInBits < 160)?256:settings.HashSizeInBits);

					if (settings.IsCA)
					{
						writer.WriteLine("-ca true");
					}

					if (settings.PrivateKeyFormat == "PEM")
					{
						writer.WriteLine("-pem true");
					}	

					// write certificate issuer to the settings file.				
					if (settings.Issuer != null)
					{
						// With an Issuer pair, the issuer certificate and its private key are
						// written inline in their ByteString text form rather than as paths.
						// MaskSecret hides the key line when the file is traced.
						writer.WriteLine("-issuerCertificate {0}", new ByteString(settings.Issuer.Certificate.GetRawData()));
						writer.WriteLine("-issuerKeyFilePath {0}", new ByteString(settings.Issuer.PrivateKey));

						if (!String.IsNullOrEmpty(settings.Issuer.PrivateKeyPassword))
						{
							writer.WriteLine("-issuerKeyPassword {0}", settings.Issuer.PrivateKeyPassword);
						}

						if (settings.Issuer.PrivateKeyFormat == "PEM")
						{
							writer.WriteLine("-pemInput true");
						}
					}
					else
					{
						// Without an Issuer pair, a key file path and its password may be given
						// instead. With neither, the request contains no issuer lines at all.
						if (!String.IsNullOrEmpty(settings.IssuerKeyFilePath))
						{
							writer.WriteLine("-issuerKeyFilePath {0}", settings.IssuerKeyFilePath);
						}

						if (!String.IsNullOrEmpty(settings.IssuerKeyFilePassword))
						{
							writer.WriteLine("-issuerKeyPassword {0}", settings.IssuerKeyFilePassword);
						}
					}

					// Every request file ends with an empty line. The response loops below skip
					// empty lines.
					writer.WriteLine("");
					writer.Close();

					// The generator runs without a shell, without a window and without redirected
					// streams, so all communication goes through the file named after -f. Its
					// working directory is the generator's own folder.
					System.Diagnostics.Process process = new System.Diagnostics.Process();
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.RedirectStandardOutput = false;
					process.StartInfo.RedirectStandardError = false;
					process.StartInfo.RedirectStandardInput = false;
					process.StartInfo.CreateNoWindow = true;
					process.StartInfo.FileName = executablePath.FullName;
					process.StartInfo.Arguments = "-f \"" + tempFile + "\"";
					process.StartInfo.WorkingDirectory = executablePath.DirectoryName;

					if (TraceBase<TraceStackModuleInfo>.IncludeData)
					{
						// Traced before Start, so the log shows the request as written, with
						// secrets masked, not the response.
						TraceCertificateGeneratorfile(executablePath, tempFile);
					}

					process.Start();
					// Blocks without a timeout until the generator exits. The exit code is not
					// read, so success is judged only from the file contents.
					process.WaitForExit();

					// check for errors.
					string response = null;
					string thumbprint = null;
					System.IO.StreamReader reader = new System.IO.StreamReader(tempFile);

					try
					{
						// The same file is read back as the response. A "-cmd" line means it was
						// left untouched, a "-thumbprint" line ends the loop with the result, and
						// a "-error" line is raised with the whole line as its message. Other
						// lines are skipped, and if no thumbprint line appears, thumbprint stays
						// null.
						while ((response = reader.ReadLine()) != null)
						{
							// ignore empty lines.
							if (String.IsNullOrEmpty(response))
							{
								continue;
							}

							if (response.StartsWith("-cmd"))
							{
								// process likely crashed.
								throw new StatusException(
									StatusCodes.BadUnexpectedError,
									"Input file was not processed properly.");
							}

							if (response.StartsWith("-thumbprint"))
							{
								// The prefix is cut off and the rest trimmed; for example,
								// "-thumbprint  AB12" yields "AB12".
								thumbprint = response.Substring("-thumbprint".Length).Trim();
								break;
							}

							if (response.StartsWith("-error"))
							{
								throw new StatusException(
									StatusCodes.BadUnexpectedError,
									response);
							}
						}
					}
					finally
					{
						reader.Close();
					}

					// read new certificate from store.
					if (TraceBase<TraceStackModuleInfo>.IncludeData)
					{
						TraceBase<TraceStackModuleInfo>.Data("Thumbprint={0}", thumbprint);
					}

					ICertificate certificate = null;

					// The new certificate is always read from a Directory store at storePath,
					// which for Windows requests is the temporary folder. PEM keys are looked up
					// without the private key, password-protected keys use the directory store's
					// password overload, and all other cases ask for the private key.
					using (ICertificateStore store = SecurityUtils.CreateStore("Directory", storePath, false))
					{
						if (settings.PrivateKeyFormat == "PEM")
						{
							certificate = store.Find(thumbprint, false);
						}
						else if (!String.IsNullOrEmpty(settings.PrivateKeyPassword) && store is DirectoryCertificateStore)
						{
							DirectoryCertificateStore directoryStore = store as DirectoryCertificateStore;
							certificate = directoryStore.Find(null, thumbprint, settings.PrivateKeyPassword);
						}
						else
						{
							certificate = store.Find(thumbprint, true);
						}
					}

					// store certificate in the Windows Store if required.
					if (originalStorePath != null)
					{
						// For Windows requests, the certificate found in the temporary folder is
						// added to the target Windows store. The store is then reopened for the
						// lookup that follows.
						using (var originalStore = SecurityUtils.CreateStore("Windows", originalStorePath, false))
						{
							originalStore.Add(certificate, true, true);
						}

						// fetch the new certificate from the store (to ensure that the private key is returned).
						using (var originalStore = SecurityUtils.CreateStore("Windows", originalStorePath, false))
						{
							certificate = originalStore.Find(thumbprint, true);
						}
					}

					// For Windows requests, this is the copy read back from the Windows store, not
					// the one from the temporary folder.
					return certificate;
				}
				catch (System.Exception e)
				{
					// Logs and wraps every failure raised after the temp file exists, so a
					// generator "-error" line reaches the caller as the inner exception's message.
					TraceBase<TraceStackModuleInfo>.Error(e, "Could not create a certificate via a proxy.");
					throw new StatusException(e, StatusCodes.BadUnexpectedError, "Could not create a certificate via a proxy.");
				}
				finally
				{
					// The temp file is deleted on every path. Delete failures are swallowed so
					// they cannot replace the result or the exception already under way.
					if (tempFile != null)
					{
						try
						{
							System.IO.File.Delete(tempFile);
						}
						catch
						{
						}
					}
				}
			}
			finally
			{
				// Runs even when validation failed early. It checks Directory.Exists before
				// deleting the temporary store folder and everything in it.
				if (originalStorePath != null)
				{
					try
					{
						if (Directory.Exists(storePath))
						{
							Directory.Delete(storePath, true);
						}
					}
					catch (Exception e)
					{
						TraceBase<TraceStackModuleInfo>.Error(e, "Could not delete temporary file containing private key at {0}.", storePath);
						// ignore errors.
					}
				}

				if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
				{
					TraceBase<TraceStackModuleInfo>.InterfaceCall("<= CertificateFactory.CreateCertificate");
				}
			}
		}

		/// <summary>
		/// Traces the certificate generatorfile.
		/// </summary>
		/// <param name="executablePath">The executable path.</param>
		/// <param name="tempFile">The temp file.</param>
		private static void TraceCertificateGeneratorfile(FileInfo executablePath, string tempFile)
		{
			// Logs the generator path and each line of the temp file inside one trace block,
			// passing every line through MaskSecret. The reader is closed in finally so the file
			// is free when the generator starts.
			TraceBlock block = TraceBase<TraceStackModuleInfo>.StartDataBlock();
			TraceBase<TraceStackModuleInfo>.Data(block, "Calling {0} with", new object[] { executablePath.FullName });
			StreamReader reader = new StreamReader(tempFile);
			try
			{
				String line = null;
				while ((line = reader.ReadLine()) != null)
				{
					TraceBase<TraceStackModuleInfo>.Data(block, "  {0}", new object[] { MaskSecret(line) });
				}
			}
			finally
			{
				reader.Close();
			}
			TraceBase<TraceStackModuleInfo>.EndDataBlock(block);
		}

		/// <summary>
		/// Hides passwords and private keys in a line of the generator file.
		/// </summary>
		/// <param name="line">The line.</param>
		/// <returns>The line with any secret value replaced.</returns>
		private static string MaskSecret(string line)
		{
			// A line is masked only when it begins with one of these options followed by a space:
			// "-password abc" becomes "-password ****", while "-passwordX abc" or a bare
			// "-password" pass through. The key-path options are included because several callers
			// put the key bytes themselves on those lines. Certificate and request lines are not
			// masked.
			string[] secretOptions = new string[]
			{
				"-password",
				"-privateKeyPassword",
				"-issuerKeyPassword",
				"-privateKeyFilePath",
				"-issuerKeyFilePath"
			};

			foreach (string option in secretOptions)
			{
				if (line.StartsWith(option + " "))
				{
					return option + " ****";
				}
			}

			return line;
		}

		/// <summary>
		/// Revokes the specified certificate.
		/// </summary>
		/// <param name="storePath">The store path where the revocation list is stored.</param>
		/// <param name="certificate">Certificate to revoke.</param>
		/// <param name="issuerKeyFilePath">The path to the private key file which will be used to signed the revocation list.</param>
		/// <param name="issuerKeyFilePassword">The password for the issuer key file.</param>
		/// <exception cref="StatusException">StatusCodes.BadInvalidArgument - The store path does not exist.</exception>
		[Obsolete("Replaced by an")]
		public static void RevokeCertificate(string storePath, ICertificate certificate, string issuerKeyFilePath, string issuerKeyFilePassword)
		{
			// Finds the generator first. GetCertificateGeneratorPath throws a configuration
			// StatusException if it is missing, before any file is created.
			FileInfo executablePath = GetCertificateGeneratorPath();

			// find directory store.
			storePath = FilePathUtils.GetAbsoluteDirectoryPath(
				storePath, 
				new FilePathSettings());

			// A null result means the store folder could not be resolved, which is reported as
			// BadInvalidArgument.
			if (storePath == null)
			{
				throw new StatusException(
					StatusCodes.BadInvalidArgument, 
					"Certificate store does not exist: {0}",
					storePath);
			}

			// Both files come from Path.GetTempFileName, so TempFileFolder and the access rules
			// set by GetTempFile do not apply here. The certificate is passed as the path of a
			// file holding its raw bytes, not inline.
			string certificateFilePath = Path.GetTempFileName();
			string tempFile = Path.GetTempFileName();

			try
			{
				File.WriteAllBytes(certificateFilePath, certificate.GetRawData());
				
				System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile);
				writer.WriteLine("-cmd revoke", storePath);

				if (!String.IsNullOrEmpty(storePath))
				{
					writer.WriteLine("-storePath {0}", storePath);
				}

				if (!String.IsNullOrEmpty(certificateFilePath))
				{
					writer.WriteLine("-publicKeyFilePath {0}", certificateFilePath);
				}

				if (!String.IsNullOrEmpty(issuerKeyFilePath))
				{
					writer.WriteLine("-issuerKeyFilePath {0}", issuerKeyFilePath);
				}

				if (!String.IsNullOrEmpty(issuerKeyFilePassword))
				{
					writer.WriteLine("-issuerKeyPassword {0}", issuerKeyFilePassword);
				}

				writer.WriteLine("");
				writer.Close();

				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.StartInfo.RedirectStandardError = false;
				process.StartInfo.RedirectStandardInput = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.FileName = executablePath.FullName;
				process.StartInfo.Arguments = "-f \"" + tempFile + "\"";
				process.StartInfo.WorkingDirectory = executablePath.DirectoryName;

				if (TraceBase<TraceStackModuleInfo>.IncludeData)
				{
					TraceCertificateGeneratorfile(executablePath, tempFile);
				}

				process.Start();
				// Waits without a timeout. Success is judged only from the rewritten file.
				process.WaitForExit();

				// check for errors.
				string response = null;
				System.IO.StreamReader reader = new System.IO.StreamReader(tempFile);

				try
				{
					// A "-thumbprint" line ends the scan, and its value is not used. "-cmd" or
					// "-error" lines throw, and those exceptions are caught below and wrapped.
					while ((response = reader.ReadLine()) != null)
					{
						// ignore empty lines.
						if (String.IsNullOrEmpty(response))
						{
							continue;
						}

						if (response.StartsWith("-cmd"))
						{
							// process likely crashed.
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								"Input file was not processed properly.");
						}

						if (response.StartsWith("-thumbprint"))
						{
							break;
						}

						if (response.StartsWith("-error"))
						{
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								response);
						}
					}
				}
				finally
				{
					reader.Close();
				}
			}
			catch (System.Exception e)
			{
				// Every failure, including the StatusExceptions above, is rethrown as a
				// BadUnexpectedError StatusException that carries the original as its inner
				// exception.
				throw new StatusException(
					e,
					StatusCodes.BadUnexpectedError,
					"Could not revoke a certificate via a proxy.");
			}
			finally
			{
				// Both temp files are deleted with errors ignored. Both were assigned before the
				// try, so the null checks always pass here.
				if (certificateFilePath != null)
				{
					try
					{
						File.Delete(certificateFilePath);
					}
					catch
					{
					}
				}

				if (tempFile != null)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Creates the certificate.
		/// </summary>
		/// <param name="storePath">The store path.</param>
		/// <param name="settings">The settings.</param>
		/// <returns></returns>
		public static ICertificate Create(string storePath, CreateCertificateSettings settings)
		{
			// Follows the same flow as CreateCertificate but supports directory stores only and
			// has no catch that wraps errors, so StatusExceptions from the generator or the store
			// lookup reach the caller unchanged. The trace text names CreateCertificate.
			if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceStackModuleInfo>.InterfaceCall("=> CertificateFactory.CreateCertificate");
			}

			try
			{
				// Checked inside the try so the exit trace in the finally is still written.
				if (settings == null)
				{
					throw new ArgumentNullException("settings");
				}

				FileInfo executablePath = GetCertificateGeneratorPath();

				if (!executablePath.Exists)
				{
					throw new StatusException(
						StatusCodes.BadConfigurationError,
						"Cannnot find the Opc.Ua.CertificateGenerator utility: {0}",
						executablePath);
				}

				// find directory store.
				storePath = FilePathUtils.GetAbsoluteDirectoryPath(
					storePath, 
					new FilePathSettings() { CreateAlways = true });
				
				// verify and set settings.
				SetSuitableDefaults(settings);

				// replace '=' with '/'.
				settings.SubjectName = SecurityUtils.ChangeSubjectNameDelimiter(settings.SubjectName, '/');

				// write the settings to a temporary file.
				string tempFile = GetTempFile();

				try
				{
					// The request mirrors CreateCertificate's with three differences: storePath
					// was resolved with CreateAlways but without SuppressExceptions, there is no
					// IssuerKeyFilePath fallback, and the hash size is replaced only when it is 0.
					System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile);
					writer.WriteLine("-cmd issue");
					writer.WriteLine("-storePath {0}", storePath);

					if (!String.IsNullOrEmpty(settings.CommonName))
					{
						writer.WriteLine("-applicationName {0}", settings.CommonName);
					}

					if (!String.IsNullOrEmpty(settings.SubjectName))
					{
						writer.WriteLine("-subjectName {0}", settings.SubjectName);
					}

					if (!settings.IsCA)
					{
						if (!String.IsNullOrEmpty(settings.ApplicationUri))
						{
							writer.WriteLine("-applicationUri {0}", settings.ApplicationUri);
						}

						if (settings.DomainNames != null && settings.DomainNames.Count > 0)
						{
							StringBuilder buffer = new StringBuilder();

							for (int ii = 0; ii < settings.DomainNames.Count; ii++)
							{
								if (buffer.Length > 0)
								{
									buffer.Append(",");
								}

								buffer.Append(settings.DomainNames[ii]);
							}

							writer.WriteLine("-domainNames {0}", buffer.ToString());
						}
					}

					if (settings.StartTime > System.DateTime.MinValue)
					{
						writer.WriteLine("-startTime {0}", settings.StartTime.Ticks - (new DateTime(1601, 1, 1)).Ticks);
					}

					writer.WriteLine("-lifetimeInMonths {0}", settings.LifetimeInMonths);

					ushort hashSizeInBits = settings.HashSizeInBits;

					// Only 0 becomes 256 here; a hash size of 128, for example, is sent as 128.
					if (hashSizeInBits == 0)
					{
						hashSizeInBits = 256;
					}

					writer.WriteLine("-hashSize {0}", hashSizeInBits);
					writer.WriteLine("-keySize {0}", settings.KeySize);

					if (!String.IsNullOrEmpty(settings.PrivateKeyPassword))
					{
						writer.WriteLine("-password {0}", settings.PrivateKeyPassword);
					}

					if (settings.IsCA)
					{
						writer.WriteLine("-ca true");
					}

					if (settings.PrivateKeyFormat == "PEM")
					{
						writer.WriteLine("-pem true");
					}	

					// write certificate issuer to the settings file.				
					if (settings.Issuer != null)
					{
						writer.WriteLine("-issuerCertificate {0}", new ByteString(settings.Issuer.Certificate.GetRawData()));
						writer.WriteLine("-issuerKeyFilePath {0}", new ByteString(settings.Issuer.PrivateKey));

						if (!String.IsNullOrEmpty(settings.Issuer.PrivateKeyPassword))
						{
							writer.WriteLine("-issuerKeyPassword {0}", settings.Issuer.PrivateKeyPassword);
						}

						if (settings.Issuer.PrivateKeyFormat == "PEM")
						{
							writer.WriteLine("-pemInput true");
						}
					}

					writer.WriteLine("");
					writer.Close();

					System.Diagnostics.Process process = new System.Diagnostics.Process();
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.RedirectStandardOutput = false;
					process.StartInfo.RedirectStandardError = false;
					process.StartInfo.RedirectStandardInput = false;
					process.StartInfo.CreateNoWindow = true;
					process.StartInfo.FileName = executablePath.FullName;
					process.StartInfo.Arguments = "-f \"" + tempFile + "\"";
					process.StartInfo.WorkingDirectory = executablePath.DirectoryName;

					if (TraceBase<TraceStackModuleInfo>.IncludeData)
					{
						TraceCertificateGeneratorfile(executablePath, tempFile);
					}

					process.Start();
					process.WaitForExit();

					// check for errors.
					string response = null;
					string thumbprint = null;
					System.IO.StreamReader reader = new System.IO.StreamReader(tempFile);

					try
					{
						// Uses the same response scan as CreateCertificate. Without a
						// "-thumbprint" line, thumbprint stays null and the store lookup below
						// decides the outcome.
						while ((response = reader.ReadLine()) != null)
						{
							// ignore empty lines.
							if (String.IsNullOrEmpty(response))
							{
								continue;
							}

							if (response.StartsWith("-cmd"))
							{
								// process likely crashed.
								throw new StatusException(
									StatusCodes.BadUnexpectedError,
									"Input file was not processed properly.");
							}

							if (response.StartsWith("-thumbprint"))
							{
								thumbprint = response.Substring("-thumbprint".Length).Trim();
								break;
							}

							if (response.StartsWith("-error"))
							{
								throw new StatusException(
									StatusCodes.BadUnexpectedError,
									response);
							}
						}
					}
					finally
					{
						reader.Close();
					}

					// read new certificate from store.
					using (ICertificateStore store = SecurityUtils.CreateStore("Directory", storePath, false))
					{
						// Tries the lookup with the private key first and then without it. A miss
						// both times throws BadUnexpectedError naming the store path.
						ICertificate certificate = store.Find(thumbprint, true);

						if (certificate == null)
						{
							certificate = store.Find(thumbprint, false);
						}

						if (certificate == null)
						{
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								"Could not find newly created certificate in the store: " + storePath);
						}

						return certificate;
					}
				}
				finally
				{
					// Deletion is unconditional, and its errors are ignored so they cannot replace
					// the result or exception.
					if (tempFile != null)
					{
						try
						{
							File.Delete(tempFile);
						}
						catch
						{
						}
					}
				}
			}
			finally
			{
				if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
				{
					TraceBase<TraceStackModuleInfo>.InterfaceCall("<= CertificateFactory.CreateCertificate");
				}
			}
		}

		/// <summary>
		/// Revokes the specified certificate.
		/// </summary>
		/// <param name="storePath">The store path where the revocation list is stored.</param>
		/// <param name="thumbprint">The thumbprint of the certificate of the issuer stored in the path.</param>
		/// <param name="password">The password used to protect the issuer's private key.</param>
		/// <param name="certificate">Certificate to revoke.</param>
		public static void Revoke(string storePath, string thumbprint, string password, ICertificate certificate)
		{
			// storePath, thumbprint and certificate are required. password may be null or empty,
			// in which case no issuer key password line is written.
			if (storePath == null)
			{
				throw new ArgumentNullException("storePath");
			}

			if (thumbprint == null)
			{
				throw new ArgumentNullException("thumbprint");
			}

			if (certificate == null)
			{
				throw new ArgumentNullException("certificate");
			}

			// confirm CertificateGenerator location.
			FileInfo executablePath = GetCertificateGeneratorPath();

			if (!executablePath.Exists)
			{
				throw new StatusException(
					StatusCodes.BadConfigurationError,
					"Cannnot find the Opc.Ua.CertificateGenerator utility: {0}",
					executablePath);
			}

			// check directory store.
			if (SecurityUtils.IsWindowStorePath(storePath))
			{
				// The issuer key is taken from a private key file, which this method obtains only
				// through a directory store.
				throw new StatusException(
					StatusCodes.BadInvalidArgument,
					"Can only revoke certificates for issuers in a directory store.");
			}

			// find the issuer cert/key.
			ICertificate issuer = null;
			byte[] issuerKeyFile = null;

			// The cast throws InvalidCastException if CreateStore returns a different store type
			// for this path.
			DirectoryCertificateStore directoryStore = (DirectoryCertificateStore)SecurityUtils.CreateStore(storePath);

			try
			{
				// storePath is replaced by the store's own path, and that value is what the
				// generator receives.
				storePath = directoryStore.StorePath;

				// read the certificate.
				issuer = directoryStore.Find(thumbprint);

				// The issuer certificate is only checked for presence; only its private key file
				// contents are sent to the generator.
				if (issuer == null)
				{
					throw new StatusException(
						StatusCodes.BadInvalidArgument,
						"Cannot find issuer certificate.");
				}

				// read the key file.
				string filePath = directoryStore.GetPrivateKeyFilePath(thumbprint);

				if (filePath == null)
				{
					throw new StatusException(
						StatusCodes.BadInvalidArgument,
						"Cannot find issuer private key.");
				}

				// The whole key file is read into memory so it can be sent inline. The store is
				// disposed right after, before the generator runs.
				issuerKeyFile = File.ReadAllBytes(filePath);
			}
			finally 
			{
				if (directoryStore != null)
				{
					directoryStore.Dispose();
				}
			}

			// write revocation list to the input file.
			string tempFile = GetTempFile();

			try
			{
				System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile);
				writer.WriteLine("-cmd revoke");
				writer.WriteLine("-storePath {0}", storePath);
				// Both the certificate to revoke and the issuer key are written inline in
				// ByteString text form.
				writer.WriteLine("-publicKeyFilePath {0}", new ByteString(certificate.GetRawData()));
				writer.WriteLine("-issuerKeyFilePath {0}", new ByteString(issuerKeyFile));

				if (!String.IsNullOrEmpty(password))
				{
					writer.WriteLine("-issuerKeyPassword {0}", password);
				}

				writer.WriteLine("");
				writer.Close();

				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.StartInfo.RedirectStandardError = false;
				process.StartInfo.RedirectStandardInput = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.FileName = executablePath.FullName;
				process.StartInfo.Arguments = "-f \"" + tempFile + "\"";
				process.StartInfo.WorkingDirectory = executablePath.DirectoryName;

				if (TraceBase<TraceStackModuleInfo>.IncludeData)
				{
					TraceCertificateGeneratorfile(executablePath, tempFile);
				}

				process.Start();
				process.WaitForExit();

				// check for errors.
				string response = null;
				System.IO.StreamReader reader = new System.IO.StreamReader(tempFile);

				try
				{
					// There is no success line to stop at, so the file is read to the end. The
					// call succeeds unless a "-cmd" or "-error" line is found, and those
					// exceptions are not wrapped.
					while ((response = reader.ReadLine()) != null)
					{
						// ignore empty lines.
						if (String.IsNullOrEmpty(response))
						{
							continue;
						}

						if (response.StartsWith("-cmd"))
						{
							// process likely crashed.
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								"Input file was not processed properly.");
						}

						if (response.StartsWith("-error"))
						{
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								response);
						}
					}
				}
				finally
				{
					reader.Close();
				}
			}
			finally
			{
				if (tempFile != null)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Converts the certificate/key pair to another format.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="newPassword">The new password.</param>
		/// <param name="newKeyFormat">The new key format.</param>
		/// <returns></returns>
		public static CertificateKeyPair Convert(
			CertificateKeyPair input,
			string newPassword,
			string newKeyFormat)
		{
			// Only input is checked. A null newPassword or a newKeyFormat other than "PEM" simply
			// leaves out the "-password" or "-pem" line.
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			// confirm CertificateGenerator location.
			FileInfo executablePath = GetCertificateGeneratorPath();

			if (!executablePath.Exists)
			{
				throw new StatusException(
					StatusCodes.BadConfigurationError,
					"Cannnot find the Opc.Ua.CertificateGenerator utility: {0}",
					executablePath);
			}

			// write convert request to the input file.
			string tempFile = GetTempFile();

			try
			{
				System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile);
				writer.WriteLine("-cmd convert");
				// The certificate and private key are written inline, so the key never has to
				// exist as a separate file.
				writer.WriteLine("-publicKeyFilePath {0}", new ByteString(input.Certificate.GetRawData()));
				writer.WriteLine("-privateKeyFilePath {0}", new ByteString(input.PrivateKey));

				if (!String.IsNullOrEmpty(input.PrivateKeyPassword))
				{
					writer.WriteLine("-privateKeyPassword {0}", input.PrivateKeyPassword);
				}

				// The bool is formatted by its ToString, so the line reads "-pemInput True" or
				// "-pemInput False". This differs from other calls, which write "-pemInput true"
				// only when it is needed.
				writer.WriteLine("-pemInput {0}", input.PrivateKeyFormat == "PEM");

				if (newKeyFormat == "PEM")
				{
					writer.WriteLine("-pem true");
				}

				if (!String.IsNullOrEmpty(newPassword))
				{
					// Built by concatenation rather than a format string, but the result is the
					// same "-password value" line.
					writer.WriteLine("-password " + newPassword);
				}

				writer.WriteLine("");
				writer.Close();

				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.StartInfo.RedirectStandardError = false;
				process.StartInfo.RedirectStandardInput = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.FileName = executablePath.FullName;
				process.StartInfo.Arguments = "-f \"" + tempFile + "\"";
				process.StartInfo.WorkingDirectory = executablePath.DirectoryName;

				if (TraceBase<TraceStackModuleInfo>.IncludeData)
				{
					TraceCertificateGeneratorfile(executablePath, tempFile);
				}

				process.Start();
				process.WaitForExit();

				// check for errors.
				string response = null;
				System.IO.StreamReader reader = new System.IO.StreamReader(tempFile);

				try
				{
					// The output pair starts with the requested password and format, and its
					// certificate and key are filled from response lines. A repeated line
					// overwrites the earlier value, and if neither line appears, the pair is
					// returned with only those two values set.
					CertificateKeyPair output = new CertificateKeyPair();
					output.PrivateKeyPassword = newPassword;
					output.PrivateKeyFormat = newKeyFormat;

					while ((response = reader.ReadLine()) != null)
					{
						// ignore empty lines.
						if (String.IsNullOrEmpty(response))
						{
							continue;
						}

						if (response.StartsWith("-cmd"))
						{
							// process likely crashed.
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								"Input file was not processed properly.");
						}

						if (response.StartsWith("-error"))
						{
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								response);
						}

						if (response.StartsWith("-publicKeyFilePath"))
						{
							// The text after the option name is parsed back into bytes and loaded
							// as a certificate.
							ByteString value = ByteString.Parse(response.Substring("-publicKeyFilePath".Length).Trim());
							output.Certificate = SecurityUtils.LoadCertificate(value);
							continue;
						}

						if (response.StartsWith("-privateKeyFilePath"))
						{
							ByteString value = ByteString.Parse(response.Substring("-privateKeyFilePath".Length).Trim());
							output.PrivateKey = value;
							continue;
						}
					}

					return output;
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
				}
			}
			finally
			{
				if (tempFile != null)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Replaces the issuer in the certificate with a different issuer.
		/// </summary>
		/// <param name="newCertificate">New certificate.</param>
		/// <param name="existingCertificate">Existing certificate.</param>
		/// <returns>Returns the old certificate with the issuer from the new certificate.</returns>
		public static ICertificate Replace(ICertificate newCertificate, ICertificate existingCertificate)
		{
			if (newCertificate == null)
			{
				throw new ArgumentNullException("newCertificate");
			}

			if (existingCertificate == null)
			{
				throw new ArgumentNullException("existingCertificate");
			}

			// confirm CertificateGenerator location.
			FileInfo executablePath = GetCertificateGeneratorPath();

			if (!executablePath.Exists)
			{
				throw new StatusException(
					StatusCodes.BadConfigurationError,
					"Cannnot find the Opc.Ua.CertificateGenerator utility: {0}",
					executablePath);
			}

			// Checked before the temp file exists, because the request carries the existing
			// certificate exported as a PFX together with its key.
			if (!existingCertificate.HasPrivateKey)
			{
				throw new StatusException(
					StatusCodes.BadInvalidArgument,
					"Existing certificate must have a PrivateKey.");
			}

			// write convert request to the input file.
			string tempFile = GetTempFile();

			try
			{
				System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile);
				writer.WriteLine("-cmd replace");
				writer.WriteLine("-publicKeyFilePath {0}", new ByteString(newCertificate.GetRawData()));
				// Export is called without a password, and the resulting PFX bytes are written
				// inline.
				writer.WriteLine("-privateKeyFilePath {0}", new ByteString(existingCertificate.InternalCertificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx)));
				writer.WriteLine("");
				writer.Close();

				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.StartInfo.RedirectStandardError = false;
				process.StartInfo.RedirectStandardInput = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.FileName = executablePath.FullName;
				process.StartInfo.Arguments = "-f \"" + tempFile + "\"";
				process.StartInfo.WorkingDirectory = executablePath.DirectoryName;

				if (TraceBase<TraceStackModuleInfo>.IncludeData)
				{
					TraceCertificateGeneratorfile(executablePath, tempFile);
				}

				process.Start();
				process.WaitForExit();

				// check for errors.
				string response = null;
				System.IO.StreamReader reader = new System.IO.StreamReader(tempFile);

				try
				{
					// The first "-privateKeyFilePath" line holds the result, which becomes a
					// Certificate with an empty password. If the file ends without such a line,
					// the throw after the loop reports an unprocessed input file.
					while ((response = reader.ReadLine()) != null)
					{
						// ignore empty lines.
						if (String.IsNullOrEmpty(response))
						{
							continue;
						}

						if (response.StartsWith("-cmd"))
						{
							// process likely crashed.
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								"Input file was not processed properly.");
						}

						if (response.StartsWith("-error"))
						{
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								response);
						}

						if (response.StartsWith("-privateKeyFilePath"))
						{
							ByteString value = ByteString.Parse(response.Substring("-privateKeyFilePath".Length).Trim());
							return new Certificate(value, String.Empty);
						}
					}
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
				}

				throw new StatusException(
					StatusCodes.BadUnexpectedError,
					"Input file was not processed properly.");
			}
			finally
			{
				if (tempFile != null)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Signs a certificate request.
		/// </summary>
		/// <param name="certificateRequest">The certificate request.</param>
		/// <param name="issuer">The issuer.</param>
		/// <param name="settings">The settings.</param>
		/// <returns></returns>
		public static ICertificate Sign(
			byte[] certificateRequest,
			CertificateKeyPair issuer,
			SignCertificateSettings settings)
		{
			// A null settings object is replaced by default SignCertificateSettings, so only the
			// request bytes and the issuer are required.
			if (certificateRequest == null)
			{
				throw new ArgumentNullException("certificateRequest");
			}

			if (issuer == null)
			{
				throw new ArgumentNullException("issuer");
			}

			if (settings == null)
			{
				settings = new SignCertificateSettings();
			}

			FileInfo executablePath = GetCertificateGeneratorPath();

			if (!executablePath.Exists)
			{
				throw new StatusException(
					StatusCodes.BadConfigurationError,
					"Cannnot find the Opc.Ua.CertificateGenerator utility: {0}",
					executablePath);
			}

			// write the settings to a temporary file.
			string tempFile = GetTempFile();

			try
			{
				System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile);
				// The request bytes and issuer key are written inline, and optional settings add a
				// line only when they have a value.
				writer.WriteLine("-cmd process");
				writer.WriteLine("-requestFilePath {0}", new ByteString(certificateRequest));
				writer.WriteLine("-issuerKeyFilePath {0}", new ByteString(issuer.PrivateKey));

				if (!String.IsNullOrEmpty(issuer.PrivateKeyPassword))
				{
					writer.WriteLine("-issuerKeyPassword {0}", issuer.PrivateKeyPassword);
				}

				if (!String.IsNullOrEmpty(settings.SubjectName))
				{
					writer.WriteLine("-subjectName {0}", settings.SubjectName);
				}

				if (!String.IsNullOrEmpty(settings.ApplicationUri))
				{
					writer.WriteLine("-applicationUri {0}", settings.ApplicationUri);
				}

				if (settings.DomainNames != null && settings.DomainNames.Count > 0)
				{
					StringBuilder buffer = new StringBuilder();

					for (int ii = 0; ii < settings.DomainNames.Count; ii++)
					{
						if (buffer.Length > 0)
						{
							buffer.Append(",");
						}

						buffer.Append(settings.DomainNames[ii]);
					}

					writer.WriteLine("-domainNames {0}", buffer.ToString());
				}

				if (settings.StartTime > System.DateTime.MinValue)
				{
					writer.WriteLine("-startTime {0}", settings.StartTime.Ticks - (new DateTime(1601, 1, 1)).Ticks);
				}

				writer.WriteLine("-lifetimeInMonths {0}", settings.LifetimeInMonths);
				// Only a hash size of 0 is replaced by 256.
				writer.WriteLine("-hashSize {0}", (settings.HashSizeInBits == 0)?256:settings.HashSizeInBits);
				writer.WriteLine("");
				writer.Close();

				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.StartInfo.RedirectStandardError = false;
				process.StartInfo.RedirectStandardInput = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.FileName = executablePath.FullName;
				process.StartInfo.Arguments = "-f \"" + tempFile + "\"";
				process.StartInfo.WorkingDirectory = executablePath.DirectoryName;

				if (TraceBase<TraceStackModuleInfo>.IncludeData)
				{
					TraceCertificateGeneratorfile(executablePath, tempFile);
				}

				process.Start();
				process.WaitForExit();

				// check for errors.
				string response = null;
				System.IO.StreamReader reader = new System.IO.StreamReader(tempFile);

				try
				{
					// The first "-publicKeyFilePath" line holds the signed certificate, and the
					// method returns at once. Reaching the end of the file without that line
					// throws "Invalid response".
					while ((response = reader.ReadLine()) != null)
					{
						// ignore empty lines.
						if (String.IsNullOrEmpty(response))
						{
							continue;
						}

						if (response.StartsWith("-cmd"))
						{
							// process likely crashed.
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								"Input file was not processed properly.");
						}

						if (response.StartsWith("-error"))
						{
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								response);
						}

						if (response.StartsWith("-publicKeyFilePath"))
						{
							ByteString signedCertificate = ByteString.Parse(response.Substring("-publicKeyFilePath".Length).Trim());
							return new Certificate(signedCertificate);
						}
					}
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
				}

				throw new StatusException(
					StatusCodes.BadUnexpectedError,
					"Invalid response produced by the CertificateGenerator.");
			}
			finally
			{
				if (tempFile != null)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Creates a signing request.
		/// </summary>
		/// <param name="requestor">The requestor.</param>
		/// <param name="settings">The settings.</param>
		/// <returns></returns>
		public static byte[] CreateRequest(
			CertificateKeyPair requestor,
			CreateRequestSettings settings)
		{
			if (requestor == null)
			{
				throw new ArgumentNullException("requestor");
			}

			if (settings == null)
			{
				settings = new CreateRequestSettings();
			}

			FileInfo executablePath = GetCertificateGeneratorPath();

			if (!executablePath.Exists)
			{
				throw new StatusException(
					StatusCodes.BadConfigurationError,
					"Cannnot find the Opc.Ua.CertificateGenerator utility: {0}",
					executablePath);
			}

			// A missing or zero-length private key is rejected before the temp file is created.
			if (requestor.PrivateKey == null || requestor.PrivateKey.Length == 0)
			{
				throw new StatusException(
					StatusCodes.BadInvalidArgument,
					"A private key is required to create a signing request.");
			}

			// write the settings to a temporary file.
			string tempFile = GetTempFile();

			try
			{
				System.IO.StreamWriter writer = new System.IO.StreamWriter(tempFile);
				writer.WriteLine("-cmd request");
				// The requestor's certificate and key are written inline, and a PEM key
				// additionally gets a "-pemInput true" line.
				writer.WriteLine("-publicKeyFilePath {0}", new ByteString(requestor.Certificate.GetRawData()));
				writer.WriteLine("-privateKeyFilePath {0}", new ByteString(requestor.PrivateKey));

				if (requestor.PrivateKeyFormat == "PEM")
				{
					writer.WriteLine("-pemInput true");
				}

				if (!String.IsNullOrEmpty(requestor.PrivateKeyPassword))
				{
					writer.WriteLine("-privateKeyPassword {0}", requestor.PrivateKeyPassword);
				}

				if (!String.IsNullOrEmpty(settings.SubjectName))
				{
					writer.WriteLine("-subjectName {0}", settings.SubjectName);
				}

				if (!String.IsNullOrEmpty(settings.ApplicationUri))
				{
					writer.WriteLine("-applicationUri {0}", settings.ApplicationUri);
				}

				if (settings.DomainNames != null && settings.DomainNames.Count > 0)
				{
					StringBuilder buffer = new StringBuilder();

					for (int ii = 0; ii < settings.DomainNames.Count; ii++)
					{
						if (buffer.Length > 0)
						{
							buffer.Append(",");
						}

						buffer.Append(settings.DomainNames[ii]);
					}

					writer.WriteLine("-domainNames {0}", buffer.ToString());
				}

				// Only 0 becomes 256. A request carries no start time or lifetime.
				writer.WriteLine("-hashSize {0}", (settings.HashSizeInBits == 0) ? 256 : settings.HashSizeInBits);
				writer.WriteLine("");
				writer.Close();

				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = false;
				process.StartInfo.RedirectStandardError = false;
				process.StartInfo.RedirectStandardInput = false;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.FileName = executablePath.FullName;
				process.StartInfo.Arguments = "-f \"" + tempFile + "\"";
				process.StartInfo.WorkingDirectory = executablePath.DirectoryName;

				if (TraceBase<TraceStackModuleInfo>.IncludeData)
				{
					TraceCertificateGeneratorfile(executablePath, tempFile);
				}

				process.Start();
				process.WaitForExit();

				// check for errors.
				string response = null;
				System.IO.StreamReader reader = new System.IO.StreamReader(tempFile);

				try
				{
					while ((response = reader.ReadLine()) != null)
					{
						// ignore empty lines.
						if (String.IsNullOrEmpty(response))
						{
							continue;
						}

						if (response.StartsWith("-cmd"))
						{
							// process likely crashed.
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								"Input file was not processed properly.");
						}

						if (response.StartsWith("-error"))
						{
							throw new StatusException(
								StatusCodes.BadUnexpectedError,
								response);
						}

						// The first "-requestFilePath" line holds the encoded request, which is
						// parsed and returned as the method's byte array.
						if (response.StartsWith("-requestFilePath"))
						{
							ByteString request = ByteString.Parse(response.Substring("-requestFilePath".Length).Trim());
							return request;
						}
					}
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
				}

				throw new StatusException(
					StatusCodes.BadUnexpectedError,
					"Invalid response produced by the CertificateGenerator.");
			}
			finally
			{
				if (tempFile != null)
				{
					try
					{
						File.Delete(tempFile);
					}
					catch
					{
					}
				}
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Gets the certificate generator path.
		/// </summary>
		/// <returns></returns>
		private static FileInfo GetCertificateGeneratorPath()
		{
			// CertificateGeneratorPath is treated as a folder. When it is unset, the folder of the
			// assembly that holds this class is used.
			string directoryPath = CertificateGeneratorPath;

			// check for the root of the application directory.
			if (String.IsNullOrEmpty(directoryPath))
			{
				FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
				directoryPath = fileInfo.Directory.FullName;
			}

			DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);

			// A folder that does not exist fails at once, before any search.
			if (!directoryInfo.Exists)
			{
				throw new StatusException(
					StatusCodes.BadConfigurationError,
					"Cannot find the path to the CertificateGenerator utility. Please check your configuration. CertificateGeneratorPath={0}",
					CertificateGeneratorPath);
			}
		
			directoryPath = directoryInfo.FullName;

			// The leading backslash lets the name be appended directly to a folder path, so the
			// paths built here use Windows separators.
			const string exeName = @"\Opc.Ua.CertificateGenerator.exe";

			// check for full path.
			string filePath = directoryPath + exeName;
			// First attempt: the executable directly in the folder. With SuppressExceptions, a
			// miss comes back as null instead of throwing.
			filePath = FilePathUtils.GetAbsoluteFilePath(filePath, new FilePathSettings() { SuppressExceptions = true });
			if (filePath != null)
			{
				return new FileInfo(filePath);
			}

			// check for the root of the application directory or the server bin path.
			while (filePath == null)
			{
				// Then the search walks upward, looking in a Bin subfolder at each level: for
				// folder A\B it tries A\B\Bin, then A\Bin, then Bin at the root. It stops when
				// Parent becomes null.
				filePath = directoryInfo.FullName + @"\Bin" + exeName;
				filePath = FilePathUtils.GetAbsoluteFilePath(filePath, new FilePathSettings() { SuppressExceptions = true });
				if (filePath != null)
				{
					return new FileInfo(filePath);
				}
				directoryInfo = directoryInfo.Parent;
				if (directoryInfo == null)
				{
					break;
				}
			}

			if (filePath == null || File.Exists(filePath) == false)
			{
				// The error names the configured folder, or the assembly folder when none is set,
				// rather than the last folder searched.
				directoryPath = CertificateGeneratorPath;
				// check for the root of the application directory.
				if (String.IsNullOrEmpty(directoryPath))
				{
					FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
					directoryPath = fileInfo.Directory.FullName;
				}
				throw new StatusException(
					StatusCodes.BadConfigurationError,
					"Cannot find the CertificateGenerator utility in {0}. Please check your configuration.",
					directoryPath);
			}

			return new FileInfo(filePath);
		}

		/// <summary>
		/// Sets reasonable defaults for invalid values.
		/// </summary>
		/// <param name="settings">The settings.</param>
		private static void SetSuitableDefaults(CreateCertificateSettings settings)
		{
			// Changes the caller's settings object in place. Key sizes below 1024 become 1024, and
			// any other size must be a whole multiple of 1024: 512 becomes 1024, 2048 passes, and
			// 1536 throws because 1536 % 1024 is 512.
			if (settings.KeySize < 1024)
			{
				settings.KeySize = 1024;
			}

			if (settings.KeySize%1024 != 0)
			{
				throw new ArgumentNullException("keySize", "PublicKeyAlgorithm must be a multiple of 1024.");
			}

			// A lifetime of zero or less months becomes 1 month.
			if (settings.LifetimeInMonths < 1)
			{
				settings.LifetimeInMonths = 1;
			}

			// check if the subject name needs to be generated.
			List<string> items = null;

			// The subject name is split into its distinguished-name parts only when it is present;
			// otherwise items stays null.
			if (!String.IsNullOrEmpty(settings.SubjectName))
			{
				items = new List<string>(SecurityUtils.ParseDistinguishedName(settings.SubjectName));
			}

			// get application name from subject if it is not provided explicitly.
			if (String.IsNullOrEmpty(settings.CommonName))
			{
				// A common name must come from one source or the other. The first part starting
				// with "CN=" (case-sensitive) supplies it, trimmed, so a part "CN= Pump 1" gives
				// "Pump 1". If no part matches, the name is left unset.
				if (items == null || items.Count == 0)
				{
					throw new ArgumentNullException("applicationName", "Must specify a applicationName or a subjectName.");
				}

				// parse distinguished name.
				for (int ii = 0; ii < items.Count; ii++)
				{
					if (items[ii].StartsWith("CN="))
					{
						settings.CommonName = items[ii].Substring(3).Trim();
						break;
					}
				}
			}

			// ensure application name does not contain invalid characters.
			StringBuilder buffer = new StringBuilder();

			// Control characters, '/', ',' and ';' are each replaced by '+', so "Line/1;A" becomes
			// "Line+1+A". This matters because the subject name built below uses '/' between its
			// parts.
			for (int ii = 0; ii < settings.CommonName.Length; ii++)
			{
				char ch = settings.CommonName[ii];

				if (Char.IsControl(ch))
				{
					ch = '+';
				}

				if (ch == '/' || ch == ',' || ch == ';')
				{
					ch = '+';
				}

				buffer.Append(ch);
			}

			settings.CommonName = buffer.ToString();

			// CA certificates get no application URI, so none is generated or validated for them.
			if (!settings.IsCA)
			{
				// generate the application uri if it is not specified.
				if (String.IsNullOrEmpty(settings.ApplicationUri))
				{
					// The generated URI is "urn:", then the first domain name or "localhost", then
					// ":", then the common name with whitespace and '+' turned into '_'. With
					// DomainNames ["host1"] and the name "Line+1 A", the result is
					// "urn:host1:Line_1_A".
					System.Text.StringBuilder str = new System.Text.StringBuilder();

					str.Append("urn:");

					if (settings.DomainNames != null && settings.DomainNames.Count > 0)
					{
						str.Append(settings.DomainNames[0]);
					}
					else
					{
						str.Append("localhost");
					}

					str.Append(":");

					// add one the path from the application name.
					for (int ii = 0; ii < settings.CommonName.Length; ii++)
					{
						char ch = settings.CommonName[ii];

						if (Char.IsWhiteSpace(ch))
						{
							ch = '_';
						}

						if (ch == '+')
						{
							ch = '_';
						}

						str.Append(ch);
					}

					settings.ApplicationUri = str.ToString();
				}

				// check if a valid uri was specified.
				if (!Uri.IsWellFormedUriString(settings.ApplicationUri, UriKind.Absolute))
				{
					// Whether given or generated, the URI must be absolute and well formed. A
					// domain name that breaks URI syntax makes a generated URI fail here.
					throw new ArgumentNullException(
						"applicationUri",
						"Must specify a valid URL.");
				}
			}

			// generate the subject name from the application name if not specified.
			if (String.IsNullOrEmpty(settings.SubjectName))
			{
				// Built from the cleaned common name, so that name contains no '/' that could be
				// confused with the separator. With the name "Pump" and DomainNames ["host1"], the
				// subject becomes "CN=Pump/DC=host1".
				settings.SubjectName = String.Format(CultureInfo.InvariantCulture, "CN={0}", settings.CommonName);

				// add the domain component.
				if (settings.DomainNames != null && settings.DomainNames.Count > 0)
				{
					settings.SubjectName = String.Format(
						CultureInfo.InvariantCulture, 
						"{0}/DC={1}", 
						settings.SubjectName, 
						settings.DomainNames[0]);
				}
			}
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// The temporary folder which can be used by all operations which generates temporary files.
		/// </summary>
		private static string m_tempFileFolder = null;
		/// <summary>
		/// The folder containing the CertificateGenerator utility.
		/// </summary>
		private static string m_certificateGeneratorPath = null;
		#endregion
	}
	#endregion
}
