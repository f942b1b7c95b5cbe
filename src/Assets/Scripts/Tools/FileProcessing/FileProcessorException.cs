/*
 * Thrown when a saved file cannot be read.
 */
using System;

namespace Assets.Scripts.Tools.FileProcessing
{
    public class FileProcessorException : Exception
    {
        public FileProcessorException(string message)
            : base(message)
        {
        }
    }
}
