/*
 * Carries an error message string to handlers of an error event.
 */
using System;

namespace galneTra
{
    public class RssReaderErrorEventArgs : EventArgs
    {
        private string message;
        public string Message
        {
            get { return message; }
            set { message = value; }
        }

    }
}
