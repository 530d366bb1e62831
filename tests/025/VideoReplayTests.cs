using System.Collections.Generic;
using System.Linq;
using Examples.Scope;
using TwinCAT.Measurement.Scope.Control;
using Xunit;

namespace Tests.ScopeControl
{
    /// <summary>
    /// The video replay: the video player's view model of an image marker over an image channel recorded
    /// through the scope server stand-in shows the camera's pictures as they were recorded, following the record
    /// while it runs and the time position when stepped; the time line follows the position and the position viewer
    /// centres the frame among its neighbours.
    /// </summary>
    [Collection("Scope client")]
    public class VideoReplayTests
    {
        [Fact]
        public void PlayerShowsTheRecordedPictureOfEachPosition()
        {
            UiThread.Run(() =>
            {
                // the middle of the record (the strip's middle picture) well within the second colour
                var written = new[] { "Red", "Lime", "Lime", "Blue" };
                var colours = written.Distinct().ToArray();
                var channels = new[] { "MAIN.fLevel:REAL64=1,2,3,4", "MAIN.Camera:IMAGE=" + string.Join(",", written) };
                using (var host = new ApiHost("10.1.1.41.1.1", channels.Select(c => c.Split('=')[0])))
                {
                    var player = VideoReplayVerb.Player(host.Project);
                    var marker = player.ImageMarker;
                    long shown = 0;
                    marker.UpdateImage += (s, e) => shown = e?.Timestamp ?? shown;
                    // the recorded picture shown: one of the camera's images, byte for byte
                    string Shown()
                    {
                        var data = marker.GetCurrentImageData().ImageData;
                        Assert.NotNull(((ImageVideoStreamVM)player.VideoStreamVM).Image);
                        return colours.Single(c => ApiHost.CameraImage(c).SequenceEqual(data));
                    }

                    // while recording, the player follows the record: each value's picture in turn, later frames
                    var played = new List<(long, string)>();
                    VideoReplayVerb.Record(host, player, 500, channels, () => played.Add((shown, Shown())),
                        i => { try { return Shown() == written[i]; } catch (System.Exception) { return false; } });
                    Assert.Equal(written, played.Select(p => p.Item2));
                    Assert.All(played.Skip(1).Zip(played, (p, q) => p.Item1 - q.Item1), d => Assert.True(d > 0));

                    long start = host.Project.StartRecordTime, sample = marker.ImageAcquisition.SampleTime;
                    var expected = new Dictionary<string, long> { ["first"] = start, ["two on"] = start + 2 * sample, ["one back"] = start + sample };
                    var seen = new List<string>();
                    foreach (var step in VideoReplayVerb.Steps(player))
                    {
                        // the frame shown is the one at the time position, which the time line shows as a share of the record
                        if (expected.ContainsKey(step))
                            Assert.Equal(expected[step], marker.TimePosition);
                        Assert.Equal(marker.TimePosition, shown);
                        var line = player.TimeLineVM;
                        Assert.Equal(100.0 * (marker.TimePosition - start) / line.DisplayWidth, line.Position, 6);
                        // the position viewer centres the frame among its recorded neighbours, one sample time apart
                        var viewer = line.PosViewerVM;
                        Assert.Equal(shown, viewer.Images[viewer.SelectedImage].TimeStamp);
                        var near = viewer.Images.Where(i => i.ImageBytes != null).Select(i => i.TimeStamp).ToList();
                        Assert.True(near.Count >= 5, near.Count + " pictures");
                        Assert.All(near.Skip(1).Zip(near, (t, p) => t - p), d => Assert.Equal(sample, d));
                        if (step.StartsWith("strip"))
                            Assert.Equal(line.Images.Single(i => i.TimeStamp == shown).ImageBytes.ImageData, marker.GetCurrentImageData().ImageData);
                        seen.Add(Shown());
                    }
                    Assert.Equal(new[] { "Red", "Red", "Red", "Lime", "Blue" }, seen);
                }
            });
        }
    }
}
