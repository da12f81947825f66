/*
 * Pairs a DateTime with a double ratio and orders instances by time alone, so sorting a list of
 * them gives chronological order.
 */
using System;

namespace Sueviellance
{
    class LocHistory : IComparable
    {
        /// <summary>
        /// Left unset, this stays at DateTime.MinValue, so such entries sort first.
        /// </summary>
        private DateTime time;
        private double ratio;

        public LocHistory()
        {

        }

        public DateTime Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }

        public double MotionRatio
        {
            get
            {
                return ratio;
            }
            set
            {
                ratio = value;
            }
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj is LocHistory)
            {
                LocHistory compLocHist = (LocHistory)obj;

                // Equal times compare as 0 even when ratios differ; null or non-LocHistory
                // arguments throw instead.
                return this.time.CompareTo(compLocHist.Time);
            }
            else
            {
                throw new ArgumentException("Object is not a Location History.");
            }
        }

        #endregion
    }
}
