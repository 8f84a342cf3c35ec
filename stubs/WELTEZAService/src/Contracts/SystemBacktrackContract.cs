// Stand-in for the background service: System Backtrack (contract SystemBacktrack). A real service
// creates, restores and deletes the system's restore points; here they are a list in memory, and a
// restore is recorded as the restore point Windows makes before it.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace WELTEZAService
{
    /// <summary>
    /// &lt;Command&gt;GetSystemRestoreCount&lt;/Command&gt; → RestorePointCount;
    /// &lt;SystemRestoreList&gt;List-i&lt;/SystemRestoreList&gt; → the i-th point, oldest first:
    /// SequenceNumber, Description, CreationTime (yyyyMMddHHmmss, UTC);
    /// &lt;Command&gt;CreateSystemRestore&lt;/Command&gt;,
    /// &lt;SetSystemRestore&gt;SequenceNumber-N&lt;/SetSystemRestore&gt;,
    /// &lt;DeleteSystemRestore&gt;SequenceNumber-N&lt;/DeleteSystemRestore&gt; → True or False.
    /// </summary>
    internal class SystemBacktrackContract : ServiceContract
    {
        private class RestorePoint
        {
            public int SequenceNumber;
            public string Description;
            public DateTime CreationTime;
        }

        private readonly List<RestorePoint> _points = new List<RestorePoint>();
        private int _nextSequenceNumber = 1;

        public override string Name
        {
            get { return "SystemBacktrack"; }
        }

        public override XElement Handle(XElement request)
        {
            string value = request.Value;
            switch (request.Name.LocalName)
            {
                case "Command":
                    if (value == "GetSystemRestoreCount")
                    {
                        return Reply(new XElement("RestorePointCount", _points.Count));
                    }
                    if (value == "CreateSystemRestore")
                    {
                        Create("WELTEZA restore point");
                        return Reply(true.ToString());
                    }
                    return null;
                case "SystemRestoreList":
                    RestorePoint point = _points[Number(value)];
                    return Reply(
                        new XElement("SequenceNumber", point.SequenceNumber),
                        new XElement("Description", point.Description),
                        new XElement("CreationTime", point.CreationTime.ToString("yyyyMMddHHmmss")));
                case "SetSystemRestore":
                    bool found = _points.Exists(p => p.SequenceNumber == Number(value));
                    if (found)
                    {
                        Create("Restore Operation (to restore point " + Number(value) + ")");
                    }
                    return Reply(found.ToString());
                case "DeleteSystemRestore":
                    return Reply((_points.RemoveAll(p => p.SequenceNumber == Number(value)) > 0).ToString());
                default:
                    return null;
            }
        }

        private void Create(string description)
        {
            _points.Add(new RestorePoint { SequenceNumber = _nextSequenceNumber++, Description = description, CreationTime = DateTime.UtcNow });
        }

        /// <summary>
        /// The number after the dash of "List-i" or "SequenceNumber-N".
        /// </summary>
        private static int Number(string value)
        {
            return int.Parse(value.Substring(value.LastIndexOf('-') + 1));
        }
    }
}
