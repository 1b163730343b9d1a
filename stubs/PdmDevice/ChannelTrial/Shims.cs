// Trial-only shims for what the linked Comms files name outside them (AppLogger, the object base
// class, the coordinator, a console LogRepository); the program has its own.
using System.Diagnostics;
public static class AppLogger
{
    public static void LogInformation(string message, params object[] args) { }
    public static void LogError(string message, params object[] args) => Console.WriteLine("   [AppLogger] " + message);
    public static void LogWarning(string message, params object[] args) { }
    public static void LogDebug(string message, params object[] args) { }
}
namespace EVLAZA.PDMObjects
{
    public class PDMobjBaseClass
    {
        public int ObjectID; public PDMObjectType ObjectType; public string Name; public byte[] Record; public List<OutLink> OutputLinks;
        public class OutLink { public int OutputLinkID; public string OutputLinkName; }
        public virtual void SerializeToFirmwareBinary(BinaryWriter w) => w.Write(Record);
        public virtual void PartiallySerializeToFirmwareBinary(BinaryWriter w, SerializeDataType t) => w.Write(Record);
        public static (int sourceID, int outputID) FWToLinkid(int fwLinkID)
        {
            if (fwLinkID == 0) return (0, 0);
            int sourceID = (fwLinkID - 1000) / 100;
            return (sourceID, fwLinkID - ((sourceID * 100) + 1000));
        }
    }
}
namespace EVLAZA.Core
{
    public class PDMObjectRepository { public EVLAZA.PDMObjects.PDMobjBaseClass GetById(int id) => null; }
    public class PDMApplicationCoordinator { public static PDMApplicationCoordinator Instance = new PDMApplicationCoordinator(); public PDMObjectRepository Repository = new PDMObjectRepository(); }
}
namespace EVLAZA.Util.Log
{
    public class LogRepository
    {
        public static LogRepository Instance = new LogRepository();
        public ILogger this[string name] => new ConsoleLogger();
    }
    class ConsoleLogger : ILogger
    {
        public LogLevel LogLevel { get; set; }
        void W(string s) { if (Environment.GetEnvironmentVariable("CHTEST_LOG") != null) Console.WriteLine("   [log] " + s); }
        string F(string f, object[] a) { try { return string.Format(f, a); } catch { return f; } }
        public void LogCritical(string m) => W(m); public void LogCritical(string f, params object[] a) => W(F(f, a)); public void LogCritical(object d) => W("" + d); public void LogCritical(params object[] d) => W(string.Join(" ", d));
        public void LogError(string m) => W(m); public void LogError(string f, params object[] a) => W(F(f, a)); public void LogError(object d) => W("" + d); public void LogError(params object[] d) => W(string.Join(" ", d));
        public void LogWarning(string m) => W(m); public void LogWarning(string f, params object[] a) => W(F(f, a)); public void LogWarning(object d) => W("" + d); public void LogWarning(params object[] d) => W(string.Join(" ", d));
        public void LogInfo(string m) => W(m); public void LogInfo(string f, params object[] a) => W(F(f, a)); public void LogInfo(object d) => W("" + d); public void LogInfo(params object[] d) => W(string.Join(" ", d));
        public void LogVerbose(string m) => W(m); public void LogVerbose(string f, params object[] a) => W(F(f, a)); public void LogVerbose(object d) => W("" + d); public void LogVerbose(params object[] d) => W(string.Join(" ", d));
    }
}
namespace System.Runtime.CompilerServices
{
    internal static class RuntimeHelpers
    {
        public static T[] GetSubArray<T>(T[] array, Range range)
        { var (o, l) = range.GetOffsetAndLength(array.Length); var r = new T[l]; Array.Copy(array, o, r, 0, l); return r; }
    }
}
