using System.Text;

namespace Hot2
{
    public static class Hot2HttpHelpers
    {
        /// <summary>
        /// Percent-encodes the UTF-8 bytes of all but A-Z a-z 0-9 - _ . ~ (and / in a path) with
        /// upper-case hex, as Signature Version 4 wants.
        /// </summary>
        public static string UrlEncode(string data, bool isPath)
        {
            StringBuilder encoded = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(data))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~' || (isPath && c == '/'))
                    encoded.Append(c);
                else
                    encoded.Append('%').Append(b.ToString("X2"));
            }
            return encoded.ToString();
        }
    }
}
