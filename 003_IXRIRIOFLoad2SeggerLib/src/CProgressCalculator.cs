using IXRIRIO.Common;

namespace IXRIRIO.FLoad2SeggerLib
{
    /// <summary>
    /// Handles the progress calculation.
    /// </summary>
    public class CProgressCalculator
    {
        /// <summary>
        /// When true, the result is capped at 99, so 100 can only be reported by code outside this
        /// class.
        /// </summary>
        private bool m_bSuppress100Percent;
        private int m_nCurrentStep;
        private int m_nStepsCount;
        
        #region Constructors
        /// <summary>
        /// Creates an instance of this class with the specified steps count.
        /// </summary>
        public CProgressCalculator(int a_nStepsCount)
        {
            // A steps count of 0 makes the division produce infinity or NaN, and the byte cast of
            // that result is undefined.
            this.m_nStepsCount = a_nStepsCount;
        }

        /// <summary>
        /// Gets an instance of this class which is configurable whether the 100 percent
        /// value should be suppressed by limiting its value to 99.
        /// </summary>
        /// <param name="a_nStepsCount">The steps count.</param>
        /// <param name="a_bSuppress100Percent">Pass True to suppress 100% percent, otherwise the value will range from 0 until 100 percent.</param>
        public CProgressCalculator(int a_nStepsCount, bool a_bSuppress100Percent)
        {
            this.m_nStepsCount = a_nStepsCount;
            this.m_bSuppress100Percent = a_bSuppress100Percent;
        }
        #endregion

        /// <summary>
        /// Increases the current step by one, then returns the calculated percent (0..100) 
        /// with 'm_nStepsCount' discrete values.
        /// </summary>
        /// <returns>The percentage.</returns>
        public byte calculateProgressOfIncreasedStep()
        {
            this.m_nCurrentStep++;

            // Truncated, not rounded. For example, with 3 steps the results are 33, 66 and 100.
            // Steps beyond the count go past 100, and from 256 percent on the byte cast wraps
            // around, unless the result is being capped to 99.
            byte byteReturnValue = (byte)((double)(100 * this.m_nCurrentStep) / (double)this.m_nStepsCount);
            if (this.m_bSuppress100Percent && byteReturnValue >= 100) {
                return 99;
            }
            else {
                return byteReturnValue;
            }
        }
    }
}
