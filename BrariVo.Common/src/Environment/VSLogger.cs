/*
 * Sends log messages to the System.Diagnostics Trace listeners, tagging each with a severity
 * prefix such as "[INFO]: " or "[FATAL]: ". Every level method builds its line and passes it to
 * the static Write method.
 */
using System;
using System.Diagnostics;

namespace BrariVo.Common.Environment
{
    public class VSLogger : ILogger
    {
        public VSLogger()
        {
        }

        public string UserName { get; set; }

        public virtual void Info(string message)
        {
            Write("[INFO]: " + message);
        }

        public virtual void Error(string message)
        {
            Write("[ERROR]: " + message);
        }
        
        /// <summary>
        /// With log true only the message is written and ex is ignored; with log false the message
        /// is dropped and ex.ToString() (type, message and stack trace) is written instead.
        /// </summary>
        public virtual void Error(string message, Exception ex, bool log = true)
        {
            if (log)
            {
                Write("[ERROR]: " + message);
            }
            else
            {
                Write("[ERROR]: " + ex.ToString());
            }
        }

        public virtual void Debug(string message)
        {
            Write("[DEBUG]: " + message);
        }

        //wrapper for the Trace.WriteLine method
        // so we can do preprocessing on a log message if needed
        public static void Write(string message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// Writes ex.Message when log is true, or the full ex.ToString() when false.
        /// </summary>
        public virtual void Error(Exception ex, bool log = true)
        {
            if (log)
            {
                Write("[ERROR]: " + ex.Message);
            }
            else
            {
                Write("[ERROR]: " + ex.ToString());
            }
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Only ex.ToString() is written; message does not appear in the output.
        /// </summary>
        public virtual void Fatal(string message, Exception ex)
        {
            Write("[FATAL]: " + ex.ToString());
        }

        public virtual void Fatal(string message)
        {
            Write("[FATAL]: " + message);
        }
    }
}
