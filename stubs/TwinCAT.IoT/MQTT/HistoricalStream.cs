// Stand-in for the MQTT communication and the historical binary streams (ALySP) of the IoT
// communication library: an in-process broker per host and port (started by whoever plays the
// broker) that keeps retained messages and hands each message to the subscribers of its topic
// in order on another thread, as a broker's client receives them; a data agent's historical
// stream describes its records in a retained message "<topic>/Hist/<session>/Desc"
// (one record a line: id;alias;start;end, FILETIME), an empty message ends the stream.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TwinCAT.IoT.Communication;
using TwinCAT.IoT.Communication.Client;
using TwinCAT.IoT.Communication.PayLoad.TcIoTAlySPHistoricalStream_Desc;
using TwinCAT.IoT.MQTT;

namespace TwinCAT.IoT.MQTT
{
    /// <summary>An in-process MQTT broker at a host and port.</summary>
    public class MqttBroker
    {
        private static readonly Dictionary<string, MqttBroker> brokers = new Dictionary<string, MqttBroker>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, byte[]> retained = new Dictionary<string, byte[]>();
        private readonly List<KeyValuePair<string, Action<string, byte[]>>> subscribers = new List<KeyValuePair<string, Action<string, byte[]>>>();

        /// <summary>Starts the broker at the host and port (or returns the running one).</summary>
        public static MqttBroker Start(string host, int port)
        {
            lock (brokers)
            {
                MqttBroker broker;
                if (!brokers.TryGetValue(host + ":" + port, out broker))
                    brokers.Add(host + ":" + port, broker = new MqttBroker());
                return broker;
            }
        }

        public static void Stop(string host, int port)
        {
            lock (brokers)
                brokers.Remove(host + ":" + port);
        }

        internal static MqttBroker Find(string host, int port)
        {
            lock (brokers)
            {
                MqttBroker broker;
                return brokers.TryGetValue(host + ":" + port, out broker) ? broker : null;
            }
        }

        /// <summary>Delivers the message to the subscribers of the topic; a retained message is
        /// kept for later subscribers (an empty one clears it).</summary>
        public void Publish(string topic, byte[] payload, bool retain)
        {
            List<Action<string, byte[]>> receivers;
            lock (this)
            {
                if (retain && payload.Length == 0)
                    retained.Remove(topic);
                else if (retain)
                    retained[topic] = payload;
                receivers = subscribers.Where(s => Matches(s.Key, topic)).Select(s => s.Value).ToList();
            }
            foreach (var receiver in receivers)
                receiver(topic, payload);
        }

        internal void Subscribe(string filter, Action<string, byte[]> receiver)
        {
            List<KeyValuePair<string, byte[]>> kept;
            lock (this)
            {
                subscribers.Add(new KeyValuePair<string, Action<string, byte[]>>(filter, receiver));
                kept = retained.Where(r => Matches(filter, r.Key)).ToList();
            }
            foreach (var message in kept)
                receiver(message.Key, message.Value);
        }

        internal void Unsubscribe(Action<string, byte[]> receiver)
        {
            lock (this)
                subscribers.RemoveAll(s => s.Value == receiver);
        }

        /// <summary>MQTT topic filters: '+' one level, '#' the rest.</summary>
        public static bool Matches(string filter, string topic)
        {
            string[] f = filter.Split('/'), t = topic.Split('/');
            for (int i = 0; i < f.Length; i++)
            {
                if (f[i] == "#")
                    return true;
                if (i >= t.Length || (f[i] != "+" && f[i] != t[i]))
                    return false;
            }
            return f.Length == t.Length;
        }
    }
}

namespace TwinCAT.IoT
{
    /// <summary>A client connection to the broker of the settings.</summary>
    public class TcIoTCommunication_MQTT : IDisposable
    {
        private readonly ConnectionSettings settings;
        private MqttBroker broker;
        private Task delivery = Task.FromResult(0);
        private readonly List<Action<string, byte[]>> receivers = new List<Action<string, byte[]>>();

