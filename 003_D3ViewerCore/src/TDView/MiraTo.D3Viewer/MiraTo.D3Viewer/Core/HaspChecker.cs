/*
 * Declares an empty HaspChecker class and a HaspException that carries no data.
 */
using System;

namespace MiraTo.D3Viewer.Core
{
    public class HaspChecker
    {
        public HaspChecker()
        { 
        }
    }

    public class HaspException : System.Exception
    {
        public HaspException()
        {}
    }
}
