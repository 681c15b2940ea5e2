// Stand-in for the platform's expected (business) exception: an error number, its source and a message.
namespace Primavera.Platform.Exceptions
{
    using System;

    public class ExpectedException : Exception
    {
        public ExpectedException(int errorNumber, string source, string description)
            : base(description)
        {
            ErrorNumber = errorNumber;
            Source = source;
            HResult = errorNumber;
        }

        public int ErrorNumber { get; }
    }
}
