// Stands in for the office suite's automation bridge (ProgID com.sun.star.ServiceManager), which
// these machines cannot reach: no COM, no office suite. It holds only the members that OOControl
// calls through late binding. One document is open, and a dispatch is written to standard output
// instead of being carried out.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace OfficeBridge
{
    [ProgId("com.sun.star.ServiceManager")]
    public class ServiceManager
    {
        public object createInstance(string serviceName)
        {
            switch (serviceName)
            {
                case "com.sun.star.frame.Desktop": return new Desktop();
                case "com.sun.star.frame.DispatchHelper": return new DispatchHelper();
                default: throw new ArgumentException("Unknown service: " + serviceName);
            }
        }

        public object Bridge_GetStruct(string structName)
        {
            if (structName != "com.sun.star.beans.PropertyValue")
                throw new ArgumentException("Unknown struct: " + structName);
            return new PropertyValue();
        }
    }

    public class PropertyValue
    {
        public object Name { get; set; }
        public object Value { get; set; }
    }

    public class Desktop
    {
        // The one document open in the stand-in, shared by every service manager of the process.
        static readonly Document OpenDocument = new Document(new Frame("Untitled 1"));

        // With OFFICEBRIDGE_NO_DOCUMENT set, no document is open and CurrentComponent is null.
        public object CurrentComponent
        {
            get { return Environment.GetEnvironmentVariable("OFFICEBRIDGE_NO_DOCUMENT") == null ? OpenDocument : null; }
        }
    }

    public class Document
    {
        readonly Frame frame;

        public Document(Frame frame) { this.frame = frame; }

        public object getCurrentController() { return new Controller(frame); }
    }

    public class Controller
    {
        readonly Frame frame;

        public Controller(Frame frame) { this.frame = frame; }

        public object getFrame() { return frame; }
    }

    public class Frame
    {
        public Frame(string title) { Title = title; }

        public string Title { get; }
    }

    public class DispatchHelper
    {
        // Writes "<frame title> <url> Name=Value ..." and returns null, as the suite does for a
        // command that reports no result.
        public object executeDispatch(object frame, string url, string targetFrameName, int searchFlags, object[] arguments)
        {
            var named = arguments.OfType<PropertyValue>().Select(p => p.Name + "=" + p.Value);
            Console.WriteLine(string.Join(" ", new[] { ((Frame)frame).Title, url }.Concat(named)));
            return null;
        }
    }
}
