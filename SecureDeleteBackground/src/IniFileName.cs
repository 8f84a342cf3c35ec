/*
 * Reads an INI file through the Win32 GetPrivateProfileString call in three ways: the list of
 * section names, the list of keys in one section, and a single value. Each read starts with a
 * fixed buffer and doubles it until the returned length shows the data was not cut off, then turns
 * the result into strings. The path given to the constructor is kept in a public field and used by
 * every read.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;//要使用的namespace 

namespace SecureDeleteBackground
{
    /// <summary>
    /// A list that does not fit makes the API return the buffer size minus two, so a 500-byte read
    /// that returns 498 is retried with 1000 bytes. Otherwise the last null is dropped: "A\0B\0" (4
    /// bytes) becomes "A\0B" and splits into A and B. An empty or missing file gives 0 bytes and
    /// one empty name.
    /// </summary>
    public class IniFileName
    {
        //類別內部變數：INI路徑
        public string path;

        //宣告讀寫INI檔的API函數
        //讀
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string Section, string Key, string Value, StringBuilder Result, int Size, string FileName);

        //以下是重載(overload)GetPrivateProfileString()函數 
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string Section, int Key, string Value, [MarshalAs(UnmanagedType.LPArray)] byte[] Result, int Size, string FileName);

        /// <summary>
        /// With the section passed as 0 the API receives a null pointer and fills the buffer with
        /// every section name; the overload above, with the key passed as 0, returns every key of
        /// one section instead. Without a CharSet the strings are marshalled as ANSI, and the byte
        /// arrays are decoded as ASCII.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(int Section, string Key, string Value, [MarshalAs(UnmanagedType.LPArray)] byte[] Result, int Size, string FileName);



        //建構子：需要INI路徑引數
        public IniFileName(string INIPath)
        {
            // The path is not checked here; a file that does not exist only shows up as empty
            // results from the reads.
            path = INIPath;
        }

        ////////////////////////////////////////////////////////////////
        //函數：讀取INI中Section清單

        //讀取
        public String[] GetSectionNames()
        {
            //宣告初始預設500bytes記憶體空間
            int MAX_BUFFER = 500;

            //用來存取資料的記憶體空間
            byte[] pReturnedString;

            //用迴圈來判斷，直到回傳的資料存取量小於最大記憶體空間
            while (true)
            {
                //設置記憶體大小
                pReturnedString = new byte[MAX_BUFFER];

                //執行讀取，會傳回讀取記憶體空間的長度
                int bytesReturned =
                    GetPrivateProfileString(0, "", "", pReturnedString, MAX_BUFFER, path);

                //如果 讀取記憶體空間的大小+2 小於 能存取的容量
                //(因要加上二個”\0”)
                if (bytesReturned < MAX_BUFFER - 2)
                {
                    //將取得的Byte陣列轉成string
                    //要扣掉最後一個”\0”所使用的byte
                    string local = Encoding.ASCII.GetString(pReturnedString, 0,
                        bytesReturned - ((bytesReturned > 0) ? 1 : 0));

                    //將取得的Section字串按”\0”分割成字串陣列
                    return local.Split('\0');
                }

                //若不符合條件，將MAX_BUFFER擴充為兩倍，
                MAX_BUFFER *= 2;

                //繼續下一次迴圈
            }
        }
        ////////////////////////////////////////////////////////////////
        //函數：讀取INI中key清單

        //讀取
        public String[] GetEntryNames(String section)
        {
            //宣告初始預設500bytes記憶體空間
            int MAX_BUFFER = 500;

            //用迴圈來判斷，直到回傳的資料存取量小於最大記憶體空間
            while (true)
            {
                //設置記憶體大小
                byte[] pReturnedString = new byte[MAX_BUFFER];

                //執行讀取，會傳回讀取記憶體空間的長度
                int bytesReturned =
                    GetPrivateProfileString(section, 0, "", pReturnedString, MAX_BUFFER, path);

                //如果 讀取記憶體空間的大小+2 小於 能存取的容量
                //(因要加上二個”\0”)
                if (bytesReturned < MAX_BUFFER - 2)
                {
                    //將取得的Byte陣列轉成string
                    //要扣掉最後一個”\0”所使用的byte
                    string local = Encoding.ASCII.GetString(pReturnedString, 0,
                        bytesReturned - ((bytesReturned > 0) ? 1 : 0));

                    //將取得的key字串按”\0”分割成字串陣列
                    return local.Split('\0');
                }

                //若不符合條件，將MAX_BUFFER擴充為兩倍，
                MAX_BUFFER *= 2;

                //繼續下一次迴圈
            }
        }

        ////////////////////////////////////////////////////////////////
        //函數：讀取INI中Entry值清單

        //讀取
        public object GetEntryValue(string section, string entry)
        {
            //宣告初始預設250字元記憶體空間
            int MAX_BUFFER = 250;

            //用迴圈來判斷，直到回傳的資料存取量小於最大記憶體空間
            while (true)
            {
                //設置記憶體大小
                StringBuilder pReturnedString = new StringBuilder(MAX_BUFFER);

                //執行讀取，會傳回讀取記憶體空間的長度
                int bytesReturned = GetPrivateProfileString(section, entry, "", pReturnedString, MAX_BUFFER, path);

                //如果 讀取的長度+1 小於 能存取的容量
                if (bytesReturned < (MAX_BUFFER - 1))
                {
                    // A value that does not fit makes the API return the size minus one, so a
                    // return of 249 with 250 characters is retried with 500; a missing key comes
                    // back as the empty default string.
                    return pReturnedString.ToString();
                }
                //若不符合條件，將MAX_BUFFER擴充為兩倍，
                MAX_BUFFER *= 2;

                //繼續下一次迴圈
            }
        }
    }
}
