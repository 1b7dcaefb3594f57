/*
 * An exception that carries an integer value and the minimum and maximum it was checked against,
 * read back through Value, Min and Max. The parameterless form leaves all three at zero.
 */
using System;

namespace MiraTo.D3Viewer.Core {
    /// <summary>
    /// Summary description for OutOfRangeException.
    /// </summary>
    public class OutOfRangeException : Exception {
        private int m_iVal;
        private int m_iMin;
        private int m_iMax;

        /// <summary>
        /// The exception message is left at the base default, so the numbers are available only
        /// through the properties.
        /// </summary>
        public OutOfRangeException(int iVal, int iMin, int iMax) {
            m_iVal = iVal;
            m_iMin = iMin;
            m_iMax = iMax;
        }

        public OutOfRangeException() {
            // noop
        }

        public int Value {
            get { return m_iVal; }
        }

        public int Min {
            get { return m_iMin; }
        }

        public int Max {
            get { return m_iMax; }
        }
    }
}