        public TcIoTCommunication_MQTT(ConnectionSettings settings)
        {
            this.settings = settings;
        }

        public event EventHandler ConnectionEstablished;
        public event EventHandler ConnectionClosed;

        public bool IsConnected => broker != null;

        /// <summary>Connects; without a broker at the host and port the connection is
        /// refused.</summary>
        public void Connect()
        {
            broker = MqttBroker.Find(settings.Broker, settings.BrokerPort);
            if (broker == null)
                throw new InvalidOperationException(string.Format("No MQTT broker at {0}:{1}.", settings.Broker, settings.BrokerPort));
            ConnectionEstablished?.Invoke(this, EventArgs.Empty);
        }

        public void Disconnect()
        {
            if (broker == null)
                return;
            lock (receivers)
            {
                foreach (var receiver in receivers)
                    broker.Unsubscribe(receiver);
                receivers.Clear();
            }
            broker = null;
            ConnectionClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Publish(string topic, byte[] payload, bool retain)
        {
            broker.Publish(topic, payload, retain);
        }

        /// <summary>Messages of the filter reach the handler in order, on another thread.</summary>
        public void Subscribe(string filter, Action<string, byte[]> handler)
        {
            Action<string, byte[]> receiver = (topic, payload) =>
            {
                lock (receivers)
                    delivery = delivery.ContinueWith(_ => handler(topic, payload));
            };
            lock (receivers)
                receivers.Add(receiver);
            broker.Subscribe(filter, receiver);
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}

namespace TwinCAT.IoT.Communication.PayLoad.TcIoTAlySPHistoricalStream_Desc
{
    /// <summary>A record of a historical stream: its id, alias and times (FILETIME).</summary>
    public class RecordTimestamps
    {
        public uint RecordID { get; set; }
        public string RecordAlias { get; set; }
        public long StartTimestamp { get; set; }
        public long EndTimestamp { get; set; }
    }

    /// <summary>The description of a historical stream: its records.</summary>
    public class TcIoTAlySPHistoricalStreamDesc
    {
        public List<RecordTimestamps> Records { get; set; } = new List<RecordTimestamps>();

        public byte[] ToPayload()
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", Records.Select(r => string.Join(";",
                r.RecordID.ToString(CultureInfo.InvariantCulture), r.RecordAlias,
                r.StartTimestamp.ToString(CultureInfo.InvariantCulture), r.EndTimestamp.ToString(CultureInfo.InvariantCulture)))));
        }

        public static TcIoTAlySPHistoricalStreamDesc Parse(byte[] payload)
        {
            var desc = new TcIoTAlySPHistoricalStreamDesc();
            foreach (string line in Encoding.UTF8.GetString(payload).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.Split(';');
                desc.Records.Add(new RecordTimestamps
                {
                    RecordID = uint.Parse(parts[0], CultureInfo.InvariantCulture),
                    RecordAlias = parts[1],
                    StartTimestamp = long.Parse(parts[2], CultureInfo.InvariantCulture),
                    EndTimestamp = long.Parse(parts[3], CultureInfo.InvariantCulture)
                });
            }
            return desc;
        }
    }
}

namespace TwinCAT.IoT.Communication
{
    public class TcIoTAlySPHistoricalBinStreamEventArgs : EventArgs
    {
        public TcIoTAlySPHistoricalBinStreamEventArgs(string notification, TcIoTAlySPHistoricalBinaryStreamClient client, bool emptyData)
        {
            Notification = notification;
            Client = client;
            EmptyData = emptyData;
        }

        /// <summary>The name of the stream's session.</summary>
        public string Notification { get; private set; }
        public TcIoTAlySPHistoricalBinaryStreamClient Client { get; private set; }
        /// <summary>The stream has ended (its description was cleared).</summary>
        public bool EmptyData { get; private set; }
    }

    public class TcIoTAlySPHistoricalStreamDescEventArgs : EventArgs
    {
        public TcIoTAlySPHistoricalStreamDescEventArgs(TcIoTAlySPHistoricalStreamDesc description)
        {
            Description = description;
        }

