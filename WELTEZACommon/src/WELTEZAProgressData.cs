using System.Xml.Linq;

namespace ZENRATOR
{
    /// <summary>
    /// T needs a public parameterless constructor. Deserialize creates one and lets its own Load
    /// fill it from the XML.
    /// </summary>
    public class WELTEZAProgressData<T> where T : class, IProgressData, new()
    {
        /// <summary>
        /// Given the service result. Transfer the XML to ProgressData object. 
        /// </summary>
        /// <param name="source">The service Result XML.</param>
        /// <returns>ProgressData collection.</returns>
        public static T Deserialize(XElement source)
        {
            var retVal = new T();
            retVal.Load(source);
            return retVal;
        }
    }
}
