/*
 * Abstract base for settings classes that write and read their own XML and raise property change
 * notifications, with helpers that pass single values through an XmlSerializer built for each
 * value's type.
 */
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace UtilityLib
{
    public abstract class BaseSettings<T> : INotifyPropertyChanged, IXmlSerializable, IClone<T>
    {
        public abstract XmlSchema GetSchema();
        public abstract void ReadXml(XmlReader reader);
        public abstract void WriteXml(XmlWriter writer);
        public abstract T Clone();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check keeps the raise from throwing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected X GetValue<X>(XmlReader reader)
        {
            // A new serializer is built on each call; the value is read from the reader's current
            // position and cast to X.
            XmlSerializer serializer = new XmlSerializer(typeof(X));
            return (X)serializer.Deserialize(reader);
        }

        protected void SetValue<X>(XmlWriter writer, X value)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(X));
            // This is the counterpart of GetValue, writing the value at the writer's current
            // position through a serializer made for X.
            serializer.Serialize(writer, value);
        }
    }
}
