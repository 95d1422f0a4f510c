// Stand-in for the program's string table, whose text these sources do not hold.
// Each id gives the token "f" + id in 31 hexadecimal digits: one id, one token, never decoded.
namespace Support
{
    internal static class StringTable
    {
        public static string GetString(int id)
        {
            return "f" + id.ToString("x31");
        }

        public static string Get(int id)
        {
            return GetString(id);
        }

        public static string dhy(int id)
        {
            return GetString(id);
        }
    }
}