        public TcIoTAlySPHistoricalStreamDesc Description { get; private set; }
    }
}

namespace TwinCAT.IoT.Communication.Client
{
    /// <summary>A historical stream of a data agent's topic.</summary>
    public class TcIoTAlySPHistoricalBinaryStreamClient : IDisposable
    {
        private readonly Action<TcIoTAlySPHistoricalBinaryStreamClient> disposed;

        internal TcIoTAlySPHistoricalBinaryStreamClient(string topic, string session, Action<TcIoTAlySPHistoricalBinaryStreamClient> disposed)
        {
            Topic = topic;
            Session = session;
            this.disposed = disposed;
        }

        public string Topic { get; private set; }
        public string Session { get; private set; }
        public TcIoTAlySPHistoricalStreamDesc Description { get; private set; }

        public event EventHandler<TcIoTAlySPHistoricalStreamDescEventArgs> Desc_Receive;

        internal void SetDescription(TcIoTAlySPHistoricalStreamDesc description, bool notify)
        {
            Description = description;
            if (notify)
                Desc_Receive?.Invoke(this, new TcIoTAlySPHistoricalStreamDescEventArgs(description));
        }

        public void Dispose()
        {
            disposed(this);
        }
    }
}

namespace TwinCAT.IoT.Communication.Provider
{
    /// <summary>Finds the historical streams of the broker (topics of at most levels
    /// levels before "/Hist/session/Desc") and reports each stream once, its end with EmptyData.</summary>
    public class TcIoTAlySPHistoricalStreamProvider
    {
        private readonly int levels;
        private readonly Dictionary<string, TcIoTAlySPHistoricalBinaryStreamClient> clients = new Dictionary<string, TcIoTAlySPHistoricalBinaryStreamClient>();
        private TcIoTCommunication_MQTT communication;
        private EventHandler<TcIoTAlySPHistoricalBinStreamEventArgs> receive;

        /// <summary>With subscribe, the broker's streams are subscribed to once the first
        /// listener is attached, so that the retained descriptions reach it.</summary>
        public TcIoTAlySPHistoricalStreamProvider(TcIoTCommunication_MQTT communication, int levels, bool subscribe)
        {
            this.levels = levels;
            if (subscribe)
                this.communication = communication;
        }

        public event EventHandler<TcIoTAlySPHistoricalBinStreamEventArgs> HistoricalBinaryStream_Receive
        {
            add
            {
                receive += value;
                TcIoTCommunication_MQTT pending = communication;
                communication = null;
                pending?.Subscribe("#", Receive);
            }
            remove { receive -= value; }
        }

        private void Receive(string topic, byte[] payload)
        {
            string[] parts = topic.Split('/');
            int n = parts.Length;
            if (n < 4 || n - 3 > levels || parts[n - 3] != "Hist" || parts[n - 1] != "Desc")
                return;
            string streamTopic = string.Join("/", parts, 0, n - 3), session = parts[n - 2];
            TcIoTAlySPHistoricalBinaryStreamClient client;
            bool known;
            lock (clients)
                known = clients.TryGetValue(topic, out client);
            if (payload.Length == 0)
            {
                if (known)
                    End(topic, client);
                return;
            }
            var description = TcIoTAlySPHistoricalStreamDesc.Parse(payload);
            if (known)
            {
                client.SetDescription(description, true);
                return;
            }
            client = new TcIoTAlySPHistoricalBinaryStreamClient(streamTopic, session, c => End(topic, c));
            client.SetDescription(description, false);
            lock (clients)
                clients[topic] = client;
            receive?.Invoke(this, new TcIoTAlySPHistoricalBinStreamEventArgs(session, client, false));
        }

        private void End(string topic, TcIoTAlySPHistoricalBinaryStreamClient client)
        {
            lock (clients)
                if (!clients.Remove(topic))
                    return;
            receive?.Invoke(this, new TcIoTAlySPHistoricalBinStreamEventArgs(client.Session, client, true));
        }
    }
}
