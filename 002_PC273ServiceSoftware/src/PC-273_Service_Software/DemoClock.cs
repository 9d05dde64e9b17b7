/*
 * Simulates a running time code without the card. The constructor starts a thread that advances
 * the held TimeCodeInfo by one second per loop, rolling seconds and minutes from 59 to 0 and hours
 * from 23 to 0, so 23:59:59 becomes 00:00:00. Date fields are never changed. Setting TimeCode
 * swaps in a new object, and the loop continues counting from its values.
 */
using System.Threading;
using PCI273_Lib;

namespace PCI273service
{
    class DemoClock
    {
        private TimeCodeInfo tci;
        private ServerPipe Parent;

        public DemoClock(ServerPipe par)
        {
            tci = new TimeCodeInfo();
            Parent = par;

            Thread CodeThread = new Thread(new ThreadStart(RunClock));
            CodeThread.Start();
        }

        public TimeCodeInfo TimeCode
        {
            get
            {
                return tci;
            }

            set
            {
                tci = value;
            }
        }

        private void RunClock()
        {
            while (true)
            {
                if (tci.Second == 59)
                {
                    tci.Second = 0;

                    if (tci.Minute == 59)
                    {
                        tci.Minute = 0;
                        if (tci.Hour == 23)
                        {
                            tci.Hour = 0;
                        }
                        else
                        {
                            tci.Hour++;
                        }

                    }
                    else
                    {
                        tci.Minute++;
                    }

                }
                else
                {
                    tci.Second++;
                }

                // Ticks are roughly a second apart; the time spent in the loop body adds to each
                // sleep.
                Thread.Sleep(1000);
            }
        }
    }
}
