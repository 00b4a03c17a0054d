/*
 * Base for language errors that report the line and column where they occurred.
 */
using System;

namespace BarModel.Bml
{
    public abstract class BmlException : Exception
    {
        public abstract int Line { get; }
        public abstract int Column { get; }
    }
}
