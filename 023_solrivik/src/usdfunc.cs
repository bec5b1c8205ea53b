/*
 * Static helpers: a file-existence check, a 16-bit shift-register checksum over a string's
 * characters, and fixed-width uppercase hexadecimal formatting.
 */
using System.Linq;

using System;
using System.IO;



namespace solrivik
{
    public class usdfunc
{
        //Prüft ob eine Datei existiert
        public static bool DxFileExists(string filename)
        {
            // Any exception from the check is reported as false, so callers cannot tell an absent
            // file from an error.
            try
            {
                if (File.Exists(filename))
                {
                    return (true);
                }
                else
                {
                    return (false);
                }
            }
            catch (Exception e)
            {
                return (false);
            }

        }


        private static int CRC16(string input)
        {  // quick crc compare for set/eep check

            int crc = 0; // start

            for (int i = 0; i < input.Count(); i++)
            { //  loop thru chars
                // Only the low 8 bits of each character are fed in, most significant first; higher
                // bits are ignored.
                for (int j = 7; j >= 0; j--)
                {  // calc for each bit
                    // The feedback bit XORs register bits 15, 13 and 0 with the input bit. For
                    // "\x01", seven zero bits leave crc at 0, then the final 1 bit sets it to
                    // 0x8000.
                    int Bit = (((crc >> 15) & 1) ^ ((crc >> 13) & 1) ^ (crc & 1)
                    ^ ((input[i] >> j) & 1));          // bit for byte & mask
                    crc = (((crc >> 1) & 0x7fff) | (Bit << 15));           // shift
                }
            }

            return crc;
        }

        public static int DxCRC16CStr(string StringToCheck)
        {  // quick crc compare for set/eep check

            int retCrc = 0;
            // A null string makes Count() throw, so null returns 0, just as an empty string does.
            try
            {
                retCrc = CRC16(StringToCheck);
            }
            catch (Exception e)
            {

            }
            return retCrc;
        }

        public static string DxHexStr(long lRetVal)
        {
            string strRetVal = lRetVal.ToString("X");
            try
            {
                string tmp = "";
                // Pads to at least 8 digits, so 255 becomes "000000FF". Longer results, such as
                // the 16 digits for a negative value, are left unchanged.
                for (int i = strRetVal.Length; i < 8; i++)
                {
                    tmp = "0" + tmp;
                }
                strRetVal = tmp + strRetVal;
            }
            catch (Exception e)
            {

            }
            return (strRetVal);
        }




    }



}
