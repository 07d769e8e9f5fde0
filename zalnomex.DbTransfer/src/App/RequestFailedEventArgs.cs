/*
 * Event data pairing an HTTP web request with the exception raised for it; the constructor stores
 * both as given, with no null checks.
 */
using System;
using System.Dynamic;
namespace App
{
    internal sealed class RequestFailedEventArgs : System.EventArgs
    {
        internal System.Net.HttpWebRequest Request;

        internal System.Exception Failure;

        internal RequestFailedEventArgs(System.Net.HttpWebRequest request, System.Exception failure)
        {
            Request = request;
            Failure = failure;
        }

        /// <summary>
        /// Read-only outside the assembly; code inside it can still reassign the fields behind
        /// these properties.
        /// </summary>
        public System.Net.HttpWebRequest WebRequest
        {
            get { return Request; }
        }

        public System.Exception Error
        {
            get { return Failure; }
        }
    }
}
