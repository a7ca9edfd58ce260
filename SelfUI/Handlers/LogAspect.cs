/*
 * Logs each call of a method marked with this attribute through LogHandler, as
 * MethodDecorator.Fody weaves the hooks in. Init stores the method and its arguments and writes an
 * Init line. OnEntry and then, when the call ends, OnExit or OnException write further lines that
 * reuse that stored state. Every line is formatted by the nested LogEntry and sent without the
 * Telegram option.
 */
using MethodDecorator.Fody.Interfaces;
using System;
using System.Reflection;

namespace SelfUI.Handlers
{
    public class LogAspect : Attribute, IMethodDecorator
    {
        /// <summary>
        /// Set only by Init, and read by OnEntry and OnExit, so Init must run first or _method.Name
        /// throws a NullReferenceException.
        /// </summary>
        private MethodBase _method;
        private object[] _arguments;

        public void OnEntry()
        {
            var logEntry = new LogEntry(DateTime.Now, _method.Name, "Enter", _arguments);
            LogHandler.Log(logEntry.ToString());
        }

        public void OnExit()
        {
            var logEntry = new LogEntry(DateTime.Now, _method.Name, "Exit", _arguments);
            LogHandler.Log(logEntry.ToString());
        }


        public void OnException(Exception ex)
        {
            // Only the exception message is logged here, in place of the call's arguments.
            var logEntry = new LogEntry(DateTime.Now, _method.Name, "Exception", new object[] { ex.Message });
            LogHandler.Log(logEntry.ToString());
        }


        public void Init(object instance, MethodBase method, object[] args)
        {
            _method = method;
            _arguments = args;

            var logEntry = new LogEntry(DateTime.Now, method.Name, "Init", args);
            LogHandler.Log(logEntry.ToString());
        }

        private class LogEntry
        {
            public DateTime Timestamp { get; set; }
            public string MethodName { get; set; }
            public string Type { get; set; } // Init, Enter, Exit, Exception
            public object[] Parameters { get; set; }

            public LogEntry(DateTime timestamp, string methodName, string type, object[] parameters)
            {
                Timestamp = timestamp;
                MethodName = methodName;
                Type = type;
                Parameters = parameters;
            }

            public override string ToString()
            {
                // A null or empty array gives "No parameters"; otherwise each element's string
                // form is joined, so arguments (1, "a") give "1, a".
                var paramsString = Parameters != null && Parameters.Length > 0
                    ? string.Join(", ", Parameters)
                    : "No parameters";

                // The fff part keeps milliseconds, so a line reads like "[<date> <time>.042]
                // Enter: Save | Params: 1, a".
                return $"[{Timestamp:yyyy-MM-dd HH:mm:ss.fff}] {Type}: {MethodName} | Params: {paramsString}";
            }
        }
    }
}
