/*
 * Converts bytes to hex with no separators, lowercase by default, so {0x0A, 0xFF} gives "0aff", or
 * "0AFF" when toLowerCase is false.
 */
using System;
using System.Net.Sockets;

namespace ELROLIN.Payment.Utils
{
    public class Hex
    {
        public static string ByteArrayToHexString(byte[] data, bool toLowerCase = true)
        {
            string result = BitConverter.ToString(data).Replace("-", String.Empty);
            if (!toLowerCase)
            {
                return result.ToUpper();
            }
            return result.ToLower();
        }
    }
}
