/*
 * Exception raised for malformed definition text, carrying the source file name and a
 * line-and-position string alongside the message.
 */
using PriraVio.Utility;
using System;

namespace PriraVio.DefReader {
    public class DefReaderException : Exception {
        public string File { get; private set; }
        public string Path { get; private set; }
        public DefReaderException(string message, string file, string path) : base(message) {
            File = file;
            Path = path;
        }
    }
}
