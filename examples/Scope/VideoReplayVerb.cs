using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.Control;

namespace Examples.Scope
{
    /// <summary>
    /// Video replay: a project whose image marker shows an image channel (a camera of the
    /// PLC, <see cref="ApiHost"/>), recorded through the Scope Server stand-in. The scope panel gives each image
    /// marker a video player (<c>VideoPlayer_WFH.UpdateMarker</c>), a WPF view; its view model is made here as the
    /// player makes it, and its commands and time line are used as the view's buttons and strip use them. Prints
    /// per step the time position and the frame shown (index from the record start, time) and the colour of the frame's middle pixel.
    /// </summary>
    public class VideoReplayVerb : IVerb
    {
        public string Name => "videoreplay";
        public string Usage => "<net id> <ms per value> <symbol:TYPE=v1,v2,...>...  (video replay of an image channel: play, step, time line)";

        public int Run(string[] args)
        {
            var channels = args.Skip(2).ToList();
            using (var host = new ApiHost(args[0], channels.Select(c => c.Split('=')[0])))
            {
                var player = Player(host.Project);
                long shown = 0;
                player.ImageMarker.UpdateImage += (s, e) => shown = e?.Timestamp ?? shown;
                Record(host, player, int.Parse(args[1]), channels, () => Print("play", player, shown));
                Print("stopped", player, shown);
                foreach (var step in Steps(player))
                    Print(step, player, shown);
                Console.WriteLine("time line labels: " + string.Join(" ", player.TimeLineVM.TimeLabels));
                Console.WriteLine("time line strip: " + string.Join(" ", player.TimeLineVM.Images.Select(i => i.ImageBytes == null ? "-" : Frame(player, i.TimeStamp).ToString())));
            }
            return 0;
        }

        /// <summary>The video player's view model of the project's image marker, as VideoPlayer_WFH.UpdateMarker makes it.</summary>
        public static VideoPlayerVM Player(ScopeProject project)
        {
            var player = new VideoPlayerVM();
            player.ImageMarker = project.GetMarkerContainer(true).SubMember.OfType<ImageMarker>().Single();
            player.ScopeProject = project;
            return player;
        }

        /// <summary>
        /// The replay of the stopped record: the time line shown (its strip of pictures as many as a strip of 500
        /// pixels takes, and its time labels, as <c>TimeLineControl</c> counts them), the first frame (back buttons), two frames on (one
        /// frame button), one back, the strip's middle and last pictures clicked. Yields each step's name once the
        /// player shows its picture.
        /// </summary>
        public static IEnumerable<string> Steps(VideoPlayerVM player)
        {
            var marker = player.ImageMarker;
            var project = player.ScopeProject;
            var click = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            player.TimelineCommand.Execute(null);
            var line = player.TimeLineVM;
            long perPicture = marker.ImageAcquisition.SampleTime;
            int all = 500 / 50 + 2, inDisplay = (int)(line.DisplayWidth / perPicture);
            line.PictureAmount = all <= inDisplay ? all : inDisplay + 2;
            line.LabelAmount = (500 - 60) / 80;
            Ui.Pump(10000, () => !line.Loading && line.Images.ToArray().Count(i => i?.ImageBytes != null) > 2);
            int shown = 0;
            ((ImageVideoStreamVM)player.VideoStreamVM).PropertyChanged += (s, e) => shown++;
            Action<Action> step = act => { int before = shown; act(); Ui.Pump(10000, () => shown > before); Ui.Pump(100); };
            step(() => { while (marker.TimePosition > project.StartRecordTime) player.BackBigCommand.Execute(null); });
            yield return "first";
            step(() => player.NextCommand.Execute(click));
            step(() => player.NextCommand.Execute(click));
            yield return "two on";
            step(() => player.BackCommand.Execute(click));
            yield return "one back";
            var pictures = line.Images.Where(i => i.ImageBytes != null).ToList();
            step(() => pictures[pictures.Count / 2].ClickCommand.Execute(null));
            yield return "strip middle";
            step(() => pictures.Last().ClickCommand.Execute(null));
            yield return "strip last";
        }

        /// <summary>The frame index of a time: sample times from the record start.</summary>
        public static long Frame(VideoPlayerVM player, long time) =>
            (time - player.ScopeProject.StartRecordTime) / player.ImageMarker.ImageAcquisition.SampleTime;

        private static void Print(string step, VideoPlayerVM player, long shown)
        {
            var marker = player.ImageMarker;
            var image = ((ImageVideoStreamVM)player.VideoStreamVM).Image;
            Console.WriteLine(step + ": at " + (marker.TimePosition - player.ScopeProject.StartRecordTime) / 10000 + " ms"
                + (player.TimeLineVM == null ? "" : " (time line " + player.TimeLineVM.Position.ToString("0") + " %)")
                + ", frame " + Frame(player, shown) + " (" + (shown - player.ScopeProject.StartRecordTime) / 10000 + " ms)"
                + ", middle pixel " + (image == null ? "none" : image.GetPixel(image.Width / 2, image.Height / 2).ToArgb().ToString("X8")));
            var viewer = player.TimeLineVM?.PosViewerVM;
            if (viewer != null)
                Console.WriteLine("  position viewer: " + string.Join(" ", viewer.Images.Select((i, n) => (n == viewer.SelectedImage ? "*" : "")
                    + (i.ImageBytes == null ? "-" : Frame(player, i.TimeStamp).ToString()))));
        }

        /// <summary>Records while the PLC takes the values one after the other (a pause each, the message loop
        /// running), calls <paramref name="each"/> after each value, stops and waits for the stopped record.</summary>
        public static void Record(ApiHost host, VideoPlayerVM player, int pause, IList<string> channels, Action each, Func<int, bool> shown = null)
        {
            var project = host.Project;
            var values = channels.Select(c => Tuple.Create(c.Split(':')[0], c.Split('=')[1].Split(','))).ToList();
            foreach (var v in values) host.Write(v.Item1, v.Item2[0]);
            ApiSteps.StartRecordBehindCheck(project);
            Ui.Pump(20000, () => project.ScopeState == ScopeViewState.Record && project.EndRecordTime > project.StartRecordTime);
            // the project starts the live playback with the record, before the record holds data when that comes
            // quickly (a display start then does nothing): the player's start button, as a user presses it
            if (!player.ImageMarker.Live)
                player.StartCommand.Execute(null);
            for (int i = 0; i < values.Max(v => v.Item2.Length); i++)
            {
                foreach (var v in values.Where(v => i < v.Item2.Length))
                    host.Write(v.Item1, v.Item2[i]);
                Ui.Pump(pause);
                if (shown != null)
                    Ui.Pump(10000, () => shown(i));
                each();
            }
            project.StopRecord();
            Ui.Pump(5000, () => project.ScopeState != ScopeViewState.Record);
            Ui.Pump(300);
        }
    }
}
