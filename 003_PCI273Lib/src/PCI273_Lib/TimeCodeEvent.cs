/*
 * Carries a TimeCodeInfo value as event data. The constructor sets it, and the read-write property
 * returns or replaces it.
 */
using System;

namespace PCI273_Lib
{
    public class TimeCodeEventArgs : EventArgs
    {
        private TimeCodeInfo mTimeCodeInfo;

        public TimeCodeEventArgs(TimeCodeInfo tci)
        {
            mTimeCodeInfo = tci;
        }

        public TimeCodeInfo TimeCodeInformation
        {
            set
            {
                mTimeCodeInfo = value;
            }
            get
            {
                return mTimeCodeInfo;
            }
        }
    }
}
