/*
 * Declares a generic contract for producing a copy of type T.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace UtilityLib
{
    interface IClone<T>
    {
        T Clone();
    }
}
