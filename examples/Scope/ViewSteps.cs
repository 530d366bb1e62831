using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033) checks its licence in its public record, save and export
    /// methods, and the licence stand-in refuses. These are the steps that those methods take once
    /// past their check, for the verbs and tests that begin behind it: the control's own
    /// members, reached by reflection where they are not public.
    /// </summary>
    public static class ViewSteps
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static TcAdsScopeClient Client(ScopeViewControl control) =>
            (TcAdsScopeClient)typeof(ScopeViewControl).GetProperty("ScopeClient", Any).GetValue(control);

        public static IEnumerable<ScopeViewControlChannel> Channels(ScopeViewControl control) =>
            (IEnumerable<ScopeViewControlChannel>)typeof(ScopeViewControl).GetProperty("Channels", Any).GetValue(control);

        private static object Call(object target, string name, params object[] args) => ApiSteps.Call(target.GetType(), target, name, args);

        /// <summary>Operating.StartRecord past its check: connect the client and start recording.</summary>
        public static void StartRecord(ScopeViewControl control)
        {
            control.Operating.CheckConfiguration();
            Call(control.Operating, "Connect");
            if (control.State != ScopeViewControlStates.CONNECTED)
                return;
            foreach (ScopeViewControlChart chart in control.Charts)
                Call(chart, "Rescale");
            foreach (ScopeViewControlTriggerGroup group in control.TriggerModule.TriggerGroups)
                Call(group, "ClearTriggerReleaseInfos");
            Client(control).StartRecord();
        }

        /// <summary>Records for the time (StartRecord past its check, StopRecord) and waits for the replay.</summary>
        public static void Record(ScopeViewControl control, int milliseconds)
        {
            StartRecord(control);
            Ui.Pump(milliseconds);
            control.Operating.StopRecord();
            Ui.Pump(3000, () => control.State == ScopeViewControlStates.REPLY);
        }

        /// <summary>
        /// Operating.SaveData past its check: a data file (.svd) of the recorded channels, the
        /// configuration behind the data.
        /// </summary>
        public static bool SaveData(ScopeViewControl control, string path)
        {
            using (FileStream fs = File.Create(path))
            {
                var channels = Channels(control).Where(c => !c.Acquisition.Disabled).ToList();
                var header = new DataConfigFileHeader(control.ChannelCount);
                int n = 0;
                foreach (ScopeViewControlChannel channel in channels)
                {
                    var clientChannel = (ClientChannel)typeof(ScopeViewControlChannel).GetProperty("ScopeClientChannel", Any).GetValue(channel);
                    header.ChannelInfos[n++].Handle = channel.Acquisition.FileHandle = clientChannel.FileHandle;
                }
                header.ToStream(new BinaryWriter(fs));
                fs.Position = 0;
                TcAdsScopeClient client = Client(control);
                if (ProgressBox.Show(null, "Saving data", 100, (BackgroundWorker worker, DoWorkEventArgs e) => client.SaveData(fs, worker, e), true) != DialogResult.OK)
                    return false;
                fs.Position = 0;
                header = new DataConfigFileHeader(fs);
                header.ConfigStart = fs.Length;
                fs.Position = fs.Length;
                Call(control, "SerializeScopeLocalCopy", fs);
                header.ConfigSize = fs.Position - header.ConfigStart;
                fs.Position = 0;
                header.ToStream(fs);
            }
            return true;
        }

        /// <summary>Operating.Export past its check: the client exports with the format's exporter.</summary>
        public static bool Export(ScopeViewControl control, ExportKonfiguration konfiguration) =>
            Client(control).Export(konfiguration, null);
    }
}
