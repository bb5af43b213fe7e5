// Stands in for the PCM engineering framework (host): its tool message log.
// A message or exception is logged when it is constructed; the stand-in writes it to standard error.

using System;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.Utility.Logging
{
    /// <summary>Category of a logged message.</summary>
    public enum Category
    {
        Debug,
        Info,
        Information,
        Informational,
        Warning,
        WARNING,
        Error,
        ErrorNormalUser,
        ErrorDeveloper,
        ToolError,
        Exception,
        FAIL
    }
}

namespace DRAVEVIO.PCM.Utility.Exceptions
{
    /// <summary>A message to the framework's log, logged when constructed.</summary>
    public class PCMToolMessage
    {
        public PCMToolMessage(string message, Category category)
            : this(message, category, null, null)
        {
        }

        public PCMToolMessage(string message, Category category, string toolName)
            : this(message, category, toolName, null)
        {
        }

        public PCMToolMessage(string message, Category category, string toolName, string objectName)
        {
            Message = message;
            Category = category;
            ToolName = toolName;
            ObjectName = objectName;
            Log.Write("PCMToolMessage", category, message, toolName, objectName);
        }

        public string Message { get; private set; }

        public Category Category { get; private set; }

        public string ToolName { get; private set; }

        public string ObjectName { get; private set; }
    }

    /// <summary>An exception reported to the framework's log, logged when constructed.</summary>
    public class PCMToolException : Exception
    {
        public PCMToolException(string message, Category category)
            : base(message)
        {
            Category = category;
            Log.Write("PCMToolException", category, message, null, null);
        }

        public PCMToolException(Exception innerException)
            : base(innerException.Message, innerException)
        {
            Category = Category.Exception;
            Log.Write("PCMToolException", Category, innerException.GetType().Name + ": " + innerException.Message, null, null);
        }

        public Category Category { get; private set; }
    }

    internal static class Log
    {
        internal static void Write(string kind, Category category, string message, string toolName, string objectName)
        {
            string origin = "";
            if (!string.IsNullOrEmpty(toolName))
                origin += " tool=" + toolName;
            if (!string.IsNullOrEmpty(objectName))
                origin += " object=" + objectName;
            Console.Error.WriteLine(kind + " [" + category + "]" + origin + ": " + message);
        }
    }
}
