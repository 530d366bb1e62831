using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A certificate that the system's HTTP server has bound to an address and port.
    /// </summary>
    public class SslCertificateBinding
    {
        public IPAddress IPAddress { get; set; }

        public int Port { get; set; }

        public string Thumbprint { get; set; }
    }

    /// <summary>
    /// Reads the HTTPS certificate bindings of the system (the "netsh http show sslcert" list on
    /// Windows; other systems keep none).
    /// </summary>
    public static class HttpAccessRule
    {
        public static List<SslCertificateBinding> GetSslCertificateBindings()
        {
            List<SslCertificateBinding> bindings = new List<SslCertificateBinding>();

            // netsh exists only on Windows; elsewhere the list is empty.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return bindings;

            ProcessStartInfo info = new ProcessStartInfo("netsh", "http show sslcert") { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
            SslCertificateBinding binding = null;

            using (Process process = Process.Start(info))
            {
                string line;

                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    // Splitting on " : " with spaces keeps the colon in the "IP:port" name and in
                    // its value intact.
                    int colon = line.IndexOf(" : ", StringComparison.Ordinal);
                    if (colon < 0) continue;
                    string name = line.Substring(0, colon).Trim();
                    string value = line.Substring(colon + 3).Trim();

                    if (name.StartsWith("IP:port", StringComparison.OrdinalIgnoreCase))
                    {
                        int index = value.LastIndexOf(':');
                        binding = new SslCertificateBinding() { IPAddress = IPAddress.Parse(value.Substring(0, index)), Port = Int32.Parse(value.Substring(index + 1), CultureInfo.InvariantCulture) };
                        bindings.Add(binding);
                    }
                    else if (binding != null && name.StartsWith("Certificate Hash", StringComparison.OrdinalIgnoreCase))
                    {
                        // Thumbprints are stored upper-case, so comparisons do not depend on the
                        // case netsh prints.
                        binding.Thumbprint = value.ToUpperInvariant();
                    }
                }

                // The output is read to the end before waiting, so the process cannot block on a
                // full pipe.
                process.WaitForExit();
            }

            return bindings;
        }

        /// <summary>Good if a certificate is bound to the port of the URL (on any address or the URL's).</summary>
        public static StatusCode CheckForHttpsCertificate(IList<SslCertificateBinding> bindings, Uri url)
        {
            foreach (SslCertificateBinding binding in bindings)
            {
                if (binding.Port != url.Port) continue;
                IPAddress address;
                // Host names never match. Only wildcard bindings and IP-literal hosts do.
                if (binding.IPAddress.Equals(IPAddress.Any) || (IPAddress.TryParse(url.Host, out address) && binding.IPAddress.Equals(address))) return StatusCodes.Good;
            }

            return new StatusCode(StatusCodes.BadNoValidCertificates, "No certificate is bound to port {0} for HTTPS.", url.Port);
        }
    }

    /// <summary>
    /// Listens for UA requests posted over HTTPS. The folder holds none of the session services
    /// nor their message types, so each request is answered with BadServiceUnsupported.
    /// </summary>
    public class UaHttpsChannelListener : ITransportListener
    {
        public void Open(Uri baseAddress, TransportListenerSettings settings, ITransportListenerCallback callback)
        {
            m_listener = new HttpListener();
            string prefix = baseAddress.ToString();
            // HttpListener needs each prefix to end with "/".
            m_listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            m_listener.Start();
            m_listener.BeginGetContext(OnRequest, null);
        }

        public void Close()
        {
            // Exchange makes only one caller close the listener. OnRequest then sees null and
            // stops accepting.
            HttpListener listener = Interlocked.Exchange(ref m_listener, null);
            if (listener != null) listener.Close();
        }

        public void Dispose() { Close(); }

        private void OnRequest(IAsyncResult result)
        {
            HttpListener listener = m_listener;
            if (listener == null) return;

            HttpListenerContext context;

            try
            {
                context = listener.EndGetContext(result);
            }
            catch (Exception)
            {
                // EndGetContext throws once the listener is closed. No new accept is started after
                // that.
                return;
            }

            // The next accept starts before this request is answered, so a slow reply does not
            // hold back other requests.
            listener.BeginGetContext(OnRequest, null);

            using (StreamWriter writer = new StreamWriter(context.Response.OutputStream))
            {
                // The status must be set before anything is written, because the headers go out
                // with the body.
                context.Response.StatusCode = 501;
                writer.Write(new StatusCode(StatusCodes.BadServiceUnsupported).ToString());
            }
        }

        private HttpListener m_listener;
    }
}
