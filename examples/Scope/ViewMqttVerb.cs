using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using TwinCAT.IoT.Communication.PayLoad.TcIoTAlySPHistoricalStream_Desc;
using TwinCAT.IoT.MQTT;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033): the historical records of a topic. The host plays
    /// the broker and a data agent that describes its records (id,alias,start,end; local times)
    /// in the topic's historical stream, and the records of one of them in a stream of another
    /// topic; the control's session provider lists the records of its topic.
    /// </summary>
    public class ViewMqttVerb : IVerb
    {
        public string Name => "viewmqtt";
        public string Usage => "<broker> <port> <topic> <id,alias,start,end>...";

        public int Run(string[] args)
        {
            int port = int.Parse(args[1]);
            MqttBroker broker = MqttBroker.Start(args[0], port);
            var description = new TcIoTAlySPHistoricalStreamDesc();
            foreach (string[] r in args.Skip(3).Select(a => a.Split(',')))
                description.Records.Add(new RecordTimestamps
                {
                    RecordID = uint.Parse(r[0]), RecordAlias = r[1],
                    StartTimestamp = DateTime.Parse(r[2], CultureInfo.InvariantCulture).ToFileTime(),
                    EndTimestamp = DateTime.Parse(r[3], CultureInfo.InvariantCulture).ToFileTime()
                });
            broker.Publish(args[2] + "/Hist/1/Desc", description.ToPayload(), true);
            var other = new TcIoTAlySPHistoricalStreamDesc { Records = description.Records.Take(1).ToList() };
            broker.Publish("Other/" + args[2] + "/Hist/1/Desc", other.ToPayload(), true);

            var provider = new MqttHistoricalSessionProvider(new ConnectionSettings { Broker = args[0], BrokerPort = port }, args[2]);
            var records = provider.Records;
            Console.WriteLine("records of " + args[2] + ": " + (records == null ? "none" : records.Count.ToString()));
            foreach (var record in records ?? Enumerable.Empty<TwinCAT.TargetBrowser.Definition.Record>())
                Console.WriteLine("  " + record.ID + " " + record.Alias + ": " + record.TimeRange.StartTime.ToString("s") + " .. " + record.TimeRange.EndTime.ToString("s"));

            Thread.Sleep(200);
            Console.WriteLine("streams: " + string.Join(", ", provider.Clients.Select(c => c.Topic)));
            broker.Publish(args[2] + "/Hist/1/Desc", new byte[0], true);
            Thread.Sleep(200);
            Console.WriteLine("after the stream ended: " + string.Join(", ", provider.Clients.Select(c => c.Topic)));
            MqttBroker.Stop(args[0], port);
            return 0;
        }
    }
}
