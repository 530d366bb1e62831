/*
 * Runs every TwinCAT ADS operation on one worker thread that owns a single TcAdsClient. Each
 * public method wraps its request in a command object that carries a TaskCompletionSource, adds it
 * to a lock-guarded queue and returns that task. The worker polls the queue, runs commands one at
 * a time in queue order against its client, and completes each task with a result or with the
 * exception the call threw. Operations other than Connect and SetTimeout complete with false, null
 * or a new StateInfo when the client is not connected, instead of failing. Dispose sets a flag;
 * the worker drains the queue, then disconnects and disposes the client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    // Extension to interface with TwinCAT.Ads functions.

    // TwinCAT.Ads is not designed to handle multi threads and the complexity of developing a thread handling framework within
    // an AX5000 target environment is prone to bugs and timeout issues.

    // A simpler approach is to put all the TwinCAT.Ads objects in a single thread and queue up commands.

    // Commands are indepenaant of one another and have to be unpacked at the expense of a little overhead rather than having a 
    // near infinte number of compbinations.


    public class TcDM2Ads : IDisposable
    {
        Thread thread;
        /// <summary>
        /// Volatile so the worker's polling loop sees the flag written by Dispose on another thread
        /// without taking a lock.
        /// </summary>
        volatile bool stopThread = false;
        // The worker's client: its state is read through it, so a caller woken by a finished
        // command sees that command's result.
        volatile TcAdsClient adsClient;

        /// <summary>
        /// Starts the worker at once, so commands can be queued right after construction; without a
        /// timeout argument the client keeps its own default until SetTimeout runs.
        /// </summary>
        public TcDM2Ads()
        {
            thread = new Thread(ThreadProc);
            thread.Start();            
        }

        /// <summary>
        /// AdsTimeOut is set before the thread starts, so ThreadProc applies it when it creates the
        /// client; for example new TcDM2Ads(2000) gives the client a Timeout of 2000 before any
        /// command runs.
        /// </summary>
        public TcDM2Ads(int nTimeOut)
        {
            AdsTimeOut = nTimeOut;          
            thread = new Thread(ThreadProc);
            thread.Start();            
        }

        /// <summary>
        /// Null until a constructor sets it or the first command finishes; after every command the
        /// worker copies the client's timeout here, so it follows SetTimeout once that command has
        /// run.
        /// </summary>
        public int? AdsTimeOut { get; private set; }     
        object lockObject = new object();
        /// <summary>
        /// Pending commands in arrival order; any thread adds to it and only the worker removes
        /// from it.
        /// </summary>
        Queue<ITcDM2AdsCommand> commands = new Queue<ITcDM2AdsCommand>();

        /// <summary>
        /// The task completes after the worker connects, or reconnects when the client is connected
        /// and the address comparison finds a different address; it faults with the client's
        /// exception.
        /// </summary>
        public Task Connect(AmsAddress amsAddress)
        {
            var item = new ConnectCommand(amsAddress);
            Enqueue(item);
            return item.CompletionSource.Task;
        }

        /// <summary>
        /// Read straight from the worker's client rather than through the queue; null until the
        /// worker has created the client.
        /// </summary>
        public AmsAddress Address => adsClient?.Address;

        public bool IsConnected
        {
            get
            {
                // The null-conditional read compared to true gives false while the client does not
                // exist yet.
                return adsClient?.IsConnected == true;
            }
        }

        /// <summary>
        /// The task result is true if a connection was closed and false if the client was not
        /// connected.
        /// </summary>
        public Task Disconnect()
        {
            var item = new DisconnectCommand();
            Enqueue(item);
            return item.CompletionSource.Task;
        }     

        public void Dispose()
        {
            // Only raises the flag; the worker finishes the commands already queued, then exits and
            // releases the client. Dispose returns without waiting for that.
            stopThread = true;
        }

        public Task<bool> SetTimeout(int nTimeoutInMs)
        {
            var item = new SetTimeoutCommand(nTimeoutInMs);
            Enqueue(item);
            return item.CompletionSource.Task;
        }

        /// <summary>
        /// When not connected the result is a newly constructed StateInfo rather than a fault.
        /// </summary>
        public Task<StateInfo> ReadState()
        {
            var item = new ReadStateCommand();
            Enqueue(item);
            return item.CompletionSource.Task;
        }

        public Task<bool> WriteControl(StateInfo stateInfo)
        {
            var item = new WriteControlCommand(stateInfo);
            Enqueue(item);
            return item.CompletionSource.Task;
        }

        /// <summary>
        /// The result holds exactly the bytes read, so it can be shorter than rdByteLength: asking
        /// for 8 when the device returns 4 yields a 4-element array. It is null when not connected
        /// or when nothing was read.
        /// </summary>
        public Task<byte[]> Read(uint indexGroup, uint indexOffset, int rdByteLength)
        {
            var item = new ReadCommand(indexGroup, indexOffset, rdByteLength);
            Enqueue(item);
            return item.CompletionSource.Task;
        }

        /// <summary>
        /// A null writeBytes sends a write that carries no data.
        /// </summary>
        public Task<bool> Write(uint indexGroup, uint indexOffset, byte[] writeBytes)
        {
            var item = new WriteCommand(indexGroup, indexOffset, writeBytes);
            Enqueue(item);
            return item.CompletionSource.Task;
        }

        /// <summary>
        /// Same result rules as Read; a null writeBytes sends the request with no write data.
        /// </summary>
        public Task<byte[]> ReadWrite(uint indexGroup, uint indexOffset, int rdByteLength, byte[] writeBytes)
        {
            var item = new ReadWriteCommand(indexGroup, indexOffset, rdByteLength, writeBytes);
            Enqueue(item);
            return item.CompletionSource.Task;
        }

        /// <summary>
        /// The worker's sequence: create the client, apply any timeout, then loop running one
        /// command at a time until the flag is set and the queue is empty, and finally close the
        /// client.
        /// </summary>
        public void ThreadProc()
        {
            // The local is used for all calls in this method; the field publishes the same
            // instance for Address and IsConnected.
            TcAdsClient adsClient = this.adsClient = new TcAdsClient();
            if(AdsTimeOut.HasValue)
            {
                adsClient.Timeout = AdsTimeOut.Value;
            }            
            while (true)
            {
                // Polls every 5 ms instead of blocking, so a newly queued command can wait up to
                // about that long, and the stop flag is checked on each round.
                while (commands.Count == 0 && stopThread == false)
                {
                    Thread.Sleep(5);
                }

                // Reached with an empty queue only once stopThread is set; commands queued before
                // that point are all run before the worker exits.
                if (commands.Count == 0)
                {
                    break;
                }

                // Each command catches its own exceptions into its task, so a failing command does
                // not end this loop.
                Dequeue().ExecuteAdsThread(adsClient);

                // Copies the client's timeout back so AdsTimeOut reflects a SetTimeout command
                // that just ran.
                AdsTimeOut = adsClient.Timeout;
            }

            if (adsClient != null)
            {
                // Disconnects before Dispose so an open connection is closed before the client is
                // released.
                if(adsClient.IsConnected)
                {
                    adsClient.Disconnect();
                }
                
                adsClient.Dispose();
            }
        }


        /// <summary>
        /// Callable from any thread; the lock keeps concurrent callers from corrupting the queue.
        /// </summary>
        void Enqueue(ITcDM2AdsCommand command)
        {
            lock (lockObject)
            {
                commands.Enqueue(command);
            }
        }

        /// <summary>
        /// Only the worker calls this, after it has seen a non-empty queue, so no other reader can
        /// empty the queue between that check and this call.
        /// </summary>
        ITcDM2AdsCommand Dequeue()
        {
            lock (lockObject)
            {
                return commands.Dequeue();
            }            
        }
    }

    class ConnectCommand : ITcDM2AdsCommand
    {
        public TaskCompletionSource<bool> CompletionSource { get; } = new TaskCompletionSource<bool>();

        public ConnectCommand(AmsAddress address)
        {
            Address = address;
        }

        public AmsAddress Address { get; }

        public void ExecuteAdsThread(TcAdsClient adsClient)
        {                       
            try
            {                
                // When connected and the comparison finds the addresses equal, no client call is
                // made and the task still completes with true.
                if(adsClient.IsConnected)
                {
                    // check if address is different.
                    if (Address != adsClient.Address)
                    {
                        // Must break connection,
                        adsClient.Disconnect();
                        adsClient.Connect(Address);                        
                    }                    
                }
                else
                {
                    adsClient.Connect(Address);
                }

                // Reached only after the connect calls return without throwing.
                CompletionSource.SetResult(true);
            }
            catch (Exception e)
            {
                CompletionSource.SetException(e);
            }
        }       
    }

    class DisconnectCommand : ITcDM2AdsCommand
    {
        public DisconnectCommand() 
        {       
        }

        public TaskCompletionSource<bool> CompletionSource { get; } = new TaskCompletionSource<bool>();

        public void ExecuteAdsThread(TcAdsClient adsClient)
        {
            try
            {                
                // The result reports whether a connection existed to close.
                if (adsClient.IsConnected)
                {
                    adsClient.Disconnect();

                    CompletionSource.SetResult(true);                                       
                }
                else
                {                    
                    CompletionSource.SetResult(false);
                }
            }
            catch (Exception e)
            {
                CompletionSource.SetException(e);
            }
        }
    }

    class SetTimeoutCommand : ITcDM2AdsCommand
    {                
        public SetTimeoutCommand(int nTimeOuntInMs)
        {            
            Timeout = nTimeOuntInMs;
        }

        public TaskCompletionSource<bool> CompletionSource { get; } = new TaskCompletionSource<bool>();
        public int Timeout { get; }

        public void ExecuteAdsThread(TcAdsClient adsClient)
        {
            try
            {                
                if (adsClient != null)
                {
                    // The client's timeout is assigned only when the value differs; the task
                    // completes with true either way.
                    if (Timeout != adsClient.Timeout)
                    {
                        adsClient.Timeout = Timeout;
                    }

                    CompletionSource.SetResult(true);
                }
                else
                {
                    CompletionSource.SetResult(false);
                }
            }
            catch (Exception e)
            {
                CompletionSource.SetException(e);
            }
        }
    }

    class ReadStateCommand : ITcDM2AdsCommand
    {
        public ReadStateCommand()
        {
        }

        public TaskCompletionSource<StateInfo> CompletionSource { get; } = new TaskCompletionSource<StateInfo>();



        public void ExecuteAdsThread(TcAdsClient adsClient)
        {
            try
            {
                StateInfo stateInfo = new StateInfo();
                // Not connected leaves the new StateInfo created above as the result.
                if (adsClient.IsConnected)
                {
                    stateInfo = adsClient.ReadState();
                }

                CompletionSource.SetResult(stateInfo);
            }
            catch (Exception e)
            {
                CompletionSource.SetException(e);
            }
        }
    }

    class WriteControlCommand : ITcDM2AdsCommand
    {
        public WriteControlCommand(StateInfo stateInfo)
        {
            this.stateInfo = stateInfo;
        }

        public TaskCompletionSource<bool> CompletionSource { get; } = new TaskCompletionSource<bool>();
        StateInfo stateInfo { get; }

        public void ExecuteAdsThread(TcAdsClient adsClient)
        {
            try
            {                
                // No control word is written while disconnected; the caller gets false instead of
                // an exception.
                if (adsClient.IsConnected)
                {
                    adsClient.WriteControl(stateInfo);
                    CompletionSource.SetResult(true);
                }
                else
                {
                    CompletionSource.SetResult(false);
                }
            }
            catch (Exception e)
            {
                CompletionSource.SetException(e);
            }
        }
    }

    class ReadCommand : ITcDM2AdsCommand
    {
        public ReadCommand(uint indexGroup, uint indexOffset, int rdByteLength)
        {            
            this.indexGroup = indexGroup;
            this.indexOffset = indexOffset;
            this.rdByteLength = rdByteLength;
        }

        public TaskCompletionSource<byte[]> CompletionSource { get; } = new TaskCompletionSource<byte[]>();       
        uint indexGroup { get; }
        uint indexOffset { get; }
        int rdByteLength { get; }

        public void ExecuteAdsThread(TcAdsClient adsClient)
        {
            try
            {
                byte[] result = null;
                if (adsClient.IsConnected)
                {
                    // Sized to rdByteLength, which is the most bytes the read can return.
                    var readStream = new AdsStream(rdByteLength);

                    using (var writer = new System.IO.BinaryReader(readStream))
                    {                                           
                        // Fills the stream and returns the number of bytes actually received; a
                        // value of zero leaves the result null.
                        int bytesRead = adsClient.Read(indexGroup, indexOffset, readStream);
                        if (bytesRead > 0)
                        {
                            // Rewinds so ReadBytes takes the first bytesRead bytes from the start
                            // of the buffer, whatever position the read left.
                            readStream.Position = 0;                            
                            result = writer.ReadBytes(bytesRead);
                        }
                    }
                }
                
                CompletionSource.SetResult(result);
            }
            catch (Exception e)
            {
                CompletionSource.SetException(e);
            }
        }
    }

    class WriteCommand : ITcDM2AdsCommand
    {
        public WriteCommand(uint indexGroup, uint indexOffset, byte[] writeBytes)
        {            
            this.indexGroup = indexGroup;
            this.indexOffset = indexOffset;
            this.writeBytes = writeBytes;
        }

        public TaskCompletionSource<bool> CompletionSource { get; } = new TaskCompletionSource<bool>();        

        uint indexGroup { get; }
        uint indexOffset { get; }
        byte[] writeBytes { get; }

        public void ExecuteAdsThread(TcAdsClient adsClient)
        {
            try
            {                                
                if (adsClient.IsConnected)
                {
                    // A null array sends a write with no data stream.
                    if(writeBytes == null)
                    {
                        adsClient.Write(indexGroup, indexOffset);
                        CompletionSource.SetResult(true);
                    }
                    else
                    {
                        // The stream is sized to the array, so a 4-byte array yields a 4-byte
                        // write buffer.
                        var writeStream = new AdsStream(writeBytes.Length);
                        using (var writer = new System.IO.BinaryWriter(writeStream))
                        {
                            writer.Write(writeBytes);
                            adsClient.Write(indexGroup, indexOffset, writeStream);
                        }

                        CompletionSource.SetResult(true);
                    }                                        
                }
                else
                {
                    CompletionSource.SetResult(false);
                }
            }
            catch (Exception e)
            {
                CompletionSource.SetException(e);
            }
        }
    }

    class ReadWriteCommand : ITcDM2AdsCommand
    {
        public ReadWriteCommand(uint indexGroup, uint indexOffset, int rdByteLength, byte[] writeBytes)
        {           
            this.indexGroup = indexGroup;
            this.indexOffset = indexOffset;
            this.rdByteLength = rdByteLength;
            this.writeBytes = writeBytes;
        }

        public TaskCompletionSource<byte[]> CompletionSource { get; } = new TaskCompletionSource<byte[]>();       
        uint indexGroup { get; }
        uint indexOffset { get; }
        int rdByteLength { get; }
        byte[] writeBytes { get; }

        public void ExecuteAdsThread(TcAdsClient adsClient)
        {
            try
            {
                byte[] result = null;
                if (adsClient.IsConnected)
                {                    
                    // Sized to rdByteLength, which is the most bytes the response can fill.
                    var readStream = new AdsStream(rdByteLength);

                    AdsStream writeStream = null;
                    if (writeBytes != null)
                    {
                        // Without write bytes, writeStream stays null and the request is sent with
                        // no write data.
                        writeStream = new AdsStream(writeBytes);
                    }

                    using (var writer = new System.IO.BinaryReader(readStream))
                    {                                                                  
                        var bytesRead = adsClient.ReadWrite(indexGroup, indexOffset, readStream, writeStream);
                        if (bytesRead > 0)
                        {
                            // Rewinds so only the bytesRead bytes from the start of the buffer go
                            // into the result.
                            readStream.Position = 0;                            
                            result = writer.ReadBytes(bytesRead);                            
                        }
                    }
                }
                
                CompletionSource.SetResult(result);
            }
            catch (Exception e)
            {
                CompletionSource.SetException(e);
            }
        }
    }    
}
