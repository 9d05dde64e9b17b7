/*
 * Serves one instance of the named pipe ES273PIPE and streams time samples to whichever client
 * connects to it. PipeMain runs on its own thread. Every 100 ms it starts an asynchronous wait if
 * the pipe is idle, and it replaces the stream after a client has come and gone. The connection
 * callback holds a thread-pool thread for the whole connection and writes the latest TimeCodeInfo
 * as XML each time SendTime flags a new sample. _Status, _SendTime, _PCItime and pipeServer are
 * shared by the SendTime caller, PipeMain and the callback.
 */
using System;
using System.IO.Pipes;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using PCI273_Lib;

namespace PCI273service
{
    class PipeWorkerObject
    {
        /// <summary>
        /// Maximum server instances for the pipe name. ServerPipe creates four workers on the same
        /// name, so at most four clients are served at once.
        /// </summary>
        private const int MAX_NUMBERS_OF_THREADS = 4;
        /// <summary>
        /// INITIALIZE lasts until the first wait starts, and WAITING lasts while a wait is pending.
        /// ALREADY_CONNECTED_ONCE is set once a client connects and tells PipeMain to rebuild the
        /// stream after the client leaves.
        /// </summary>
        private const int STATUS_INITIALIZE = 0;
        private const int STATUS_WAITING_FOR_CONNECTION = 1;
        private const int STATUS_ALREADY_CONNECTED_ONCE = 2;
        // Mono off Windows has no message mode
        private static readonly PipeTransmissionMode TRANSMISSION_MODE =
            Environment.OSVersion.Platform == PlatformID.Win32NT ? PipeTransmissionMode.Message : PipeTransmissionMode.Byte;

        private TimeCodeInfo _PCItime;
        private PipeSecurity _PipeSecurity;
        public NamedPipeServerStream pipeServer;
        private bool _SendTime = false;
        private bool _RequestStop = false;
        private int _Status = STATUS_INITIALIZE;



        public PipeWorkerObject(PipeSecurity ps)
        {
            _PipeSecurity = ps;

            // The stream uses 1000-byte buffers each way and is asynchronous, so
            // BeginWaitForConnection can be used on it.
            pipeServer = new NamedPipeServerStream("ES273PIPE",
                PipeDirection.InOut, MAX_NUMBERS_OF_THREADS, TRANSMISSION_MODE, PipeOptions.Asynchronous,
                1000, 1000, _PipeSecurity);

            _Status = STATUS_INITIALIZE;
        }

        public bool RequestStop
        {
            get
            {
                return _RequestStop;
            }
            set
            {
                _RequestStop = value;
            }
        }

        /// <summary>
        /// Only the latest sample is kept: a second call before the callback writes replaces the
        /// first one.
        /// </summary>
        public void SendTime(TimeCodeInfo pciTime)
        {
            _PCItime = pciTime;
            _SendTime = true;
        }

        public void PipeMain()
        {
            while (_RequestStop == false)
            {
                if (pipeServer.IsConnected == false)
                {
                    // A stream that has served a client is disposed and recreated rather than
                    // reused, then put back into waiting.
                    if (_Status == STATUS_ALREADY_CONNECTED_ONCE)
                    {
                        pipeServer.Dispose();
                        pipeServer = null;
                        pipeServer = new NamedPipeServerStream("ES273PIPE",
                            PipeDirection.InOut, MAX_NUMBERS_OF_THREADS, TRANSMISSION_MODE, PipeOptions.Asynchronous,
                            1000, 1000, _PipeSecurity);

                        pipeServer.BeginWaitForConnection(new AsyncCallback(QueuePipeCallBack), null);
                        _Status = STATUS_WAITING_FOR_CONNECTION;
                    }
                    else if (_Status == STATUS_INITIALIZE)
                    {

                        pipeServer.BeginWaitForConnection(new AsyncCallback(QueuePipeCallBack), null);
                        _Status = STATUS_WAITING_FOR_CONNECTION;
                    }
                }

                Thread.Sleep(100);
            }

            // Disposing here lets a pending wait or an active write loop end, either through the
            // null and IsConnected checks or through the caught exceptions.
            pipeServer.Dispose();
            pipeServer = null;
        }

        // Mono calls back at once, in this worker's thread, for a client that waits already: call back from the thread pool, as Windows does
        private void QueuePipeCallBack(IAsyncResult ar)
        {
            ThreadPool.QueueUserWorkItem(state => PipeCallBack(ar));
        }

        private void PipeCallBack(IAsyncResult ar)
        {
            try
            {
                // These exceptions arise when the stream was cancelled, disposed or already nulled
                // by PipeMain during stop, so the callback ends without serving.
                pipeServer.EndWaitForConnection(ar);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (NullReferenceException)
            {
                return;
            }

            if (pipeServer.IsConnected == true)
            {
                _Status = STATUS_ALREADY_CONNECTED_ONCE;

                try
                {

                    // The reader and writer both wrap pipeServer and dispose it when the using
                    // blocks end. After a client disconnects, PipeMain therefore finds the stream
                    // unconnected and rebuilds it.
                    using (StreamReader sr = new StreamReader(pipeServer))
                    using (StreamWriter sw = new StreamWriter(pipeServer))
                    {
                        sw.AutoFlush = true;
                        while (pipeServer != null && pipeServer.IsConnected == true)
                        {
                            // Checks the flag every 10 ms. Each flagged sample is serialized as a
                            // whole XML document and written without any delimiter between
                            // documents.
                            if (_SendTime == true)
                            {
                                var xs = new XmlSerializer(typeof(TimeCodeInfo));
                                var swriter = new StringWriter();
                                xs.Serialize(swriter, _PCItime);
                                _SendTime = false;

                                sw.Write(swriter.ToString());

                            }

                            Thread.Sleep(10);
                        }
                    }
                }
                catch (IOException)
                {
                    // A write to a client that has gone away lands here; the stream is disposed so
                    // that PipeMain rebuilds it.
                    pipeServer.Dispose();
                }
                catch (ObjectDisposedException)
                {
                    //do nothing
                }

            }


        }
    }
}
