using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SystemInformationGadget;
using Xunit;

namespace WELTEZA.Tests
{
    public class SystemGadgetsTests
    {
        // SMBiosRead takes the table from the registry; these are the two readers it runs on it.
        static int Read(string reader, byte[] table, int start)
        {
            MethodInfo method = typeof(SMBiosReader).GetMethod(reader, BindingFlags.NonPublic | BindingFlags.Static);
            return (int)method.Invoke(null, new object[] { table, start });
        }

        static byte[] Structure(byte type, byte length, params string[] strings)
        {
            var bytes = new List<byte> { type, length };
            bytes.AddRange(new byte[length - 2]);
            foreach (string s in strings)
            {
                bytes.AddRange(Encoding.ASCII.GetBytes(s));
                bytes.Add(0);
            }
            bytes.Add(0);
            return bytes.ToArray();
        }

        static byte[] Table(params byte[][] structures)
        {
            var bytes = new List<byte>(new byte[8]);
            foreach (byte[] s in structures)
                bytes.AddRange(s);
            return bytes.ToArray();
        }

        [Fact]
        public void SMBiosTableGivesBiosAndSystemStringsInOrder()
        {
            byte[] type0 = Structure(0, 24, "Vendor", "1.07", "03/15/2019");
            byte[] table = Table(type0, Structure(1, 27, "Maker", "Model X", "v2", "SN123", "SKU9", "Family"));

            int next = Read("Type_0_Read", table, 8);
            int end = Read("Type_1_Read", table, next);

            Assert.Equal(8 + type0.Length, next);
            Assert.Equal(table.Length, end);
            Assert.Equal(new[] { "Vendor", "1.07", "03/15/2019" },
                new[] { SMBiosReader.Type0.BIOSVendor, SMBiosReader.Type0.BIOSVersion, SMBiosReader.Type0.BIOSReleaseDate });
            Assert.Equal(new[] { "Maker", "Model X", "v2", "SN123", "SKU9", "Family" },
                new[] { SMBiosReader.Type1.Manufacturer, SMBiosReader.Type1.ProductName, SMBiosReader.Type1.Version,
                    SMBiosReader.Type1.SerialNumber, SMBiosReader.Type1.SKUNumber, SMBiosReader.Type1.Family });
        }

        [Fact]
        public void SMBiosStructureWithTooFewStringsOrNoEndFails()
        {
            Assert.Equal(-1, Read("Type_0_Read", Table(Structure(0, 24, "Vendor", "1.07")), 8));
            Assert.Equal(-1, Read("Type_1_Read", Table(Structure(1, 27, "Maker", "Model X", "v2", "SN123", "SKU9")), 8));
            byte[] table = Table(Structure(0, 24, "Vendor", "1.07", "03/15/2019"));
            byte[] unterminated = new byte[table.Length - 1];
            System.Array.Copy(table, unterminated, unterminated.Length);
            Assert.Equal(-1, Read("Type_0_Read", unterminated, 8));
        }
    }
}
