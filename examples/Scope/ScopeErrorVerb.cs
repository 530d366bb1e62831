using System;
using System.Globalization;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace Examples.Scope
{
    /// <summary>
    /// Scope server errors as the client reports them: adds a channel whose symbol the target does
    /// not have (the server refuses it), then decodes each ADS error code given (hex): scope server
    /// error, channel handle and the client's exception.
    /// </summary>
    public class ScopeErrorVerb : IVerb
    {
        public string Name => "scopeerror";
        public string Usage => "<config.tcscope> <missing symbol> <ads error code (hex)>...  (scope server error codes)";

        public int Run(string[] args)
        {
            using (var host = ScopeHost.Open(args[0], false))
            {
                var target = new AmsNetId(host.Channels.Keys.First().Acquisition.AmsNetIdString);
                var description = new ChannelDescription(851, Scope2DataType.REAL64, 8, 0, false, args[1], false, new DataAccessMode());
                try
                {
                    host.Client.AddChannel(args[1], target, false, description, 100000);
                    Console.WriteLine(args[1] + ": added");
                }
                catch (ScopeClientException e)
                {
                    Print(args[1], e);
                }
            }
            for (int i = 2; i < args.Length; i++)
            {
                var ads = new AdsErrorException("code " + args[i], (AdsErrorCode)uint.Parse(args[i].Replace("0x", ""), NumberStyles.HexNumber));
                Console.Write(args[i] + ": " + (ads.IsScopeServerError() ? "scope server error " + ads.ErrorCode.ToServerErrorCode() + ", handle " + ads.ErrorCode.ParseHandle() : "ADS error " + ads.ErrorCode) + "; ");
                Print("client", TcAdsSingleScopeClient.ToClientException(ads, args[i]));
            }
            return 0;
        }

        private static void Print(string what, ScopeClientException e) =>
            Console.WriteLine(what + ": " + e.ErrorCode + " - " + e.Message.Replace("\r\n", " / "));
    }
}
