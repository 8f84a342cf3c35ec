/*
 * Holds the tracing options that TracingManager reads and raises a change notification only when a
 * property actually changes. It reads and writes its three values as XML through the base class
 * helpers.
 */
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace UtilityLib
{
    public class TracingSettings : BaseSettings<TracingSettings>
    {
        private bool _autoFlush;
        private bool _realTime;
        private TraceLevel _level;

        public bool AutoFlush { get { return _autoFlush; } set { if (_autoFlush != value) { _autoFlush = value; OnPropertyChanged("AutoFlush"); } } }

        public bool RealTime { get { return _realTime; } set { if (_realTime != value) { _realTime = value; OnPropertyChanged("RealTime"); } } }

        public TraceLevel Level { get { return _level; } set { if (_level != value) { _level = value; OnPropertyChanged("Level"); } } }

        public TracingSettings()
        : base()
        {

        }

        public override XmlSchema GetSchema()
        {
            return null;
        }

        public override void ReadXml(XmlReader reader)
        {
            // The first Read steps past the wrapping element; the values must then be read in the
            // same order WriteXml writes them, and the last Read moves past the closing element.
            reader.Read();
            AutoFlush = this.GetValue<bool>(reader);
            RealTime = this.GetValue<bool>(reader);
            Level = this.GetValue<TraceLevel>(reader);
            reader.Read();
        }

        public override void WriteXml(XmlWriter writer)
        {
            this.SetValue<bool>(writer, AutoFlush);
            this.SetValue<bool>(writer, RealTime);
            this.SetValue<TraceLevel>(writer, Level);
        }

        /// <summary>
        /// Returns a new instance carrying the same three values.
        /// </summary>
        public override TracingSettings Clone()
        {
            return new TracingSettings()
            {
                AutoFlush = this.AutoFlush,
                RealTime = this.RealTime,
                Level = this.Level
            };
        }
    }
}
