/*
 * Connects as a client to the local named pipe "ES273PIPE", reads XML time code messages on a
 * background thread and raises an event for each one. The constructor tries to connect for up to
 * one second, and it starts the receive thread only if that works, so PipeIsConnected tells the
 * caller whether any events can come. The thread gathers text, cuts it at each closing tag,
 * deserializes each piece and raises TimeCodeReceived. When the pipe ends, a read returns nothing
 * or ClosePipe sets the flag, the thread closes the stream and raises PipeBroken.
 */
using System;
using System.Threading;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Xml.Serialization;

namespace PCI273control
{
    class ClientPipe
    {
        const int PIPE_CONNECT_TIMEOUT = 1000;
        /// <summary>
        /// Marks the end of one serialized message. The reader splits the incoming text at each
        /// occurrence of this tag.
        /// </summary>
        const string MESSAGE_END = "</TimeCodeInfo>";
        NamedPipeClientStream pipeClient;
        StreamWriter sw;
        StreamReader sr;
        /// <summary>
        /// Set by ClosePipe on the caller's thread and read by the receive loop, which checks it
        /// only before each read.
        /// </summary>
        bool _ClosePipe = false;

        public bool PipeIsConnected = false;

        public delegate void TimeCodeReceivedHandler(object sender, PCI273_Lib.TimeCodeEventArgs tea);
        /// <summary>
        /// Raised on the receive thread, not on the thread that created this object, so handlers
        /// must do their own marshalling.
        /// </summary>
        public event TimeCodeReceivedHandler TimeCodeReceived;
        public delegate void PipeBrokenHandler(object sender);
        public event PipeBrokenHandler PipeBroken;


        Thread ClientPipeThread;
        //====================================================================
        public ClientPipe()
        {
            PipeIsConnected = OpenPipe();
            if (PipeIsConnected)
            {
                CreatePipeReceiveThread();
            }
        }

        //====================================================================
        private bool OpenPipe()
        {
            bool _PipeIsConnected = false;
            // "." names the local machine.
            pipeClient = new NamedPipeClientStream(".", "ES273PIPE",
            PipeDirection.InOut, PipeOptions.None,
            TokenImpersonationLevel.Impersonation);

            sw = new StreamWriter(pipeClient);
            sr = new StreamReader(pipeClient);
            //--- Let's try to open the Pipe for a maximum of PIPE_CONNECT_TIMEOUT msec:
            try
            {
                // Throws TimeoutException after 1000 ms if no server is listening. Any other
                // exception is not caught here and passes to the constructor's caller.
                pipeClient.Connect(PIPE_CONNECT_TIMEOUT);
                _PipeIsConnected = true;
                sw.AutoFlush = true;
            }
            catch (TimeoutException)
            {
                _PipeIsConnected = false;
            }
            return _PipeIsConnected;
        }


        //====================================================================
        public void ClosePipe()
        {
            // Does not interrupt a Read that is already blocked. The loop stops only after that
            // read returns.
            _ClosePipe = true;
        }
        //====================================================================
        //--- Start the Thread for receiving(listening) on the named pipe:
        private void CreatePipeReceiveThread()
        {
            if (ClientPipeThread != null)
            {
                if (ClientPipeThread.ThreadState == ThreadState.Running)
                {
                    ClientPipeThread.Abort();
                }

            }

            ClientPipeThread = new Thread(PipeReceiveData);
            ClientPipeThread.IsBackground = true;
            ClientPipeThread.Start();
        }
        //====================================================================
        private void PipeReceiveData()
        {
            char[] temp = new char[10000];
            int len = 0;
            int end;
            string received = "";
            //--- here we receive the data from the pipe
            while (pipeClient.IsConnected && _ClosePipe == false)
            {
                // Blocks until data arrives or the pipe ends. A return of 0 means the pipe has
                // ended.
                len = sr.Read(temp, 0, 5000);
                if (len>0)
                {
                    //--- a read may hold part of a message or several: each ends with MESSAGE_END
                    received += new string(temp, 0, len);
                    while ((end = received.IndexOf(MESSAGE_END)) >= 0)
                    {
                        // Example: if received is "<TimeCodeInfo>..</TimeCodeInfo><Ti", message
                        // runs through the 15-character closing tag. The leftover "<Ti" stays in
                        // received to be joined with the next read.
                        string message = received.Substring(0, end + MESSAGE_END.Length);
                        received = received.Substring(message.Length);
                        try
                        {
                            XmlSerializer serializer =
                            new XmlSerializer(typeof(PCI273_Lib.TimeCodeInfo));
                            var reader = new StringReader(message);
                            //--- do deserialization of data
                            PCI273_Lib.TimeCodeInfo tci = (PCI273_Lib.TimeCodeInfo)
                                serializer.Deserialize(reader);
                            Thread.Sleep(10);
                            OnTimeCodeReceived(tci);
                        }
                        catch (InvalidOperationException)  //no time code info send
                        {

                        }
                    }
                    
                }
                else
                {
                    break;  //end of the pipe: Mono leaves IsConnected true there
                }
            }
            // Runs once the loop exits for any reason, so PipeBroken is also raised after a
            // requested close.
            pipeClient.Close();
            pipeClient.Dispose();
            OnPipeBroken();
        }

        
        private void OnTimeCodeReceived(PCI273_Lib.TimeCodeInfo tci)
        {
            //--- the thread starts in the constructor: the caller may not have subscribed yet
            if (TimeCodeReceived != null) TimeCodeReceived(this,new PCI273_Lib.TimeCodeEventArgs(tci));
        }
        private void OnPipeBroken()
        {
            if (PipeBroken != null) PipeBroken(this);
        }
    }
}
